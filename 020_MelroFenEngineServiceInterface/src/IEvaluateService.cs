/*
 * Contract for the evaluation engine: StartRecord takes an EvalParam, Stop ends the session, and
 * events report meter and results.
 */
using Evaluater;
using System;

namespace MelroFen.EngineService.Interface
{
    public interface IEvaluateService : IEngineService, IDisposable
    {
        bool StartRecord(EvalParam param);
        void Stop();
        event EventHandler<MelroFen.EngineService.Model.ValueChangedArgs> MeterChanging;
        event EventHandler<EvaluatingResultArgs> EvalResulted;

    }
}
