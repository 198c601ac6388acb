/*
 * Relays speech-recognition progress, meter and result notifications to subscribers. Whoever holds
 * this sink calls the On methods, and each one raises the matching event with the sender and
 * arguments it was given, doing nothing when no handler is attached.
 */
using System;
using MelroFen.EngineService.Model;

namespace MelroFen.EngineService.Interface
{
    public class ASRServiceEventSink
        :EventSink
    {
        public event EventHandler<ValueChangedArgs> Processing;
        public event EventHandler<ValueChangedArgs> MeterChanging;
        public event EventHandler<ASRResutArgs> ResultReturned;

        public void OnMeterChanging(object sender, ValueChangedArgs e)
        {
            if (MeterChanging != null)
            {
                MeterChanging(sender, e);
            }
        }
        
        public void OnProcessing(object sender, ValueChangedArgs e)
        {
            if (Processing != null)
            {
                Processing(sender, e);
            }
        }

        /// <summary>
        /// Results arrive as ASRResutArgs, the same type that IASRService.ResultReturned uses.
        /// </summary>
        public void OnResultReturned(object sender, ASRResutArgs e)
        {
            if (ResultReturned != null)
            {
                ResultReturned(sender, e);
            }
        }

    }
}
