/*
 * Plays one media file in a WPF control: a MediaPlayer draws its frames through a VideoDrawing
 * brush painted on gridMedia, with play/pause, seeking, volume, maximize/restore and close. Play
 * creates and opens the player from FileName the first time it runs. MediaOpened sets the slider
 * range, and MediaEnded routes into Stop. The DispatcherTimer refreshes the time label and slider
 * while playing. Maximize and restore are delegated to the host through AnimMax and AnimMin, and
 * IsCanResponse can veto button actions. A System.Timers.Timer on a pool thread hides the cursor
 * after idle time when maximized, which is why several flags are read under locks; owners call
 * Release to tear down the player.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Model;
using Utils;
using WhiteboardModel;

namespace VideoControl
{
    /// <summary>
    /// MediaControl.xaml 的交互逻辑
    /// </summary>
    public partial class MediaControl : UserControl, IResourceControl, IDisposable
    {
        /// <summary>
        /// Seconds without mouse movement before OnTimedEvent hides the cursor; it is compared with
        /// the tick difference divided by 10,000,000 ticks per second.
        /// </summary>
        private const int HIDE_MOUSE_ITER = 5;

        /// <summary>
        /// Optional host veto: when set and returning false, the close, maximize, play/pause and
        /// volume buttons return without acting; null means they always act.
        /// </summary>
        public Func<bool> IsCanResponse;

        private string _thumb = string.Empty;

        /// <summary>
        /// The setter shows the image only if the path exists on disk, otherwise it just stores the
        /// value; the first Play replaces this background with the video brush.
        /// </summary>
        public string Thumb
        {
            set
            {
                _thumb = value;
                if (File.Exists(_thumb))
                {
                    // This Uri constructor needs an absolute path, while File.Exists also accepts
                    // relative ones.
                    var thumbBrush = new ImageBrush(new BitmapImage(new Uri(_thumb)));
                    
                    this.gridMedia.Background = thumbBrush;
                }
            }
            get
            {
                return _thumb;
            }
        }

        private string _fileName = String.Empty;
        /// <summary>
        /// Read only when Play creates the MediaPlayer, so a new value takes effect only after
        /// Release has cleared the player.
        /// </summary>
        public string FileName
        {
            set
            {
                _fileName = value;
            }
            get
            {
                return _fileName;
            }
        }

        private MediaPlayState _State;
        /// <summary>
        /// Play sets Play, Pause sets Pause and Stop sets Stop; Pause reads it to ignore requests
        /// unless media is playing.
        /// </summary>
        public MediaPlayState State
        {
            set
            {
                _State = value;
            }
            get
            {
                return _State;
            }
        }

        /// <summary>
        /// Ticks on the UI thread, so Timer_Tick can touch controls directly; Play attaches
        /// Timer_Tick and Stop and Release detach it.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();

        public ComponentInterface.ViewPlayType PlayType { get; set; }

        /// <summary>
        /// One static command shared by all instances; each instance adds its own binding in
        /// InitEvent and maps Escape to it.
        /// </summary>
        public static RoutedCommand EscCommand = new RoutedCommand();

        /// <summary>
        /// Raised at the start of every Play call, before the player is created or started.
        /// </summary>
        public Action Media_Played;
        //回调函数，通知外层进行最大化处理
        public ComponentInterface.FullScreen AnimMax;

        //回调函数，通知外层进行最小化处理
        public Action AnimMin;

        #region 全局变量

        /// <summary>
        /// Fires on a pool thread, so OnTimedEvent must marshal to the Dispatcher; created on
        /// Loaded, disposed on Unloaded, and enabled by the Isplaying setter only while playing.
        /// </summary>
        private System.Timers.Timer mHideMouseTimer;

        /// <summary>
        /// Cached delegate handed to Dispatcher.Invoke so the timer does not allocate one every
        /// second.
        /// </summary>
        private Action mActionHideMouse;

        private Action mActionShowMouse;

        /// <summary>
        /// True while the pointer is over grid or VolumeSlider; it stops cursor hiding,
        /// click-to-toggle and double-click or right-click maximize there.
        /// </summary>
        private bool mMouseInGrid = false;

        /// <summary>
        /// Each of these objects guards one value shared with the timer thread: isMax, mIsplaying,
        /// mLastMouseTimeTicks and Cursor.
        /// </summary>
        object mIsMaxLockObj = new object();

        object mIsplayingLockObj = new object();

        object mLastMouseTimeLockObj = new object();

        object mMouseCursorLockObj = new object();

        #endregion

        #region 构造函数

        public MediaControl()
        {
            InitializeComponent();
            // InitVar runs before InitEvent subscribes VolumeSlider.ValueChanged, so the default
            // volume is set without invoking the handler.
            InitVar();
            InitEvent();
        }

        /// <summary>
        /// Hides both side close buttons and shows close_btn; PlayButton_MouseDown checks
        /// btnCloseLeft for this state and keeps close_btn visible.
        /// </summary>
        public void SetExitHidden()
        {
            this.btnCloseLeft.Visibility = System.Windows.Visibility.Collapsed;
            this.btnCloseRight.Visibility = System.Windows.Visibility.Collapsed;
            this.close_btn.Visibility = System.Windows.Visibility.Visible;
        }

        private void InitVar()
        {
            //  默认初始化设置
            playSlider.Value = 0;

            // 0.5 equals MediaPlayer's default volume, so slider and a new player agree before the
            // user moves the slider.
            VolumeSlider.Value = 0.5;

            mActionHideMouse = new Action(HideMouse);

            mActionShowMouse = new Action(ShowMouse);
        }

        public void InitEvent()
        {
            CommandBindings.Add(new System.Windows.Input.CommandBinding(EscCommand, EscCommand_Execute));
            // The key binding fires only while keyboard focus is inside this control, which
            // MediaControl_Loaded grants only when maximized.
            this.InputBindings.Add(new KeyBinding(EscCommand, new KeyGesture(Key.Escape))); 

            // Both buttons share one toggle; the action depends on Isplaying, not on which button
            // was clicked.
            play.Click += PlayButton_MouseDown;
            btnPause.Click += PlayButton_MouseDown;
            // A tunnelling handler, so it sees every left press in the control before child
            // elements do.
            PreviewMouseLeftButtonDown += UserControl_MouseDown;

            VolumeButton.Click += VolumeButton_Click;

            #region barre

            //滚动条处理
            playSlider.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Position_PreviewMouseLeftButtonDown);
            VolumeSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(VolumeSlider_ValueChanged);

            //dragable progress bar
            playSlider.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(playSlider_MouseLeftButtonUp);

            MouseDoubleClick += MediaControl_MouseDoubleClick;
            // A right-button press takes the same maximize/restore path as a double-click.
            PreviewMouseRightButtonDown += MediaControl_MouseDoubleClick;
            // All three buttons call one toggle that decides from isMax whether to maximize or
            // restore.
            btnMax.Click += new RoutedEventHandler(btnMax_Click);
            btnMax2.Click += new RoutedEventHandler(btnMax_Click);
            btnMin.Click += new RoutedEventHandler(btnMax_Click);
            close_btn.Click += new RoutedEventHandler(btnClose_Click);
            btnCloseLeft.Click+=new RoutedEventHandler(btnClose_Click);
            btnCloseRight.Click += new RoutedEventHandler(btnClose_Click);
            #endregion
            Loaded += new RoutedEventHandler(MediaControl_Loaded);
            Unloaded += new RoutedEventHandler(MediaControl_UnLoaded);

            this.MouseMove += new MouseEventHandler(MediaControl_MouseMove);
            this.grid.MouseEnter += Grid_MouseEnter;
            this.grid.MouseLeave += Grid_MouseLeave;
            VolumeSlider.MouseEnter += Grid_MouseEnter;
            VolumeSlider.MouseLeave += Grid_MouseLeave;
            // Marking the bubbling press handled stops it from reaching the host's handlers.
            this.MouseLeftButtonDown += MediaControl_PreviewMouseDown;
        }

        /// <summary>
        /// Stops, unhooks and disposes the hide-cursor timer and nulls it, so the Isplaying setter
        /// skips it; a later Loaded creates a fresh one.
        /// </summary>
        private void MediaControl_UnLoaded(object sender, RoutedEventArgs e)
        {
            if(mHideMouseTimer != null)
            {
                mHideMouseTimer.Enabled = false;
                mHideMouseTimer.Elapsed -= OnTimedEvent;
                mHideMouseTimer.Close();
                mHideMouseTimer = null;
            }

        }

        /// <summary>
        /// Owner-called teardown, since Dispose does nothing; with mediaElement null afterwards, a
        /// later Play reopens FileName, and Isplaying = false restores the cursor.
        /// </summary>
        public void Release()
        {
            if (_timer != null)
            {
                // The timer is stopped before the player is nulled so Timer_Tick cannot run
                // against a missing player.
                _timer.Stop();
            }
            if (mediaElement != null)
            {
                // Handlers are removed so the discarded player can no longer call back into this
                // control.
                mediaElement.MediaOpened -= mediaElement_MediaOpened;
                mediaElement.MediaEnded -= mediaElement_Stoped;
                mediaElement.Stop();
                mediaElement.Close();
                mediaElement = null;
            }
            _timer.Tick -= Timer_Tick;
            Isplaying = false;
        }

        void MediaControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Passes null args; btnClose_Click and the methods it reaches never read them.
        /// </summary>
        private void EscCommand_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            this.btnClose_Click(this, null);
        }

        /// <summary>
        /// 鼠标进入控件,无操作一段时间会隐藏鼠标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaControl_MouseMove(object sender, MouseEventArgs e)
        {
            // DateTime ticks are 100 ns units; OnTimedEvent converts the difference to seconds.
            LastMouseTimeTicks = DateTime.Now.Ticks;
            ShowMouse();
        }

        /// <summary>
        /// 鼠标进入进度条，音量条则鼠标不会自动消失
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            mMouseInGrid = true;
        }
        /// <summary>
        /// 鼠标离开进度条，音量条，鼠标会自动消失
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            mMouseInGrid = false;
        }
        /// <summary>
        /// 初始化View
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the maximized control takes keyboard focus, which lets the Escape binding close
            // it.
            if (isMax)
            {
                Focusable = true;
                Focus();
            }
            else
            {
                Focusable = false;
            }

            grid.Opacity = 0;
            // FindResource throws when a key is missing, so BeginHide and BeginShow must be
            // defined in reachable resources.
            HideToolBarAnim = FindResource("BeginHide") as Storyboard;
            ShowToolBarAnim = FindResource("BeginShow") as Storyboard;
            // A new timer is made on every load because Unloaded disposes the old one.
            StartHideMouseTimer();
        }

        /// <summary>
        /// 定时判断各个条件是否隐藏鼠标
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            // Example: last move 52,000,000 ticks ago gives 5.2 s > 5, so the cursor is hidden;
            // exactly 5.0 s is not greater and leaves it shown.
            if (IsMax && !mMouseInGrid)  //最大化，并且鼠标没有在进度条，音量条中，参数具体是看音乐界面是否对于鼠标操作处理
            {
                if (((DateTime.Now.Ticks - LastMouseTimeTicks) / 10000000.0) > HIDE_MOUSE_ITER)
                {
                    // Cursor must be set on the UI thread; Invoke blocks the timer thread until
                    // HideMouse has run.
                    Dispatcher.Invoke(mActionHideMouse);
                }
            }
        }

        /// <summary>
        /// 隐藏鼠标
        /// </summary>
        private void HideMouse()
        {
            lock(mMouseCursorLockObj)
            {
                // Cursors.None hides the pointer only while it is over this control.
                this.Cursor = Cursors.None;
            }
        }

        /// <summary>
        /// 显示鼠标
        /// </summary>
        private void ShowMouse()
        {
            lock(mMouseCursorLockObj)
            {
                // A null Cursor lets the control inherit its parent's cursor; the check skips
                // redundant sets on each mouse move.
                if (this.Cursor != null)
                {
                    this.Cursor = null;
                }
            }
        }

        /// <summary>
        /// 设置定时器，判断是否需要隐藏鼠标
        /// </summary>
        private void StartHideMouseTimer()
        {
            // With a one-second period the cursor disappears between about 5 and 6 seconds after
            // the last move.
            mHideMouseTimer = new System.Timers.Timer(1000);    //每秒判断一次
            mHideMouseTimer.Elapsed += OnTimedEvent;
            mHideMouseTimer.AutoReset = true;
            mHideMouseTimer.Start();

            // Resets the idle clock; left at zero, the first tick would see a huge gap and hide
            // the cursor at once.
            LastMouseTimeTicks = DateTime.Now.Ticks;
        }

        /// <summary>
        /// btnMax_Click writes the isMax field directly, bypassing this setter's button and
        /// row-span updates.
        /// </summary>
        public bool IsMax
        {
            set
            {
                lock(mIsMaxLockObj)
                {
                    isMax = value;

                    //控制UI
                    btnMax.Visibility = isMax ? Visibility.Collapsed : Visibility.Visible;
                    btnMin.Visibility = isMax ? Visibility.Visible : Visibility.Collapsed;
                    // btnBegin spans one grid row when maximized and two otherwise.
                    btnBegin.SetValue(Grid.RowSpanProperty, isMax ? 1 : 2);
                }
            }
            get
            {
                lock(mIsMaxLockObj)
                {
                    return isMax;
                }
            }
        }

        bool mIsplaying;
        /// <summary>
        /// Besides the flag, the setter runs the hide-cursor timer only while playing and restores
        /// the cursor on pause or stop, so a paused video never leaves it hidden.
        /// </summary>
        public bool Isplaying
        {
            set
            {
                lock (mIsplayingLockObj)
                {
                    mIsplaying = value;

                    if (mHideMouseTimer != null)
                    {
                        mHideMouseTimer.Enabled = mIsplaying;
                    }


                    if (!mIsplaying)
                    {
                        ShowMouse();
                    }

                }
            }
            get
            {
                lock (mIsplayingLockObj)
                {
                    return mIsplaying;
                }
            }
        }

        long mLastMouseTimeTicks;
        /// <summary>
        /// A 64-bit value shared with the timer thread; reads and writes of long are not guaranteed
        /// atomic in 32-bit processes, hence the lock.
        /// </summary>
        private long LastMouseTimeTicks
        {
            set
            {
                lock(mLastMouseTimeLockObj)
                {
                    mLastMouseTimeTicks = value;
                }
            }
            get
            {
                lock(mLastMouseTimeLockObj)
                {
                    return mLastMouseTimeTicks;
                }
            }
        }

        #endregion

        #region 响应事件

        /// <summary>
        /// 改变进度条播放时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void playSlider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Seeking applies only to media with video; audio-only files ignore slider drags.
            if (mediaElement != null && mediaElement.HasVideo)
            {
                End = e.GetPosition(playSlider).X;
                // Example: release at X = 150 on a 600-wide slider with 240,000 ms of media gives
                // scale 0.25 and a seek to 60,000 ms.
                double scale = End / playSlider.ActualWidth;    //根据拖动进度条占总进度条的比例计算拖到的时间点
                mediaElement.Position = TimeSpan.FromMilliseconds(scale * mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds);
                // Playback is restarted after the seek when the control is in playing state.
                if (Isplaying)
                {
                    mediaElement.Play();
                }
            }
        }

        /// <summary>
        /// 改变音量大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The volume reaches the player only once it reports audio or video, i.e. after the
            // media has opened.
            if (mediaElement != null && (mediaElement.HasVideo || mediaElement.HasAudio))
            {
                mediaElement.Volume = VolumeSlider.Value;
            }

        }
        /// <summary>
        /// Pointer X positions in slider coordinates recorded on press and on release.
        /// </summary>
        double Start, End;
        void Position_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mediaElement != null && mediaElement.HasVideo)
            {
                Start = e.GetPosition(playSlider).X;
            }
        }

        #region Properties

        TimeSpan _duration;

        /// <summary>
        /// Created lazily by Play and released by Release; many handlers check it for null because
        /// of that.
        /// </summary>
        MediaPlayer mediaElement;

        //播放视频的画刷也画
        VideoDrawing video;

        #endregion

        #region 事件

        /// <summary>
        /// Sets a half-second interval and starts the timer; nothing updates until Play attaches
        /// Timer_Tick.
        /// </summary>
        private void VideoPlayer_Loaded(object sender, RoutedEventArgs e)
        {
            _timer.Interval = TimeSpan.FromSeconds(0.5);
            _timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Hours fold into minutes, so 1:05:07 displays as 65:07; the slider value is in
            // milliseconds to match the Maximum set in MediaOpened.
            lblPlayTime.Text = String.Format("{0:00}:{1:00}", mediaElement.Position.Minutes + mediaElement.Position.Hours * 60, mediaElement.Position.Seconds);
            playSlider.Value = mediaElement.Position.TotalMilliseconds;
        }

        /// <summary>
        /// 媒体打开后，获取整个时长信息，用于显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mediaElement_MediaOpened(object sender, EventArgs e)
        {
            // Media without a known length reports no TimeSpan and is treated as zero, which makes
            // the slider range zero; 90.5 s shows as 01:30.
            _duration = mediaElement.NaturalDuration.HasTimeSpan ? mediaElement.NaturalDuration.TimeSpan : TimeSpan.FromMilliseconds(0);
            double mil = _duration.TotalMilliseconds;
            time.Text = String.Format("{0:00}:{1:00}", _duration.Hours * 60 + _duration.Minutes, _duration.Seconds);
            playSlider.Maximum = mil;

        }
        /// <summary>
        /// 播放完毕
        /// </summary>
        public void mediaElement_Stoped(object sender, EventArgs e)
        {
            // Also reached from btnClose_Click; the null check covers a close after Release.
            if (mediaElement != null)
            {
                mediaElement.Stop();
                Stop();
            }
        }
        /// <summary>
        /// 双击最大化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MediaControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicks over the toolbar or volume slider are ignored so slider interaction
            // does not toggle maximize.
            if (mMouseInGrid)
            {
                return;
            }
            btnMax_Click(sender, e);
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (IsCanResponse != null && !IsCanResponse())
            {
                return;
            }
            // Order matters: hide the toolbar, restore from maximized so isMax is false, then
            // stop; Stop then takes the non-maximized branch and, for inside play, clears the
            // background.
            grid.Visibility = Visibility.Collapsed;
            if (IsMax)
            {
                btnMax_Click(sender, e);
            }
            mediaElement_Stoped(sender, e);
        }
        void btnMax_Click(object sender, RoutedEventArgs e)
        {
            if (IsCanResponse != null && !IsCanResponse())
            {
                return;
            }
            // isMax flips only after the host callback returns, so the host still sees the
            // previous state during AnimMax or AnimMin.
            if (isMax)
            {
                btnMax.Visibility = Visibility.Visible;
                btnMin.Visibility = Visibility.Collapsed;
                MinMedia();
                isMax = false;
            }
            else
            {
                btnMax.Visibility = Visibility.Collapsed;
                btnMin.Visibility = Visibility.Visible;
                MaxMedia();
                isMax = true;
            }
        }

        public void PlayButton_MouseDown(object sender, EventArgs e)
        {
            if (IsCanResponse != null && !IsCanResponse())    //检查媒体播放资格,其实就是检查右边条条等界面是否打开
            {
                return;
            }
            // When not playing, Play creates the player on first use, so the mediaElement.Play
            // call after it has a non-null target.
            if (Isplaying)
            {
                Pause();
                mediaElement.Pause();
            }
            else
            {
                Play();
                mediaElement.Play();
            }

            // After SetExitHidden this overrides Play's hiding of close_btn in maximized mode.
            if (btnCloseLeft.Visibility == System.Windows.Visibility.Collapsed)
                close_btn.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// 显示音量条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VolumeButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsCanResponse != null && !IsCanResponse())
            {
                return;
            }
            // Ignored while the toolbar is almost transparent, so the volume panel cannot open
            // behind an invisible toolbar.
            if (grid.Opacity < 0.2)
                return;
            AniToggleToolbar(GridVolume, ToolbarToggleMode.Height);
        }
        /// <summary>
        /// 播放/暂停
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press outside the toolbar closes the volume panel and toggles playback.
            if (mMouseInGrid)
            {
                return;
            }
            this.GridVolume.Visibility = Visibility.Hidden;

            // Attached to PreviewMouseLeftButtonDown, so the left button is always pressed here
            // and the branch depends on Isplaying.
            if (e.LeftButton == MouseButtonState.Pressed && Isplaying) //播放状态
            {
                Pause(sender as MediaControl, e);
            }
            else
            {
                Play();
            }
        }

        public void Pause(Object sender, RoutedEventArgs e)
        {
            // Does nothing before the first Play has created the player.
            if (mediaElement != null)
            {
                Pause();
                mediaElement.Pause();
            }
        }

        /// <summary>
        /// 响应双击最大化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MaxCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// 最小化
        /// </summary>
        public void MinMedia()
        {
            // Without an AnimMin callback nothing changes; close_btn copies grid's visibility, and
            // a stopped or paused video also hides the toolbar grid.
            if (this.AnimMin != null)
            {
                AnimMin();

                btnMax.Visibility = Visibility.Visible;
                btnMin.Visibility = Visibility.Collapsed;
                this.close_btn.Visibility = grid.Visibility;

                if (!Isplaying)
                {
                    this.grid.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// 最大化
        /// </summary>
        public void MaxMedia()
        {
            if (this.AnimMax != null)
            {
                // The host callback takes a ref argument; null is passed and whatever it returns
                // is ignored.
                ComponentInterface.IBaseActionStyle temp = null;
                AnimMax(ref temp);

                btnMax.Visibility = Visibility.Collapsed;
                btnMin.Visibility = Visibility.Visible;
                this.close_btn.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        public void PlayMedia()
        {
            // Starts playback without Play's UI and timer setup; the player must already exist
            // from an earlier Play.
            this.grid.Opacity = 0;
            Isplaying = true;
            mediaElement.Play();

        }
        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            // Resets controls to the pre-play layout; the player stays open, so the next Play
            // resumes without reopening the file.
            mediaElement.Stop();
            Isplaying = false;
            State = MediaPlayState.Stop;
            lblPlayTime.Text = "00:00";
            playSlider.Value = 0;
            _timer.Tick -= Timer_Tick;
            play.Visibility = Visibility.Visible;
            btnPause.Visibility = Visibility.Collapsed;
            btnBegin.Visibility = Visibility.Visible;
            GridVolume.Visibility = Visibility.Hidden;
            close_btn.Visibility = System.Windows.Visibility.Collapsed;
            // Maximized or non-inside play keeps the toolbar and video frame visible; otherwise
            // ClearBg drops the brush and sets video to null, so the next Play rebuilds it through
            // CreateDrawingBrush.
            if (IsMax || PlayType != ComponentInterface.ViewPlayType.Inside)
            {
                this.ShowProgress();
            }
            else
            {
                ClearBg();
                grid.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public void ClearBg()
        {
            this.BeginStoryboard(HideToolBarAnim);
            // Clearing video is what makes the next Play, with btnBegin visible again, create a
            // new drawing brush.
            video = null;
            gridMedia.Background = null;
            media_main_grid.Background = null;
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            //按钮播放
            if (Media_Played != null)
            {
                Media_Played();
            }
            // The close button is shown only in the restored layout.
            if (isMax)
            {
                close_btn.Visibility = Visibility.Collapsed;
            }
            else
            {
                close_btn.Visibility = Visibility.Visible;
            }
            //创建对象，请求文件，并注册播放停止事件
            if (mediaElement == null)
            {
                mediaElement = new MediaPlayer();
                mediaElement.MediaOpened += new EventHandler(mediaElement_MediaOpened);
                mediaElement.MediaEnded += new EventHandler(this.mediaElement_Stoped);
                this.mediaElement.Open(new Uri(_fileName));
                // Rebinds a drawing that outlived Release to the new player.
                if (video != null)
                {
                    video.Player = mediaElement;
                }
            }

            // A visible btnBegin marks the first play after load or Stop, when the video brush is
            // installed.
            if (this.btnBegin.Visibility == Visibility.Visible)
            {
                this.btnBegin.Visibility = Visibility.Hidden;
                if (video == null)
                {
                    this.gridMedia.Background = CreateDrawingBrush();
                }
            }
            if (this.grid.Opacity != 0)
            {
                HideProgress();
            }
            try
            {
                // UI switch and timer hookup run only on the change from not playing;
                // mediaElement.Play runs on every call.
                if (!Isplaying)
                {
                    grid.Opacity = 0;
                    grid.Visibility = Visibility.Visible;
                    btnPause.Visibility = Visibility.Visible;
                    play.Visibility = Visibility.Collapsed;

                    Isplaying = true;
                    _timer.Tick += new EventHandler(Timer_Tick);
                    _timer.Start();

                }
                mediaElement.Play();
                State = MediaPlayState.Play;
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so State keeps its previous value.
                Logger.Log.Error("MediaControl.Play(): " + ex.Message);
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            // Only a playing state can be paused; the player itself is paused by the callers, not
            // here.
            if (State != MediaPlayState.Play)   //置灰状态暂停不响应
            {
                return;
            }
            
            ShowProgress();

            try
            {
                grid.Opacity = 0;
                play.Visibility = Visibility.Visible;
                btnPause.Visibility = Visibility.Collapsed;

                Isplaying = false;
                State = MediaPlayState.Pause;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("MediaControl.Pause(): " + ex.Message);
            }

        }

        /// <summary>
        /// 增大音量
        /// </summary>
        public void AddVolume()
        {
            // Step of 0.05; a step past Maximum is coerced back to Maximum by the slider, and the
            // value change updates the player.
            if (VolumeSlider.Value < VolumeSlider.Maximum)
            {
                VolumeSlider.Value += 0.05;
            }
        }

        /// <summary>
        /// 减少音量
        /// </summary>
        public void ReduceVolume()
        {
            // A step below zero is coerced up to the slider's Minimum.
            if (VolumeSlider.Value > 0)
            {
                VolumeSlider.Value -= 0.05;
            }
        }

        /// <summary>
        /// 鼠标滑过滚动条显示进度条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseOnSlider(object sender, MouseEventArgs e)
        {
            // Hover shows the toolbar only during playback; when paused it is already shown by
            // Pause.
            if (Isplaying)
            {
                ShowProgress();
            }
        }

        /// <summary>
        /// 鼠标离开滚动条隐藏进度条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseLeaveSlider(object sender, MouseEventArgs e)
        {
            if (Isplaying)
            {
                HideProgress();
            }
        }

        private void HideProgress()
        {
            // The fade-out is skipped while the volume panel is open, so the toolbar stays visible
            // under it.
            if (GridVolume.Visibility == Visibility.Hidden)
            {
                this.BeginStoryboard(HideToolBarAnim);
            }

            this.btnBegin.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void ShowProgress()
        {
            this.BeginStoryboard(ShowToolBarAnim);
        }
        /// <summary>
        /// 设置控件动画效果
        /// </summary>
        /// <param name="control"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public Storyboard GetAnimationStory(FrameworkElement control, double from, double to)
        {
            // Builds a 500 ms opacity fade on the given element; the caller must begin the
            // storyboard.
            Storyboard sb = new Storyboard();

            DoubleAnimation doublani = new DoubleAnimation();

            doublani.From = from;
            doublani.To = to;
            doublani.Duration = TimeSpan.FromMilliseconds(500);
            Storyboard.SetTarget(doublani, control);
            Storyboard.SetTargetProperty(doublani, new PropertyPath(MediaControl.OpacityProperty));
            sb.Children.Add(doublani);

            return sb;
        }

        /// <summary>
        /// 必须在主线程创建绘画，所以在播放的时候创建
        /// </summary>
        /// <returns></returns>
        private DrawingBrush CreateDrawingBrush()
        {
            // Must run on the UI thread, which is why Play calls it rather than the constructor.
            DrawingBrush brush = new DrawingBrush();
            video  = new VideoDrawing();
            video.Player = mediaElement;
            // The 400 x 300 rectangle fixes a 4:3 drawing; Stretch.Uniform scales it to fit
            // gridMedia, and the main grid turns black around it.
            video.Rect = new Rect(0, 0, 400, 300); //先初始化一个矩形
            brush.Drawing = video;
            brush.Stretch = Stretch.Uniform;
            gridMedia.Background = brush;

            this.media_main_grid.Background = new SolidColorBrush(Colors.Black);

            return brush;
        }
        /// <summary>
        /// 纵向横向切换后，重置下,视频可能会黑
        /// </summary>
        public void Reset()
        {
            // Reassigning the player while pausing and resuming makes the drawing rebind after an
            // orientation change; it only acts during playback.
            if (mediaElement != null && video != null)
            {
                if (Isplaying)
                {
                    mediaElement.Pause();
                    video.Player = mediaElement;
                    mediaElement.Play();
                    btnPause.Visibility = System.Windows.Visibility.Visible;
                    play.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion
        #endregion

        #region bar

        bool isMax;
        private Storyboard HideToolBarAnim;
        private Storyboard ShowToolBarAnim;

        /// <summary>
        /// 弹出收回动画
        /// </summary>
        /// <param name="toolbar"></param>
        /// <param name="mode"></param>
        private bool isAnimating = false;
        /// <summary>
        /// Toggles a panel between zero and its current size over 200 ms, using Width or Height per
        /// mode; isAnimating drops requests until the completion callback clears it.
        /// </summary>
        private void AniToggleToolbar(FrameworkElement toolbar, ToolbarToggleMode mode)
        {
            string prop;
            double to;

            prop = mode == ToolbarToggleMode.Width ? "Width" : "Height";
            // The target comes from the element's current actual size, measured before any
            // visibility change.
            to = mode == ToolbarToggleMode.Width ? toolbar.ActualWidth : toolbar.ActualHeight;

            if (!isAnimating)
            {
                isAnimating = true;
                //滑下去
                if (toolbar.Visibility == Visibility.Hidden)
                {
                    toolbar.Visibility = Visibility.Visible;
                    AnimationHelper.SizePropertyAnimation(toolbar, prop, 0, to, TimeSpan.FromMilliseconds(200), (s, e) =>{isAnimating = false;});
                } //收回去
                else
                {
                    AnimationHelper.SizePropertyAnimation(toolbar, prop, to, 0, TimeSpan.FromMilliseconds(200), FillBehavior.Stop, (s, e) =>
                    {
                        toolbar.Visibility = Visibility.Hidden;
                        isAnimating = false;
                    });
                }
            }
        }

        #endregion

        #region IResourceControl 成员

        /// <summary>
        /// The control has no state to persist, so both serialization members return empty strings.
        /// </summary>
        public string Serialize()
        {
            return String.Empty;
        }

        public string Save(string path)
        {
            return String.Empty;
        }

        public string SaveID { get; set; }

        /// <summary>
        /// Fixed 800 x 600 size reported to the host; assignments are ignored.
        /// </summary>
        public double InnerWidth
        {
            get
            {
                return 800;
            }
            set
            {
            }
        }

        public double InnerHeight
        {
            get
            {
                return 600;
            }
            set
            {
            }
        }
        /// <summary>
        /// Escape forwarded by a host closes the control the same way the bound command does.
        /// </summary>
        public void DoPreviewKeyDownHandler(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                btnClose_Click(this, null);
            }
        }

        public event EventHandler<UserTrackArgs> UserTraking;

        public object OnMessageReceived(object sender, string key, object value)
        {
            return null;
        }

        public event MessageNotifyHandler MessageNofiying;


        #endregion

        #region IDisposable 成员

        /// <summary>
        /// Nothing is freed here; player cleanup happens in Release and timer cleanup in the
        /// Unloaded handler.
        /// </summary>
        public void Dispose()
        {

        }

        #endregion
    }
}
