/*
 * Event data that carries the ID of the block item that was clicked.
 */
using System;

namespace NewResourceThumbnail
{
    public class BlockItemClickEventArgs : EventArgs
    {
        public string ID { get; set; }
    }
}
