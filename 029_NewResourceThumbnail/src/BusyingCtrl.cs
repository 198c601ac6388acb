/*
 * Busy overlay whose visibility follows IsBusy: true shows it, and false hides it while keeping
 * its layout space. On load, the message text and font are read from the configuration under
 * BoardElementCtrl/loadRes. When the control stops being visible it clears IsBusy, so it stays
 * hidden until busy is set again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Resources;
using System.Windows.Threading;

namespace NewResourceThumbnail
{
    /// <summary>
    /// BusyingCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class BusyingCtrl : UserControl
    {

        private static void OnIsBusyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BusyingCtrl obj = (BusyingCtrl)sender;
            // Hidden rather than Collapsed keeps the space reserved. The callback runs only on a
            // change, so the default false does not itself set Visibility.
            obj.Visibility = e.NewValue == DependencyProperty.UnsetValue ||
                !(bool)e.NewValue ? Visibility.Hidden : Visibility.Visible;
        }

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyingCtrl),
                                    new UIPropertyMetadata(false, OnIsBusyChanged));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        /// <summary>
        /// Default text that remains when the configured message cannot be read.
        /// </summary>
        public static readonly DependencyProperty BusyMessageProperty =
            DependencyProperty.Register("BusyMessage", typeof(string), typeof(BusyingCtrl),
            new PropertyMetadata("正在加载资源,请稍候..."));
        protected string BusyMessage
        {
            get { return (string)GetValue(BusyMessageProperty); }
            set { SetValue(BusyMessageProperty, value); }
        }

        public BusyingCtrl()
        {
            InitializeComponent();
            Loaded += BusyingCtrl_Loaded ;
        }

        /// <summary>
        /// Loaded can fire again each time the control re-enters the visual tree, so the
        /// configuration is reread each time.
        /// </summary>
        private void BusyingCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadThemes();
        }

        /// <summary>
        /// 从页面配置文件读取主题
        /// </summary>
        private void LoadThemes()
        {
            // Any failure is logged and leaves the earlier message or font in place, such as a
            // missing key or a configured value that is not a FontFamily. The message may already
            // be updated when the font cast fails.
            try
            {


                //加载配置文件
                string tip = WhiteboardModel.GlobalVariables.GetResourceByConfig("BoardElementCtrl", "loadRes").ToString();
                BusyMessage = tip;
                txtTipMsg.FontFamily = (System.Windows.Media.FontFamily)WhiteboardModel.GlobalVariables.GetResourceByConfig("BoardElementCtrl", "loadRes", "font");

            }
            catch (Exception ex)
            {
                Logger.Log.Error("Boardelem busyCtrl.LoadTheme Error:[{0}]", ex.Message);
            }


        }

        private void BusyingCtrl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A hidden parent also makes IsVisible false. Clearing IsBusy then sets Visibility to
            // Hidden, so the overlay stays hidden after the parent reappears until IsBusy is set
            // to true.
            if (!this.IsVisible) this.IsBusy = false;
        }
    }
}
