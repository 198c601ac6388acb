/*
 * Relays meter changes and evaluation results from the evaluator to subscribers. Each On method
 * raises its event with the sender and arguments it received, and does nothing when no handler is
 * attached.
 */
using System;
using MelroFen.EngineService.Model;
using Evaluater;

namespace MelroFen.EngineService.Interface
{
    public class EvalServiceEventSink:EventSink
    {
        public event EventHandler<ValueChangedArgs> MeterChanging;

        public event EventHandler<EvaluatingResultArgs> EvalResulted;

        public void OnMeterChanging(object sender, ValueChangedArgs e)
        {
            if (MeterChanging != null)
            {
                MeterChanging(sender, e);
            }
        }

        public void OnEvalResulted(object sender, EvaluatingResultArgs e)
        {
            if (EvalResulted != null)
            {
                EvalResulted(sender, e);
            }
        }
    }
}
