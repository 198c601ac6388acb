using System;
using System.Windows;
using System.Windows.Controls;
using Model;

namespace ResourceElementCtl
{
    /// <summary>
    /// The player of a card's audio or video, with a full-screen button that raises OnFullScreen.
    /// </summary>
    public class MediaControl : ContentControl
    {
        private MediaElement mMedia = new MediaElement { LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Manual };
        private Button mFullScreenBtn = new Button { Content = "全屏", HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };

        public event EventHandler OnFullScreen;

        public MediaControl()
        {
            mMedia.MediaEnded += (s, e) => Stop();
            mFullScreenBtn.Click += (s, e) => OnFullScreen?.Invoke(this, EventArgs.Empty);
            Grid grid = new Grid();
            grid.Children.Add(mMedia);
            grid.Children.Add(mFullScreenBtn);
            Content = grid;
        }

        public string FilePath
        {
            set { mMedia.Source = string.IsNullOrEmpty(value) ? null : new Uri(value, UriKind.RelativeOrAbsolute); }
        }

        public MediaPlayState State { get; private set; }

        public bool IsMediaFullScreen { get; set; }

        public TimeSpan CurrentTime
        {
            get { return mMedia.Position; }
            set { mMedia.Position = value; }
        }

        public void setFullScreenIcon(bool isFullScreen)
        {
            mFullScreenBtn.Content = isFullScreen ? "还原" : "全屏";
        }

        public void Play()
        {
            mMedia.Play();
            State = MediaPlayState.Play;
        }

        public void Pause()
        {
            mMedia.Pause();
            State = MediaPlayState.Pause;
        }

        public void Stop()
        {
            mMedia.Stop();
            State = MediaPlayState.Stop;
        }
    }
}
