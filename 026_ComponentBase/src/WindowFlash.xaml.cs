/*
 * Hosts a Flash movie inside a WPF window by wrapping an ActiveX Flash control in a WinForms Panel
 * and placing it in a WindowsFormsHost once the window has loaded. The movie path comes from
 * FileSource, which must be set before Loaded fires; if building or loading the control throws,
 * the host is hidden and an error text is shown instead. The maximise button reports the current
 * frame to the caller and then closes the window. Escape and the close button also close it.
 * Closing always goes through CloseWindow, which disposes the Flash control and its panel before
 * the window closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ComponentInterface;
using AxShockwaveFlashObjects;
using System.Windows.Forms;

namespace ComponentBase
{
    /// <summary>
    /// WindowFlash.xaml 的交互逻辑
    /// </summary>
    public partial class WindowFlash : Window
    {
        public Action<bool, int> SetIsMax = null;
        public FullScreen AnimMax;
        /// <summary>
        /// flash容器
        /// </summary>
        private AxShockwaveFlash axShockwaveFlash1;
        /// <summary>
        /// 为了把axShockwaveFlash1放到WindowsFormsHost上而创建的一个panel
        /// </summary>
        private System.Windows.Forms.Panel panel;

        /// <summary>
        /// Holds the display title after FileTitle has trimmed it to at most 34 bytes.
        /// </summary>
        string fileTitle = string.Empty;
        private string fileSource;
        public WindowFlash()
        {
            InitializeComponent();
            this.MouseLeftButtonDown += (d, e) => { this.DragMove(); };
            InitRoutedEvent();
            fileTitle = string.Empty;
        }

        private void InitRoutedEvent()
        {
            this.btnmax.Click += btnmax_Click;
            this.Loaded += WindowFlash_Loaded;
            this.KeyUp += WindowImage_KeyUp;
        }

        /// <summary>
        /// Reports the current Flash frame through SetIsMax, then invokes AnimMax, then closes.
        /// Both callbacks are optional and are skipped when unassigned.
        /// </summary>
        void btnmax_Click(object sender, RoutedEventArgs e)
        {
            IBaseActionStyle animation=null;    
            int frameIndex = 0;
            // Reading the frame can throw if the control is missing or has no movie loaded; the
            // exception is swallowed and frame 0 is reported instead.
            try
            {
                frameIndex = axShockwaveFlash1.CurrentFrame();
            }
            catch (Exception)
            {
            }
            if(SetIsMax!=null)
                SetIsMax(true,frameIndex);
            // The animation is passed by reference starting as null, so the handler can assign
            // one; the value it assigns is not used here.
            if (AnimMax != null)
                AnimMax(ref animation);
            CloseWindow(); 
        }

        void WindowImage_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseWindow();
            }
        }

        /// <summary>
        /// This overload sets the file path and wires only Loaded. The drag, maximise and Escape
        /// handlers are attached only by the parameterless constructor.
        /// </summary>
        public WindowFlash(string filepath)
        {
            InitializeComponent();
            this.Loaded += WindowFlash_Loaded;
            FileSource = filepath;
        }

        void WindowFlash_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any failure from here to the Movie assignment, such as the ActiveX control being
                // unavailable, falls through to LoadError.
                axShockwaveFlash1 = new AxShockwaveFlashObjects.AxShockwaveFlash();
                axShockwaveFlash1.Dock = DockStyle.Fill;

                panel = new System.Windows.Forms.Panel();
                panel.Dock = DockStyle.Fill;
                panel.Controls.Add(axShockwaveFlash1);
                // The ActiveX control cannot be the host's child directly, so it is docked inside
                // a Panel that becomes the child.
                host.Child = panel;

                // Assigning Movie starts loading the file, so FileSource has to be set before the
                // window loads.
                axShockwaveFlash1.Movie = FileSource;
            }
            catch (Exception)
            {
                LoadError();
            }
        }

        private void LoadError()
        {
            host.Visibility = Visibility.Hidden;
            txt_error.Visibility = Visibility.Visible;
        }

        public System.Windows.Controls.Button BtnDoMax
        {
            get { return btnmax; }
        }

        public System.Windows.Controls.StackPanel SP1
        {
            get { return sp1; }
        }
        public System.Windows.Controls.StackPanel SP2
        {
            get { return sp2; }
        }

        public string FileTitle
        {
            get { return fileTitle; }
            set
            {
                //标题裁断
                this.fileTitle = value;
                string title = this.fileTitle;
                int length = this.fileTitle == null ? 0 : this.fileTitle.Length;
                // Trims one character at a time until the byte length is at most 34. For example,
                // a 40-character ASCII title ends at 31 characters plus "...", which is 34 bytes.
                // A null or empty value skips the loop.
                while (GetStrLen(title) > 34)
                {
                    length--;
                    title = this.fileTitle.Substring(0, length) + "...";
                }
                this.fileTitle = title;
            }
        }

        public string FileSource
        {
            get
            {
                return fileSource;
            }
            set
            {
                fileSource = value;
            }
        }






        /// <summary>
        /// 释放掉Flash对象   Flash插件未免费 会酿成runtime Error
        /// </summary>
        public void RemoveAxShockwaveFlash()
        {
            // Removes the control from the panel before disposing it, then disposes the panel.
            // Fields are nulled, so a repeated call does nothing.
            if (axShockwaveFlash1 != null)
            {
                this.panel.Controls.Remove(axShockwaveFlash1);
                axShockwaveFlash1.Dispose();
                axShockwaveFlash1 = null;
            }
            if (this.panel != null)
            {
                this.panel.Dispose();
                this.panel = null;
            }
        }

        public void Dispose()
        {
            // Only detaches the control from the panel and disposes nothing. It needs panel to be
            // non-null.
            this.panel.Controls.Remove(this.axShockwaveFlash1);
        }

        /// <summary>
        /// 获取字符串的字节长度
        /// </summary>
        /// <param name="str">待测试的字符串</param>
        /// <returns>字符串长度</returns>
        private int GetStrLen(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            // Counts bytes under Encoding.Default rather than characters, so a character that
            // encodes to several bytes counts several times toward the title limit.
            byte[] strarr = System.Text.Encoding.Default.GetBytes(str);
            int resLen = strarr.Length;
            return resLen;
        }

        void close_btn_Click(object sender, RoutedEventArgs e)
        {
            // Closes only when a sender is supplied.
            if (sender != null)
            {
                CloseWindow();
            }

        }

        public void CloseWindow()
        {
            this.KeyUp -= WindowImage_KeyUp;
            // The Escape handler is detached at once, but removing the Flash control and closing
            // are queued on the dispatcher, so they run after the current event handler returns.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                RemoveAxShockwaveFlash();
                this.Close();

            }));

        }

    }

}
