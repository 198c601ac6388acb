/*
 * Carries the Hotspot whose playback ended, fixed at construction.
 */
using System;

namespace EBookLib
{
    public class HotSpotPlayEndedEventArgs : EventArgs
    {
        public HotSpotPlayEndedEventArgs(Hotspot hotspot)
        {
            this.Hotspot = hotspot;
        }
        public  Hotspot Hotspot { get; private set; }
    }
}
