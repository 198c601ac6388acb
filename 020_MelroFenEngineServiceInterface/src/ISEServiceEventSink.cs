/*
 * Relays ISE engine notifications to subscribers: results, end of evaluation, progress and meter.
 * Each On method raises its event only when a handler is attached, passing the arguments it
 * received.
 */
using System;
using MelroFen.EngineService.Model;

namespace MelroFen.EngineService.Interface
{
    public class ISEServiceEventSink:EventSink
    {
        public event EventHandler<ValueChangedArgs> MeterChanging;
        public event EventHandler<ISEResultArgs> ResultReturned;
        public event EventHandler EvalFinished;
        public event EventHandler<ValueChangedArgs> Processing;
        private int count ;

        public void OnResultReturned(object sender, ISEResultArgs e)
        {
            if (ResultReturned != null)
            {
                ResultReturned(sender, e);
            }
        }

        public void OnEvalFinished(object sender,EventArgs e)
        {
            if (EvalFinished != null)
            {
                EvalFinished(sender, e);
            }
        }

        public void OnProcessing(object sender, ValueChangedArgs e)
        {
            if (Processing != null)
            {
                // Progress is raised with this sink as the sender rather than the caller's sender.
                // The other three events pass the caller's sender through.
                Processing(this, e);
            }
        }
        public void OnMeterChanging(object sender,ValueChangedArgs e)
        {
            if (MeterChanging != null)
            {
                MeterChanging(sender, e);
            }
        }
    }
}
