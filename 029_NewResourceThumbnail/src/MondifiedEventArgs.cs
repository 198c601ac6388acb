/*
 * Event argument types: one carries a Song, the other carries no data.
 */
using System;
using WhiteboardModel;

namespace NewResourceThumbnail
{
    public class SongAreaEventArgs : EventArgs
    {
        public Song Song { get; set; }
    }

    public class CentralLibraryResourceDisplayArgs : EventArgs
    {
    }
}
