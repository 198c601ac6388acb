/*
 * Plays a video or audio file in a draggable WPF window through a MediaElement, with play/pause, a
 * seek slider, a volume slider and a mute toggle. A DispatcherTimer started on load copies the
 * media position into the elapsed-time label and the seek slider twice a second. MediaOpened sets
 * the slider maximum to the duration in milliseconds, so slider values and media positions share
 * one scale. The isplaying flag records whether playback should continue, and Play, Pause and Stop
 * keep it, the media state and the play icon in step. Mute state is kept both on the MediaElement
 * and in the IsMute dependency property, which drives the volume icon style through
 * VolumeStyleConvert. CloseWindow detaches handlers, stops and closes the media, then closes the
 * window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Data;
using System.Globalization;

namespace ComponentBase
{
    /// <summary>
    /// WindowVideo.xaml 的交互逻辑
    /// </summary>
    public partial class WindowVideo : Window
    {
        /// <summary>
        /// Registered with an empty-string default.
        /// </summary>
        public static DependencyProperty FileSourceProperty = DependencyProperty.Register("FileSource", typeof(string), typeof(WindowVideo), new PropertyMetadata(string.Empty));
        private TimeSpan _duration;
        public double timeline = 0;
        /// <summary>
        /// Starts only in VideoControl_Loaded; until then the time label and slider are not
        /// refreshed.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Tracks intended playback so that a seek resumes playing only if the media was already
        /// playing.
        /// </summary>
        public bool isplaying = false;
        private double Start;
        private double End;
        public double MediaHeight;
        public double MediaWidth;
        /// <summary>
        /// Both points stay at (0,0) until the first left press anywhere in the window, and
        /// IsMouseDownOnSlider treats (0,0) as no press.
        /// </summary>
        private Point MouseDownOnVolumeSliderPosition;
        private Point MouseDownOnPlaySliderPosition;

        public string FileSource
        {
            get { return (string)GetValue(FileSourceProperty); }
            set { SetValue(FileSourceProperty, value); }
        }

        public static readonly DependencyProperty IsMuteProperty =
            DependencyProperty.Register("IsMute", typeof(bool), typeof(WindowVideo), new UIPropertyMetadata(false));
        public Slider VolSlider
        {
            get { return VolumeSlider; }
        }

        public Grid ProgressGrid
        {
            get { return ShowProcess; }
        }

        /// <summary>
        /// 主构造体
        /// </summary>
        public WindowVideo()
        {
            InitializeComponent();
            //绑定窗体移动事件
            this.MouseLeftButtonDown += (d, e) => { this.DragMove(); };
            //绑定快捷键
            InitRoutedMethod();
        }

        /// <summary>
        /// 注册路由
        /// </summary>
        void InitRoutedMethod()
        {
            //快捷键
            this.KeyUp += WindowImage_KeyUp;
            //媒体元素的路由
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(MediaControl_PreviewMouseLeftButtonDown);
            play.Click += new RoutedEventHandler(PlayButton_MouseDown);
            VolumeButton.Click += new RoutedEventHandler(On_Mute);
            VolumeSlider.ValueChanged += VolumeSlider_ValueChanged;
            playSlider.PreviewMouseLeftButtonUp += playSlider_MouseLeftButtonUp;
            playSlider.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Local_PreviewMouseLeftButtonDown);
            playSlider.Value = 0;
            InitBind();
        }


        void WindowImage_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseWindow();
            }
        }

        /// <summary>
        ///  初始化绑定属性
        /// </summary>
        void InitBind()
        {
            // Binds the volume icon's Style to this window's IsMute property, so the icon changes
            // whenever the IsMute setter runs.
            Binding volumeStatus = new Binding() { Source = this, Path = new PropertyPath(IsMuteProperty), Converter = new VolumeStyleConvert() };
            VolumeImage.SetBinding(Image.StyleProperty, volumeStatus);
        }


        /// <summary>
        /// 是否静音
        /// </summary>
        public bool IsMute
        {
            // Reads the MediaElement rather than the dependency property; the setter writes both
            // so they agree.
            get { return mediaElement.IsMuted; }
            set
            {
                mediaElement.IsMuted = value;
                SetValue(IsMuteProperty, value);
            }
        }
        void playSlider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mediaElement.HasVideo)
            {
                // Seeks by the release point's share of the slider width. For example, releasing
                // at X=150 on a 300-wide slider over a 120000 ms file gives 0.5 × 120000 = 60000
                // ms. Nothing happens if the media has no video.
                End = e.GetPosition(playSlider).X;
                double percent = End / playSlider.ActualWidth;
                this.mediaElement.Position = TimeSpan.FromMilliseconds(percent * this.mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds);
                if (this.isplaying)
                {
                    mediaElement.Play();
                }
            }
            return;
        }
        void Local_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mediaElement.HasVideo)
            {
                Start = e.GetPosition(playSlider).X;
            }
        }
        void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is divided by 100 to get MediaElement's volume fraction, so a value
            // of 50 gives 0.5. The change is ignored while no audio or video is loaded.
            if (mediaElement.HasVideo || mediaElement.HasAudio)
            {
                mediaElement.Volume = VolumeSlider.Value / 100;
            }
        }

        /// <summary>
        /// 控制面板初始化，用于刷新播放进度条时间，显示时间流程
        /// </summary>
        private void VideoControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Ticks every half second on the UI thread, so the handler can touch controls
            // directly.
            _timer.Interval = TimeSpan.FromSeconds(0.5);
            _timer.Tick += _timer_Tick;
            _timer.Start();

        }
        /// <summary>
        /// 刷新进度栏的显示，计算当前时间
        /// </summary>

        void _timer_Tick(object sender, EventArgs e)
        {
            // Hours are folded into the minutes, so 1 h 5 min 7 s shows as "65:07".
            lblPlayTime.Text = string.Format("{0:00}:{1:00}", mediaElement.Position.Minutes + mediaElement.Position.Hours * 60, mediaElement.Position.Seconds);
            // The slider uses milliseconds, matching the Maximum set in MediaOpened.
            playSlider.Value = mediaElement.Position.TotalMilliseconds;
        }

        /// <summary>
        /// 媒体元素打开资源的时候
        /// </summary>
        void mediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Sources without a known duration, such as streams, get zero. The slider maximum then
            // becomes 0 and the total time reads "00:00".
            _duration = mediaElement.NaturalDuration.HasTimeSpan ? this.mediaElement.NaturalDuration.TimeSpan : TimeSpan.FromMilliseconds(0);
            double millseconds = _duration.TotalMilliseconds;
            time.Text = string.Format("{0:00}:{1:00}", _duration.Hours * 60 + _duration.Minutes, _duration.Seconds);
            playSlider.Maximum = millseconds;
        }
        /// <summary>
        /// 媒体元素播放结束
        /// </summary>
        void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            Stop();
        }
        /// <summary>
        /// 停止播放资源
        /// </summary>
        public void Stop()
        {
            // Resets the icon, time label and slider as well as stopping the media, so a finished
            // or closed file shows the start state.
            playOrPauseImage.SetResourceReference(Image.StyleProperty, "btnPlayIcon");
            lblPlayTime.Text = "00:00";
            playSlider.Value = 0;
            mediaElement.Stop();
            this.isplaying = false;
        }
        /// <summary>
        /// 暂停/继续播放
        /// </summary>
        public void PlayButton_MouseDown(object sender, EventArgs e)
        {
            // Toggles based on isplaying rather than querying the MediaElement.
            if (this.isplaying)
            {
                this.Pause();
                return;
            }
            this.Play();
        }
        public void Play()
        {
            playOrPauseImage.SetResourceReference(Image.StyleProperty, "btnPauseIcon");
            mediaElement.Play();
            this.isplaying = true;
        }
        public void Pause()
        {
            playOrPauseImage.SetResourceReference(Image.StyleProperty, "btnPlayIcon");
            mediaElement.Pause();
            this.isplaying = false;
        }

        /// <summary>
        /// 静音事件处理
        /// </summary>
        void On_Mute(object sender, RoutedEventArgs e)
        {
            // Flips the current mute state through the IsMute setter, so both the media and the
            // bound icon change.
            this.IsMute = !mediaElement.IsMuted;
        }

        /// <summary>
        ///设置音量按钮的显示
        /// </summary>
        public void SetVolumeImage(bool isMuted)
        {
            if (isMuted)
                VolumeImage.SetResourceReference(Image.StyleProperty, "btnMuteIcon");
            else
                VolumeImage.SetResourceReference(Image.StyleProperty, "btnVolumeIcon");
        }
        /// <summary>
        /// 鼠标进入媒体控制按钮面板的路由
        /// </summary>
        void MouseOver(object sender, MouseEventArgs e)
        {
            this.VolumeSlider.Opacity = 1;
            this.VolumeSlider.IsEnabled = true;
        }
        /// <summary>
        /// 鼠标离开媒体控制按钮面板的路由
        /// </summary>
        void MouseLeft(object sender, MouseEventArgs e)
        {
            this.VolumeSlider.Opacity = 0;
            this.VolumeSlider.IsEnabled = false;
        }
        /// <summary>
        /// 调高音量
        /// </summary>
        public void AddVolume()
        {
            // Steps by 0.1 on the slider scale, which after the division by 100 changes the media
            // volume by only 0.001.
            if (VolumeSlider.Value < VolumeSlider.Maximum)
                VolumeSlider.Value += 0.1;
        }
        /// <summary>
        /// 调低音量
        /// </summary>
        public void ReduceVolume()
        {
            if (VolumeSlider.Value > 0)
                VolumeSlider.Value -= 0.1;
        }

        /// <summary>
        /// 媒体元素上鼠标按下事件的具体操作
        /// </summary>
        void MediaControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Positions are stored relative to each slider, so a press inside a slider gives
            // coordinates from (0,0) up to its ActualWidth and ActualHeight.
            this.MouseDownOnVolumeSliderPosition = e.GetPosition(this.VolumeSlider);
            this.MouseDownOnPlaySliderPosition = e.GetPosition(this.playSlider);
        }
        /// <summary>
        /// 检查滑块的位置
        /// </summary>
        public bool IsMouseDownOnSlider
        {
            get
            {
                //两个滑块是否发生了被按下事件  
                Size playSizeDetla = new Size(playSlider.ActualWidth, playSlider.ActualHeight);
                Size volSizeDetla = new Size(VolumeSlider.ActualWidth, VolumeSlider.ActualHeight);
                // Returns false while no press has been recorded. Otherwise it returns true if the
                // stored point lies inside either slider's own bounds. For example, (10,5) on a
                // 200×20 slider counts as a hit, while (-3,5) does not.
                if (this.MouseDownOnVolumeSliderPosition == new Point(0, 0) || this.MouseDownOnVolumeSliderPosition == new Point(0, 0))
                    return false;
                //发生了，则判断是否被按下的那个点，落在滑块的区域 ActualWidth和ActualHeight表示了滑块作为层次的Grid时候的大小  

                if (new Rect(playSizeDetla).Contains(MouseDownOnPlaySliderPosition) || new Rect(volSizeDetla).Contains(MouseDownOnVolumeSliderPosition))
                    return true;
                //否则，说明滑块没有被按下  
                return false;
            }
        }

        void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Pauses only when the MediaElement itself is clicked during playback; any other
            // click, or any click while paused, starts playing.
            if (e.OriginalSource is System.Windows.Controls.MediaElement && this.isplaying)
                Pause();
            else
                Play();
        }

        void close_btn_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        public void CloseWindow()
        {
            // The tick handler is detached before Stop so no further ticks update controls of the
            // closing window.
            this.KeyUp -= WindowImage_KeyUp;
            _timer.Tick -= _timer_Tick;
            Stop();
            // Closing the MediaElement releases the opened media before the window closes.
            mediaElement.Close();
            this.Close();
        }


    }
    public class VolumeStyleConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A detached element is used for the lookup, so only application-level and theme
            // resources can be found.
            FrameworkElement element = new FrameworkElement();
            Style style = (Style)element.TryFindResource("MediaMuteStyle");
            // The binding value must be a bool, because the cast throws on null. True yields
            // MediaMuteStyle and false yields MediaNotMuteStyle.
            bool isMute = (bool)value;
            if (isMute == false)
                style = (Style)element.TryFindResource("MediaNotMuteStyle");
            return style;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    public class MediaElementSourceConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty string maps to "". A null value is not equal to string.Empty, so it reaches
            // the Uri constructor, which throws.
            if (value as string == string.Empty)
                return "";
            // The Uri(string) constructor accepts only absolute paths or URIs; a relative path
            // throws UriFormatException.
            Uri uri = new Uri(value as string);
            return uri;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
