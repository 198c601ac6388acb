/*
 * View model for the downloading list that only holds the DownloadingItems collection and raises a
 * change notification whenever the collection is replaced. OpenItem and Dispose both do nothing.
 */
using System.Collections.ObjectModel;
using ResourceIO;
using Model;

namespace NewResourceThumbnail.ViewModel
{
    sealed class DownloadingView: ResourceViewBase
    {
        ObservableCollection<ResourceItem> _downloadingItems;
        public ObservableCollection<ResourceItem> DownloadingItems
        {
            get
            {
                return _downloadingItems;
            }
            set
            {
                _downloadingItems = value;
                NotifyPropertyChanged("DownloadingItems");
            }
        }

        public override void OpenItem(ResourceItem item)
        {
             
        }

        public override void Dispose()
        {
            
        }
    }
}
