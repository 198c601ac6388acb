/*
 * Relays meter changes and results from the embedded evaluation engine. Each On method raises its
 * event with the sender and arguments it received, or does nothing when no handler is attached.
 */
using System;
using MelroFen.EngineService.Model;
using MelroFen.EngineService.Model.EmbdEval;

namespace MelroFen.EngineService.Interface
{
    public class EmbdEvalServiceEventSink : EventSink
    {
        public event EventHandler<ValueChangedArgs> MeterChanging;

        public event EventHandler<EmbdEvalResultArgs> EvalResulted;

        public void OnMeterChanging(object sender, ValueChangedArgs e)
        {
            if (MeterChanging != null)
            {
                MeterChanging(sender, e);
            }
        }

        public void OnEvalResulted(object sender, EmbdEvalResultArgs e)
        {
            if (EvalResulted != null)
            {
                EvalResulted(sender, e);
            }
        }
    }
}
