using System.Windows.Controls;

namespace ResourceElementCtl
{
    /// <summary>
    /// An audio or video box on a card; VideoCtrl plays FilePath.
    /// </summary>
    public class MediaBox : ContentControl
    {
        private string mFilePath;

        public MediaBox()
        {
            VideoCtrl = new MediaControl();
            Content = VideoCtrl;
        }

        public MediaBox(string filePath, string fileTitle, string mediaFileType) : this()
        {
            FilePath = filePath;
            FileTitle = fileTitle;
            MediaFileType = mediaFileType;
        }

        public MediaControl VideoCtrl { get; private set; }

        public string FilePath
        {
            get { return mFilePath; }
            set { mFilePath = value; VideoCtrl.FilePath = value; }
        }

        public string FileTitle { get; set; }
        public string MediaFileType { get; set; }
        public bool IsPlayingFullScreen { get; set; }

        public void StartPlay()
        {
            VideoCtrl.Play();
        }

        public void Pause()
        {
            VideoCtrl.Pause();
        }

        public void Stop()
        {
            VideoCtrl.Stop();
        }
    }
}
