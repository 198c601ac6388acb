/*
 * Contract for the ISE engine. Unlike the other engines it does not extend IEngineService, so it
 * has no bin path. It parses a MIDI file into a Midi, starts on that Midi with a recording file,
 * and reports its work through events.
 */
using MelroFen.EngineService.Model;
using MelroFen.EngineService.Model.EmbdEval;
using System;

namespace MelroFen.EngineService.Interface
{
    public interface IISEService : IDisposable
    {
        bool IsInitSuccess { get; }

        void Initialize(bool isAsync);
        void UnInitialize();
        bool Start(Midi midi, string recordFile,out ASRErrorArgs error);

        void Stop();

        #region 
        Midi ParseMidi(string midiFile);
        #endregion
        #region 
        event EventHandler<ValueChangedArgs> MeterChanging;
        event EventHandler<ISEResultArgs> ResultReturned;
        event EventHandler EvalFinished;
        event EventHandler<ValueChangedArgs> Processing;
        #endregion
    }
}
