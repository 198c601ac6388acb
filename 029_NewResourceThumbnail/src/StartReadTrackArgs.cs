/*
 * Event data with no members; only the type of the event itself is passed.
 */
using System;

namespace NewResourceThumbnail
{
    public class StartReadTrackArgs: EventArgs
    {
    }
}
