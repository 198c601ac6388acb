/*
 * Holds one resource download's identity and its progress, and raises property-changed
 * notifications for State and Progress so that bound lists update. Its three state methods move it
 * from the initial WaitingForDownload to Downloading, DownloadCompleted or Error.
 */
using Model;

namespace NewResourceThumbnail
{
    /// <summary>
    /// One queued download of a network resource (its SourceData is a ResourceIndex).
    /// </summary>
    public class DownloadItem : NotifyPropertyChangedObject
    {
        private DownloadState _state = DownloadState.WaitingForDownload;
        private int _progress;

        public DownloadItem(ResourceItem resourceItem)
        {
            ResourceItem = resourceItem;
            ResourceIndex index = resourceItem.SourceData as ResourceIndex;
            // When SourceData is not a ResourceIndex, ResourceID stays null and Category keeps its
            // default value.
            if (index != null)
            {
                ResourceID = index.ID;
                Category = index.Category;
            }
        }

        public ResourceItem ResourceItem { get; private set; }

        public string ResourceID { get; private set; }

        public ResourceCategory Category { get; private set; }

        public string DownloadServerLocation { get; set; }

        public string DownloadUserAccount { get; set; }

        /// <summary>
        /// Set once the completed file has been handed to the host (PopDownloadFiles).
        /// </summary>
        public bool IsCommitOpened { get; set; }

        public DownloadState State
        {
            get { return _state; }
            // Notifies on every set, even when the value is unchanged.
            set { _state = value; NotifyPropertyChanged("State"); }
        }

        public int Progress
        {
            get { return _progress; }
            set { _progress = value; NotifyPropertyChanged("Progress"); }
        }

        public void Downloading()
        {
            State = DownloadState.Downloading;
        }

        public void DownloadCompleted()
        {
            // Progress is set to 100 before State changes, so a listener that reacts to
            // DownloadCompleted already reads 100.
            Progress = 100;
            State = DownloadState.DownloadCompleted;
        }

        public void DownLoadError()
        {
            State = DownloadState.Error;
        }
    }
}
