/*
 * Event data carrying a USBState, fixed when the arguments are created.
 */
using System;

namespace NewResourceThumbnail
{
    public class USBStateChangedEventArgs : EventArgs
    {
        internal USBStateChangedEventArgs(USBState state)
        {
            State = state;
        }

        internal USBState State { get; private set; }
    }
}
