/*
 * Empty event data type carrying nothing beyond what EventArgs has.
 */
using System;

namespace NewResourceThumbnail
{
    public class StartThumbDragDeltaEventArgs:EventArgs
    {
    }
}
