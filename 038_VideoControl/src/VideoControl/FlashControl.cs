/*
 * Hosts a Flash movie in a WPF user control by docking an ActiveX Shockwave Flash player inside a
 * Windows Forms panel that becomes the child of the host element. CreateAxShockwaveFlash builds
 * the panel and player on demand. RemoveAxShockwaveFlash tears both down and raises CloseEvent.
 * The close buttons, Escape and right click all reach that teardown through btnClose_Click. The
 * maximised state lives in isMax and is paired with the owner's AnimMax and AnimMin callbacks.
 * currentFrame carries the position reported by the pop-up window, so a newly created player
 * resumes there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Model;
using CommonUtils;
using AxShockwaveFlashObjects;
using System.Windows.Forms.Integration;
using ComponentInterface;
using System.Windows.Forms;
using log4net;
using ComponentBase;
using System.Windows.Threading;
using System.Threading;

namespace VideoControl
{
    /// <summary>
    /// FlashControl.xaml 的交互逻辑
    /// </summary>
    public partial class FlashControl : System.Windows.Controls.UserControl, IResourceControl, IDisposable
    {
        /// <summary>
        /// Optional gate checked first by close, maximise, double click and StopFlash_Click; when
        /// it is set and returns false, that handler does nothing.
        /// </summary>
        public Func<bool> IsCanResponse = null;

        /// <summary>
        /// Invoked at the very start of CreateAxShockwaveFlash, before the new player or panel
        /// exists.
        /// </summary>
        public Action Flash_Played;

        /// <summary>
        /// Called with a null style passed by ref from maximise and double click; btnBegin also
        /// adds it to the pop-up window's own AnimMax.
        /// </summary>
        public FullScreen AnimMax;

        /// <summary>
        /// Called when leaving the maximised state from close or double click, after the player has
        /// already been removed.
        /// </summary>
        public Action AnimMin;

        private bool isMax = false;

        /// <summary>
        /// Frame reported back by WindowFlash through SetIsMax; when above zero,
        /// CreateAxShockwaveFlash jumps the new player to it.
        /// </summary>
        private int currentFrame = 0;

        /// <summary>
        /// Null whenever no movie is loaded; FlashControl_Play and StopFlash_Click test it to
        /// choose between creating and removing the player.
        /// </summary>
        private AxShockwaveFlash axShockwaveFlash1;
        /// <summary>
        /// Container set as host.Child; RemoveAxShockwaveFlash raises CloseEvent only when this is
        /// non-null.
        /// </summary>
        private System.Windows.Forms.Panel panel;

        String fileTitle = string.Empty;
        String _thumb = string.Empty;
        private String fileName = null;

        public string FileTitle
        {
            get { return fileTitle; }
            set 
            {
                fileTitle = value;
                string strTemp = fileTitle;
                int i = (fileTitle == null ? 0 : fileTitle.Length);
                while (GetStrLen(strTemp) > 34)
                {
                    strTemp = fileTitle.Substring(0, --i) + "...";
                }

            }
        }

        public string FileName
        {
            get { return fileName; }
            set 
            { 
                fileName = value;
            }
        }

        public string Thumb
        {
            get { return _thumb; }
            set
            {
                try
                {
                    _thumb = value;

                    // A new thumbnail resets the host's explicit size to NaN so it is sized by
                    // layout again; any exception from the host is swallowed.
                    this.host.Width = Double.NaN;
                    this.host.Height = Double.NaN;
                }
                catch { }
            }
        }

        public bool IsMax
        {
            get { return isMax; }
            set
            {
                // Maximised shows the left close button and hides the begin button; restored
                // reverses this and lets the begin button span two grid rows. SetFocus then grants
                // focus only while maximised.
                isMax = value;
                btnCloseLeft.Visibility = isMax ? Visibility.Visible : Visibility.Collapsed;
                btnBegin.Visibility = isMax ? Visibility.Collapsed : Visibility.Visible;
                btnBegin.SetValue(Grid.RowSpanProperty, isMax ? 1 : 2);
                SetFocus();
            }
        }

        public FlashControl(string FileName)
        {
            // InitEvent must follow InitializeComponent because it attaches handlers to the
            // buttons the XAML creates.
            InitializeComponent();
            InitEvent();
            this.FileName = FileName;
            FileTitle = fileTitle;
        }

        private void InitEvent()
        {
            // Escape is bound to EscCommand, so the key closes the movie only while this control
            // has keyboard focus, which SetFocus grants when maximised.
            this.CommandBindings.Add(new CommandBinding(EscCommand, EscCommand_Execute));
            this.InputBindings.Add(new KeyBinding(EscCommand, new KeyGesture(Key.Escape)));

            btnBegin.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(btnBegin_PreviewMouseLeftButtonDown);
            btnCloseLeft.Click += new RoutedEventHandler(btnClose_Click);
            btnCloseRight.Click += new RoutedEventHandler(btnClose_Click);
            btnMax2.Click += new RoutedEventHandler(btnMax_Click);
            close_btn.Click += new RoutedEventHandler(btnClose_Click);


            this.MouseDoubleClick += new MouseButtonEventHandler(FlashControl_MouseDoubleClick);
            this.PreviewMouseRightButtonDown += new MouseButtonEventHandler(FlashControl_PreviewMouseRightButtonDown);
            this.Loaded += new RoutedEventHandler(FlashControl_Loaded);
            this.Unloaded += new RoutedEventHandler(FlashControl_Unloaded);
        }



        private void FlashControl_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right click anywhere on the control acts as a close, passing through the same
            // IsCanResponse check.
            this.btnClose_Click(this, null);
        }

        private void btnBegin_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the movie in a modal WindowFlash owned by the ancestor window named EBookWin.
            // When the window reports back through SetIsMax, the callback copies its maximised
            // state and frame here, so a later CreateAxShockwaveFlash resumes at that frame.
            WindowFlash wv = new WindowFlash();
            wv.FileSource = FileName;
            wv.Owner = BaseControl.GetParentObject<Window>(this, "EBookWin");
            wv.SP1.Visibility = Visibility.Visible;
            wv.SP2.Visibility = Visibility.Collapsed;
            wv.SetIsMax += (bool value, int frame) =>
            {
                this.IsMax = value;
                currentFrame = frame;
            };
            // Delegate combination captures the current AnimMax invocation list, so reassigning
            // this.AnimMax later does not reach an already open window.
            wv.AnimMax += this.AnimMax;
            wv.ShowDialog();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (IsCanResponse != null && !IsCanResponse())
            {
                return;
            }
            // The player is removed in every accepted case; AnimMin and the restore through IsMax
            // happen only when the control is currently maximised.
            RemoveAxShockwaveFlash();
            if (isMax)
            {
                if (AnimMin != null)
                {
                    AnimMin();
                }
                //还原
                IsMax = false;
            }
        }

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            if (IsCanResponse != null && !IsCanResponse())
            {
                return;
            }

            // The player is torn down before IsMax is set and before the maximise callback runs.
            this.close_btn.Visibility = Visibility.Collapsed;
            RemoveAxShockwaveFlash();

            IsMax = true;
            IBaseActionStyle style = null;
            if (AnimMax != null)
            {
                // style starts as null and is passed by ref so the callback may fill it in; this
                // method does not read it afterwards.
                AnimMax(ref style);
            }
        }

        private void FlashControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetFocus();
        }

        private void FlashControl_Unloaded(object sender, RoutedEventArgs e)
        {
            RemoveAxShockwaveFlash();
        }

        private void SetFocus()
        {
            // Focusable is switched together with the maximised state, so Escape and keyboard
            // input reach this control only when it is maximised.
            if (IsMax)
            {
                this.Focusable = true;
                this.Focus();
            }
            else
            {
                this.Focusable = false;
            }
        }

        //RoutedCommand
        public static RoutedCommand EscCommand = new RoutedCommand();

        void EscCommand_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            this.btnClose_Click(this, null);
        }

        public void FlashControl_Play()
        {
            // A player is created only when none exists, so repeated calls neither add players nor
            // raise Flash_Played again.
            if (axShockwaveFlash1 == null)
            {
                CreateAxShockwaveFlash();
            }
        }

        private void FlashControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //是否可用
            if (IsCanResponse != null && !IsCanResponse())
            {
                return;
            }
            // Leaving the maximised state removes the player before AnimMin runs; entering it
            // calls AnimMax with a null style and keeps the player.
            if (this.isMax)
            {
                //还原
                RemoveAxShockwaveFlash();
                if (AnimMin != null)
                {
                    AnimMin();
                }
            }
            else
            {
                IBaseActionStyle style = null;
                if (AnimMax != null)
                {
                    AnimMax(ref style);
                }
            }
            // This flips the field directly rather than going through the IsMax property, so
            // button visibility and focus are left as they were.
            isMax = !isMax;
        }

        public void StopFlash_Click(object sender, RoutedEventArgs e)
        {
            //是否可用
            if (IsCanResponse != null && !IsCanResponse())
            {
                return;
            }
            try
            {
                // A null sender makes the call a no-op after the IsCanResponse check.
                if (sender == null)
                {
                    return;
                }
                // With a player present, it is removed and the double-click path then runs,
                // calling AnimMin or AnimMax according to isMax and flipping it. Without a player,
                // one is created. Any exception is swallowed.
                if (axShockwaveFlash1 != null)
                {
                    //停止
                    RemoveAxShockwaveFlash();
                    FlashControl_MouseDoubleClick(this, null);
                }
                else
                {
                    //播放
                    CreateAxShockwaveFlash();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Create AxShockwaveFlash
        /// </summary>
        public void CreateAxShockwaveFlash()
        {
            //事件通知
            if (Flash_Played != null)
            {
                Flash_Played();
            }

            // Each call builds a fresh panel and player. The player fills the panel, the panel
            // fills the host, and the panel is made host.Child before Movie is assigned.
            this.host.Visibility = Visibility.Visible;
            axShockwaveFlash1 = new AxShockwaveFlash();
            axShockwaveFlash1.Dock = DockStyle.Fill;
            panel = new System.Windows.Forms.Panel();
            panel.Dock = DockStyle.Fill;
            panel.Controls.Add(axShockwaveFlash1);
            this.host.Child = panel;

            //播放文件
            axShockwaveFlash1.Movie = FileName;
            // With currentFrame 120, the player jumps to frame 120; with 0, the movie starts from
            // its beginning.
            if (currentFrame > 0)
            {
                axShockwaveFlash1.GotoFrame(currentFrame);
            }
        }

        private void BeginListenStop()
        {
            try {
                ThreadStart threadThis = () =>
                {
                    try
                    {
                        while (axShockwaveFlash1 != null && axShockwaveFlash1.IsPlaying())
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                };
                Thread backgroundThread = new Thread(threadThis);
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// 停止FilshControl,还原可见区域的面积
        /// </summary>
        public void RemoveAxShockwaveFlash()
        {
            // Calling this with nothing loaded only hides close_btn because both fields are null,
            // so CloseEvent is raised once per teardown, not per call.
            this.close_btn.Visibility = Visibility.Collapsed;
            if (axShockwaveFlash1 != null)
            {
                // The player is removed and disposed before the panel, and host.Child is cleared
                // before the panel itself is disposed.
                panel.Controls.Remove(axShockwaveFlash1);
                axShockwaveFlash1.Dispose();
                axShockwaveFlash1 = null;
                panel.Controls.Clear();
            }
            if (panel != null)
            {
                host.Child = null;
                panel.Dispose();
                panel = null;
                //关闭后播放下一个控件资源
                if (CloseEvent != null)
                {
                    CloseEvent(this, null);
                }
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            if (panel != null)
            {
                panel.Controls.Remove(axShockwaveFlash1);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void ReleaseEventHandler()
        {
            // Disposes the player if present and then the host, swallowing any exception; the
            // fields are not reset to null.
            try
            {
                if (axShockwaveFlash1 != null)
                {
                    axShockwaveFlash1.Dispose();
                }
                host.Dispose();
            }
            catch(Exception ex) { }
        }

        public EventHandler DoubleClick;






        /// <summary>
        /// 字符串长度(对于英文1，对于中文等占用2)
        /// </summary>
        int GetStrLen(string str)
        {
            // Returns the byte count of the string under Encoding.Default, so with a double-byte
            // default code page, "ab" plus one CJK character gives 4 rather than 3. Null or empty
            // gives 0, and if encoding throws, the character count is returned.
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            int length = str.Length;
            try
            {
                byte[] bytes = Encoding.Default.GetBytes(str);
                length = bytes.Length;
            }
            catch (Exception ex)
            {
            }
            return length;
        }

        //播放关闭事件
        public EventHandler CloseEvent;

        private Storyboard MaxAnimation()
        {
            // Builds a 500 ms storyboard that grows this control's Height from 400 to 600; the
            // caller has to begin it.
            Storyboard sb = new Storyboard();
            DoubleAnimation da = new DoubleAnimation();
            da.From = 400;
            da.To = 600;
            da.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            Storyboard.SetTarget(da, this);
            Storyboard.SetTargetProperty(da, new PropertyPath(FrameworkElement.HeightProperty));
            sb.Children.Add(da);
            return sb;
        }

        #region IResourceControl 成员

        public string Serialize()
        {
            // Nothing is serialised or saved; both methods return an empty string.
            return string.Empty;
        }

        public string Save(string path)
        {
            return string.Empty;
        }

        public string SaveID
        {
            get;
            set;
        }

        public double InnerWidth
        {
            get
            {
                // Reports a fixed inner size of 800 by 600; the setters ignore any assigned value.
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

        public void DoPreviewKeyDownHandler(System.Windows.Input.KeyEventArgs e)
        {
            // Escape delivered through this interface call closes the movie the same way as the
            // key binding, whether or not this control has focus.
            if (e.Key == Key.Escape)
            {
                btnClose_Click(this, null);
            }
        }


        public object OnMessageReceived(object sender, string key, object value)
        {
            return null;
        }

        /// <summary>
        /// Explicit add and remove accessors store subscribers in these private delegates.
        /// </summary>
        private EventHandler<UserTrackArgs> _userTraking;

        public event EventHandler<UserTrackArgs> UserTraking
        {
            add { _userTraking += value; }

            remove { _userTraking -= value; }
        }

        private MessageNotifyHandler _messageNofiying;

        public event MessageNotifyHandler MessageNofiying
        {
            add { _messageNofiying += value; }

            remove { _messageNofiying -= value; }
        }
        #endregion
    }
}
