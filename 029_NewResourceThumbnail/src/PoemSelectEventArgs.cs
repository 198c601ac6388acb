/*
 * Event data that exposes the FileItemInfo given to its constructor through the fileInfo property.
 */
using System;
namespace NewResourceThumbnail
{
    public class PoemSelectEventArgs:EventArgs
    {
        public PoemSelectEventArgs(WhiteboardModel.FileItemInfo item)
        {
            fileInfo = item;
        }

        public WhiteboardModel.FileItemInfo fileInfo { get; set; }
        
    }
}
