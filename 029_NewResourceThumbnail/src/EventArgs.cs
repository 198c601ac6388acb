/*
 * Declares the delegates and event-argument types that the resource views use to report refreshed,
 * opened, dropped, selected, deselected and downloaded items, plus two empty signal types and a
 * phase/subject view change. Each argument class with a constructor only stores what it is given,
 * behind private setters. The lists are passed by reference, so a receiver sees the sender's own
 * list object.
 */
using System;
using System.Collections.Generic;
using Model;
using WhiteboardModel;

namespace NewResourceThumbnail
{
    public delegate void RefreshItemsEvent(List<ResourceItem> items);

    public delegate void OpenResourcesDelegate(List<ResourceItem> items);

    public delegate void DragDropCompletedDelegate(List<ResourceItem> items);

    public class ResourceItemsSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// fileSource tells receivers where the items came from; CardPackageView always passes
        /// LocalFolder.
        /// </summary>
        public ResourceItemsSelectedEventArgs(List<ResourceItem> resourceItems, FileSource fileSource)
        {
            ResourceItems = resourceItems;
            FileSource = fileSource;
        }

        public List<ResourceItem> ResourceItems { get; private set; }

        public FileSource FileSource { get; private set; }
    }

    public class UnSelectedResourceItemEventArgs : EventArgs
    {
        public UnSelectedResourceItemEventArgs(ResourceItem resourceItem)
        {
            ResourceItem = resourceItem;
        }

        public ResourceItem ResourceItem { get; private set; }
    }

    public class AllDownLoadedCompletedEventArgs : EventArgs
    {
        public AllDownLoadedCompletedEventArgs(List<FileItemInfo> files)
        {
            Files = files;
        }

        public List<FileItemInfo> Files { get; private set; }
    }

    public class StartKuDouGameArgs : EventArgs { }

    public class StartMediaRetrievalArgs : EventArgs { }

    public class VirLabChangeViewEventArgs : EventArgs
    {
        public VirLabChangeViewEventArgs(string phase, string subject)
        {
            Phase = phase;
            Subject = subject;
        }

        public string Phase { get; private set; }

        public string Subject { get; private set; }
    }
}
