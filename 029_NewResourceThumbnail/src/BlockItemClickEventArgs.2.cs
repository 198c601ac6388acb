/*
 * Event data holding an ID string and an arbitrary source object.
 */
using System;

namespace NewResourceThumbnail
{
    public class BlockItemClickEventArgs : EventArgs
    {
        public string ID { get; set; }
        public object SourceData { get; set; }
    }
}
