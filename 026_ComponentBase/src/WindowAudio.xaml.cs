/*
 * A window that plays one audio file through a MediaElement, with a play/pause button, a seek
 * slider, a volume pop-up and a scrolling title. Assigning FileSource copies the file into a fresh
 * temporary folder, points the player at the copy and derives the title from it. The window's
 * Loaded event starts playback. Play, Pause and Stop keep the button style, the one-second
 * position timer, the isplaying flag and the title animation in step, and each raises its matching
 * public event. A preview mouse handler records where the last click fell relative to each slider
 * and the volume button, for the hit-test properties. The file also holds a string-keyed
 * dictionary type and helpers that measure and shorten strings by encoded byte length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using ComponentInterface;
using Model;

using System.ComponentModel;

namespace ComponentBase
{
    /// <summary>
    /// WindowAudio.xaml 的交互逻辑
    /// </summary>
    public partial class WindowAudio : Window 
    {
        /// <summary>
        /// Init runs before the handlers are attached, so the slider and timer exist before any
        /// event can reach them.
        /// </summary>
        public WindowAudio()
        {
            InitializeComponent();
            // A left-button press anywhere on the window drags it.
            this.MouseLeftButtonDown += (d, e) => this.DragMove();
            Init();
            this.InitRoutedEvent();
        }

        private void InitRoutedEvent()
        {
            // Playback starts when the window loads, so FileSource should be assigned before the
            // window is shown.
            this.Loaded += new RoutedEventHandler(WindowAudio_Loaded);
            this.KeyUp += new KeyEventHandler(WindowImage_KeyUp);
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(AudioCtrl_PreviewMouseLeftButtonDown);
            btnPlay.Click += new RoutedEventHandler(btnPlay_Click);
            VolumeButton.Click += new RoutedEventHandler(VolumeButton_Click);
            mediaElem.MediaOpened += new RoutedEventHandler(mediaElem_MediaOpened);
            mediaElem.MediaEnded += new RoutedEventHandler(mediaElem_MediaEnded);
        }    
        
        private void WindowAudio_Loaded(object sender, RoutedEventArgs e)
        {
            this.Play();
        }

        private void WindowImage_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseWindow();
            }
        }

		/// <summary>
		/// 文件资源
		/// </summary>
        private string fileSource;
        /// <summary>
        /// The setter keeps the raw path only when the file is missing. Otherwise it replaces
        /// fileSource with the path of the copy.
        /// </summary>
        public string FileSource
        {
            get
            {
                return fileSource;
            }
            set
            {
                fileSource = value;
                if (!File.Exists(fileSource))
                {
                    return;
                }
                // A new GUID-named folder on every assignment means File.Copy never meets an
                // existing file of the same name.
                string TempFloder = Guid.NewGuid().ToString() + "-[audio]";
                string srcPath = System.IO.Path.Combine(Model.DirectoryStructure.TempPath, TempFloder);
                if (!Directory.Exists(srcPath))
                {
                    Directory.CreateDirectory(srcPath);
                }
                string srcFileName= System.IO.Path.GetFileName(fileSource);
                string destFileName = System.IO.Path.Combine(srcPath, srcFileName);

                File.Copy(fileSource, destFileName);
                this.mediaElem.Source = new Uri(destFileName);
                fileSource = destFileName;
                // The title is the real name up to its last dot: "song.mp3" gives "song",
                // "a.b.mp3" gives "a.b", and a name without a dot is used whole.
                int dotIndex = FileRealName.LastIndexOf('.');
                FileTitle = dotIndex >= 0 ? FileRealName.Substring(0, dotIndex) : FileRealName;
            }
        }

        /// <summary>
        /// Filled lazily from fileSource on first read, then kept. A value cached before FileSource
        /// changes is not recomputed.
        /// </summary>
        private string _FileRealName = string.Empty;
        /// <summary>
		/// 真实文件名
		/// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FileRealName
        {
            get
            {

                if (string.IsNullOrEmpty(_FileRealName) && !string.IsNullOrEmpty(fileSource))
                {
                    _FileRealName = new FileInfo(fileSource).Name;
                }
                return _FileRealName;
            }
            set
            {
                _FileRealName = value;
            }
        }

        private string _FileTitle;
        public string FileTitle
        {
            get
            {
                return _FileTitle;
            }
            set
            {
                _FileTitle = value;
                // The text block is updated directly on every assignment.
                txtTitle.Text = value;
            }
        }

        /// <summary>
        /// 音量条
        /// </summary>
        public Border VolumeSliderBar
        {
            get
            {
                return volumnSliderBar;
            }
        }

        public Button AudioVolumeButton
        {
            get
            {
                return VolumeButton;
            }
        }

        /// <summary>
        /// 播放进度条
        /// </summary>
        public Slider PlaySlider
        {
            get
            {
                return MediaPlayTimeSplider;
            }
        }    

        /// <summary>
        /// Ticks once a second and copies the playback position into the seek slider. It runs only
        /// between Play and Pause or Stop.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _MediaPlayTimeSpliderTimer;

        /// <summary>
        /// Tracks playback state for the play button's toggle; set only by Play, Pause and Stop.
        /// </summary>
        private bool isplaying;

        private void Init()
        {
            this.MediaPlayTimeSplider.Value = 0;
            _MediaPlayTimeSpliderTimer = new System.Windows.Threading.DispatcherTimer();
            _MediaPlayTimeSpliderTimer.Interval = new TimeSpan(0, 0, 1);
            _MediaPlayTimeSpliderTimer.Tick += new EventHandler(MediaPlayTimeSplider_Timer_Tick);

            // The handler is attached before the range and value are set, so moving the value from
            // 0 to 0.5 runs it and sets the starting volume and icon.
            this.volumnSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(volumnSlider_ValueChanged);
            this.volumnSlider.Minimum = 0;
            this.volumnSlider.Maximum = 1;
            this.volumnSlider.Value = 0.5;
        }

        private void volumnSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's 0–1 range matches MediaElement.Volume directly.
            this.mediaElem.Volume = this.volumnSlider.Value;
            if (this.volumnSlider.Value != 0)
            {
                // Any non-zero volume shows the normal icon, and exactly 0 shows the mute icon.
                btnVolumn.SetResourceReference(FrameworkElement.StyleProperty, "audioVolumnNormalStyle");

            }
            else
            {
                btnVolumn.SetResourceReference(FrameworkElement.StyleProperty, "audioVolumnMuteStyle");
            }
        }

        private void mediaElem_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Reaching the end resets to the start through Stop, which also fires OnStop.
            this.Stop();
        }

        private void mediaElem_MediaOpened(object sender, RoutedEventArgs e)
        {
            TimeSpan ts = this.mediaElem.NaturalDuration.TimeSpan;
            MediaPlayTimeSplider.Minimum = 0;
            // The slider counts whole seconds of the track, so a 3:05 track gives a maximum of
            // 185.
            MediaPlayTimeSplider.Maximum = ts.TotalSeconds;
        }

        public void SetVolumnSpliderUp()
        {
            // Both placements keep a left offset of 155; the vertical margin moves the volume bar
            // above (-104) or below (45) its anchor.
            this.volumnSliderBar.Margin = new Thickness(155, -104, 0, 0);
        }

        public void SetVolumnSpliderDown()
        {
            this.volumnSliderBar.Margin = new Thickness(155, 45, 0, 0);        
        }

        public void HideVolumnSliderBar()
        {
            this.volumnSliderBar.Visibility = System.Windows.Visibility.Hidden;
        }

        private Point MouseDownOnVolumeSliderPosition;
        private Point MouseDownOnPlaySliderPosition;
        private Point MouseDownOnVolumeButtonPosion;

        /// <summary>
        /// The preview event fires before any child handles the click, so the positions are
        /// recorded for every press. Each one is relative to its own control.
        /// </summary>
        private void AudioCtrl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.MouseDownOnVolumeSliderPosition = e.GetPosition(this.volumnSlider);
            this.MouseDownOnPlaySliderPosition = e.GetPosition(this.MediaPlayTimeSplider);
            this.MouseDownOnVolumeButtonPosion = e.GetPosition(this.VolumeButton);
        }

        /// <summary>
        /// The recorded point is tested against a rectangle at the control's own origin. For a
        /// 200×20 slider, (50, 10) is inside, while a negative coordinate or an x of 250 is
        /// outside.
        /// </summary>
        public bool IsMouseDownOnSlider
        {
            get
            {
                Size sizeMediaPlayTimeSplider = new Size(this.MediaPlayTimeSplider.ActualWidth, this.MediaPlayTimeSplider.ActualHeight);
                Size sizeVolumeSlider = new Size(this.volumnSlider.ActualWidth, this.volumnSlider.ActualHeight);
                Rect rectMediaPlayTimeSplider = new Rect(sizeMediaPlayTimeSplider); 
                Rect rectVolumeSlider = new Rect(sizeVolumeSlider);
                if (rectMediaPlayTimeSplider.Contains(this.MouseDownOnPlaySliderPosition) || rectVolumeSlider.Contains(this.MouseDownOnVolumeSliderPosition))
                {
                    return true;
                }
                return false;
            }        
        }

        public bool IsMouseDownOnVolumnButton
        {
            get
            {
                Size sizeVolumeButton = new Size(this.VolumeButton.ActualWidth, this.VolumeButton.ActualHeight);
                Rect rectVolumeButton = new Rect(sizeVolumeButton);
                if (rectVolumeButton.Contains(this.MouseDownOnVolumeButtonPosion))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Dragging the slider seeks the media to that many seconds.
        /// </summary>
        private void MediaPlayTimeSplider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //比较准确的方式，因为有些时候mediaElem可能为null
            if (this.mediaElem != null)
                this.mediaElem.Position = TimeSpan.FromSeconds(this.MediaPlayTimeSplider.Value);
        }

        /// <summary>
        /// Show/hide the volume slider bar
        /// </summary>
        private void VolumeButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.volumnSliderBar.Visibility == System.Windows.Visibility.Visible)
            {
                volumnSliderBar.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                volumnSliderBar.Visibility = System.Windows.Visibility.Visible ;
            }
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            if (this.isplaying)
            {
                this.Pause();
            }
            else
            {
                this.Play();
            }
        }

        /// <summary>
        /// The handler is detached while the timer writes the position, so this update is not
        /// treated as a user seek that would jump the media back. It is reattached afterwards.
        /// </summary>
        private void MediaPlayTimeSplider_Timer_Tick(object sender, EventArgs e)
        {
            this.MediaPlayTimeSplider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(this.MediaPlayTimeSplider_ValueChanged);
            this.MediaPlayTimeSplider.Value = this.mediaElem.Position.TotalSeconds;
            this.MediaPlayTimeSplider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.MediaPlayTimeSplider_ValueChanged);

        }
        
        /// <summary>
        /// Initialised with an empty delegate so invoking the event needs no subscribers. Each
        /// event is raised with null event args.
        /// </summary>
        public event EventHandler OnPlay = delegate { };
        
        public event EventHandler OnStop = delegate { };
        
        public event EventHandler OnPause = delegate { };
                
        public void Pause()
        {
            btnPlayImage.SetResourceReference(FrameworkElement.StyleProperty, "audioPlayStyle");
            this._MediaPlayTimeSpliderTimer.Stop();
            this.mediaElem.Pause();
            this.isplaying = false;
            // The title animation is stopped only if Play enabled it; Stop on a storyboard that
            // was never begun has no effect.
            if (this.IsShowAnimation)
            {
                ScrollTitleStoryBoard.Stop(txtTitle);
            }
            if (null != OnPause)
            {
                OnPause.Invoke(this, null);
            }
        }

        public void Stop()
        {
            btnPlayImage.SetResourceReference(FrameworkElement.StyleProperty, "audioPlayStyle");
            this.mediaElem.Stop();
            this.isplaying = false;
            this._MediaPlayTimeSpliderTimer.Stop();
            this.MediaPlayTimeSplider.Value=0;
            if (this.IsShowAnimation)
            {
                ScrollTitleStoryBoard.Stop(txtTitle);
            }
            if (null != OnStop)
            {
                OnStop.Invoke(this, null);
            }
        }

        /// <summary>
        /// The title scrolls only when the grid width minus its left margin is under 150. Nothing
        /// here sets IsShowAnimation back to false.
        /// </summary>
        public void Play()
        {
            const double widthMargin = 150;
            double textWidth = widthMargin;
            double gridWidth = Grid.Width - Grid.Margin.Left;
            if (textWidth > gridWidth)
            {
                IsShowAnimation = true;
                // Beginning as controllable with txtTitle lets Pause and Stop halt it through the
                // same element.
                ScrollTitleStoryBoard.Begin(txtTitle,true);
            }
          
            btnPlayImage.SetResourceReference(FrameworkElement.StyleProperty, "audioPauseStyle");
            this._MediaPlayTimeSpliderTimer.Start();
            this.mediaElem.Play();
            this.isplaying = true;
            if (null != OnPlay)
            {
                OnPlay.Invoke(this, null);
            }
        }
        private bool _IsShowAnimation = false;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsShowAnimation
        {
            // A value stored in FeatureExtend under "IsShowAnimation" takes precedence. The
            // backing field is used only when the key is absent, for example after FeatureExtend
            // is replaced.
            get
            {
                if (!((FeatureExtend).ContainsKey("IsShowAnimation")))
                    return this._IsShowAnimation;
                return (bool)((FeatureExtend)["IsShowAnimation"]);
            }
            set
            {

                (FeatureExtend)["IsShowAnimation"] = (this._IsShowAnimation = value);
            }
        }
        Storyboard scrollTitleStoryBoard=null;
        /// <summary>
        /// Built once and cached. The text width and grid width are measured on first use, so later
        /// title changes do not resize the scroll.
        /// </summary>
        private Storyboard ScrollTitleStoryBoard
        {
            get
            {
                if (scrollTitleStoryBoard != null)
                    return scrollTitleStoryBoard;
               
                ThicknessAnimation thicknessAnimation = new ThicknessAnimation();
                double textWidth = MeasureTextWidth(FileTitle, new System.Drawing.Font(FontFamily.ToString(), (float)FontSize));                
                double gridWidth = Grid.Width - Grid.Margin.Left;
                // The title's left margin moves from the grid's right edge to minus its own width,
                // scrolling it fully out on the left every 10 seconds, forever.
                thicknessAnimation.From = new Thickness(gridWidth,0,0,0);
                thicknessAnimation.To = new Thickness(textWidth * -1, 0, 0, 0);
              
                thicknessAnimation.Duration = TimeSpan.FromSeconds(10);
                scrollTitleStoryBoard = new Storyboard();
                scrollTitleStoryBoard.RepeatBehavior = RepeatBehavior.Forever;
                scrollTitleStoryBoard.Children.Add(thicknessAnimation);
                // No target element is set here; Begin supplies txtTitle.
                Storyboard.SetTargetProperty(thicknessAnimation, new PropertyPath(System.Windows.FrameworkElement.MarginProperty));
               
                return scrollTitleStoryBoard;

            }
        }
        /// <summary>
        /// Returns the width of text in points, laid out within 1000 units. If measuring throws, it
        /// returns -1, and the scroll then ends at a left margin of +1.
        /// </summary>
        private double MeasureTextWidth(string text, System.Drawing.Font font)
        {
            double dRet = -1.0;
            try
            {
                System.IntPtr hWnd = Utils.CommonFunction.GetCurrentWindowHandle();
                System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(hWnd);
                g.PageUnit = System.Drawing.GraphicsUnit.Point;

                dRet = g.MeasureString(text, font, 1000, System.Drawing.StringFormat.GenericDefault).Width;
                // The caller's font is disposed here, so it must not be reused after the call.
                font.Dispose();
                g.Dispose();
            }
            catch (Exception)
            {
            }
            return dRet;
        }
        private DataKeyValue featureExtend = new DataKeyValue();
        public DataKeyValue FeatureExtend
        {
            get
            {
                return this.featureExtend;
            }
            set
            {
                this.featureExtend = value;
            }
        }

        private void close_btn_Click(object sender, RoutedEventArgs e)
        {
            this.CloseWindow();
        }

        /// <summary>
        /// Handlers are removed before Stop so no key or tick can arrive while the window closes.
        /// Stop raises OnStop before the media is closed.
        /// </summary>
        public void CloseWindow()
        {
            this.KeyUp -= new KeyEventHandler(WindowImage_KeyUp); 
            this._MediaPlayTimeSpliderTimer.Tick -= new EventHandler(MediaPlayTimeSplider_Timer_Tick);
            this.Stop();
            this.mediaElem.Close();
            Close();
        }
    }

    public class DataKeyValue : Dictionary<string, object>
    {

    }

    public static class StringHelper
    {
        /// <summary>
        /// Counts bytes under Encoding.Default rather than characters, so characters that need
        /// several bytes count for more. If encoding throws, it falls back to the character count;
        /// null or empty gives 0.
        /// </summary>
        public static int GetStrLen(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            int len = str.Length;
            try
            {
                byte[] bytes = System.Text.Encoding.Default.GetBytes(str);
                len = bytes.Length;
            }
            catch (System.Exception err)
            {
                Logger.Log.Error(string.Format("ResourceLibraryHelper GetStrLen 错误,str={0}.", str) + ",Error[{0}].", err);
            }
            return len;
        }

        /// <summary>
        /// Keeps a head and a tail of about len/2 bytes each around "...". For "abcdefghij" with
        /// len 6, both halves need 3 bytes: the head is "abc", the tail is "hij", and the result is
        /// "abc...hij".
        /// </summary>
        public static string ShortedStr(string str, int len)
        {
            StringBuilder shortedStr = new StringBuilder();
            StringBuilder shortedStrReal = new StringBuilder();
            string firstStr = String.Empty;
            string lastStr = String.Empty;

            int length = str.Length;       
            if (GetStrLen(str) <= len)
            {
                return str;
            }

            for (int i = 0; i < length; i++)
            {
                firstStr = str.Substring(0, i);
                // The shortest prefix reaching len/2 bytes wins. With odd len, the integer
                // division rounds down, so len 7 also needs only 3 bytes per half.
                if (GetStrLen(firstStr) >= len / 2)
                {
                    shortedStr.Append(firstStr);
                    shortedStrReal.Append(firstStr);
                    break;
                }
            }
            shortedStr.Append("...");

            // The loop stops before i reaches 0, so the tail is never the whole string.
            for (int i = length - 1; i > 0 ; i--)
            {
                lastStr = str.Substring(i, length - i);
                if (GetStrLen(lastStr) >= len / 2)
                {
                    shortedStr.Append(lastStr);
                    shortedStrReal.Append(lastStr);
                    break;
                }
            }

            // If the kept head and tail together are exactly the original, the original is
            // returned without "...".
            if (!shortedStrReal.ToString().Equals(str))
            {
                return shortedStr.ToString();
            }
            else
            {
                return str;
            }
        }
    }
}
