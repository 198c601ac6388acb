/*
 * Carries one DownloadItem as the payload of a download-completed event; the constructor sets it,
 * and it cannot be changed afterwards.
 */
using System;

namespace NewResourceThumbnail.Event
{
    internal class DownloadCompletedEventArgs : EventArgs
    {
        public DownloadCompletedEventArgs(DownloadItem downloadItem)
        {
            DownloadItem = downloadItem;
        }

        public DownloadItem DownloadItem
        {
            get;
            private set;
        }
    }
}
