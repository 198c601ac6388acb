/*
 * Contract for the embedded evaluation engine: start recording with its parameters, stop, and
 * receive meter and result events.
 */
using MelroFen.EngineService.Model;
using MelroFen.EngineService.Model.EmbdEval;
using System;

namespace MelroFen.EngineService.Interface
{
    public interface IEmbdEvalService : IEngineService, IDisposable
    {
        bool StartRecord(EmbdEvalEngineParam param);
        void Stop();
        event EventHandler<ValueChangedArgs> MeterChanging;
        event EventHandler<EmbdEvalResultArgs> EvalResulted;

    }
}
