/*
 * Relays speech synthesis progress, meter, pause and end-of-playback notifications to subscribers.
 * Each event is raised only when a handler is attached.
 */
using System;
using MelroFen.EngineService.Model;

namespace MelroFen.EngineService.Interface
{
    public class TTSServiceEventSink:EventSink
    {
        public event EventHandler<ValueChangedArgs> Processing;
        public event EventHandler<ValueChangedArgs> MeterChanging;
        public event EventHandler Paused;
        public event EventHandler PlayEnded;

        public void OnProcessing(object sender,ValueChangedArgs e)
        {
            if (Processing != null)
            {
                // Progress is raised with the sink itself as the sender, while MeterChanging
                // passes the caller's sender through.
                Processing(this, e);
            }
        }

        public void OnMeterChanging(object sender, ValueChangedArgs e)
        {
            if (MeterChanging != null)
            {
                MeterChanging(sender, e);
            }
        }

        public void OnPaused(object sender, EventArgs e)
        {
            if (Paused != null)
            {
                // Pause and end of playback forward none of their arguments. Subscribers get this
                // sink as the sender and null in place of the EventArgs passed in.
                Paused(this, null);
            }
        }

        public void OnPlayEnded(object sender, EventArgs e)
        {
            if (PlayEnded != null)
            {
                PlayEnded(this, null);
            }
        }

    }
}
