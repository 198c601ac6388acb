/*
 * Builds the toolbar shown for a hotspot. The control template supplies the play, second-language
 * and maximize buttons and the StackPanel named by MAIN_PANEL_NAME. On Loaded, the toolbar appends
 * one PopButton for each ControlInfo that has a matching GroupUIInfo. It widens by the space those
 * buttons take and moves left on its Canvas by the same amount, so its right edge stays in place.
 * Without audio it first clears the default audio buttons, and with neither audio nor extension
 * buttons it hides itself. Each button is wrapped in a nested helper that opens a pop-up view
 * through BookPageControl when clicked.
 */
using System.Windows;
using System.Windows.Controls;
using ComponentBase;
using ComponentInterface;
using Model;

namespace EBookLib
{
    /// <summary>
    /// 自定义工具栏控件
    /// </summary>
    public class HotspotToolbar : ContentControl
    {
        /// <summary>
        /// Name of the StackPanel in the template that HotspotToolbarLoaded looks up and fills with
        /// extension buttons.
        /// </summary>
        private const string MAIN_PANEL_NAME = "main_panel";
        /// <summary>
        /// 小按钮宽度
        /// </summary>
        private const int BTN_STYLE_WIDTH = 32;
        /// <summary>
        /// 小按钮上图标宽度
        /// </summary>
        private const int IMG_WIDTH = 32;
        /// <summary>
        /// 小按钮上图标高度
        /// </summary>
        private const int IMG_HEIGHT = 32;
        /// <summary>
        /// 放在第一个位置的按钮的左边空间
        /// </summary>
        private const int FRIST_LEFT_MARGIN = 10;
        /// <summary>
        /// 播放按钮与扩展按钮之间的左边距
        /// </summary>
        private const int EXT_BTN_LEFT_MARGIN = 10;
        /// <summary>
        /// 放在最后一个位置的按钮的左边空间
        /// </summary>
        private const int END_RIGHT_MARGIN = 10;

        /// <summary>
        /// 控制页码控制器
        /// </summary>
        private BookPageControl mBookPageCtrl;
        /// <summary>
        /// 热点数据
        /// </summary>
        private HotsoptInfo mHotsoptInfo;

        /// <summary>
        /// 保存是否播放属性
        /// </summary>
        public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register(
            "IsPlaying", typeof(bool), typeof(HotspotToolbar));

        /// <summary>
        /// 播放的音频的语言
        /// </summary>
        public static readonly DependencyProperty SecondLanguageProperty = DependencyProperty.Register(
            "SecondLanguage", typeof(ReadLanguage), typeof(HotspotToolbar), new PropertyMetadata(ReadLanguage.Single));

        /// <summary>
        /// 保存是否播放属性
        /// </summary>
        public static readonly DependencyProperty IsPlaySecondLanguageProperty = DependencyProperty.Register(
            "IsPlaySecondLanguage", typeof(bool), typeof(HotspotToolbar));

        /// <summary>
        /// 工具栏分隔符
        /// </summary>
        public static readonly DependencyProperty IsNeedSeparatorProperty = DependencyProperty.Register(
            "IsNeedSeparator", typeof(Visibility), typeof(HotspotToolbar));

        /// <summary>
        /// Visible only when the hotspot has audio and extension buttons changed the width; set at
        /// the end of HotspotToolbarLoaded.
        /// </summary>
        public Visibility IsNeedSeparator
        {
            get { return (Visibility)GetValue(IsNeedSeparatorProperty); }
            set { SetValue(IsNeedSeparatorProperty, value); }
        }

        /// <summary>
        /// 外部按钮样式
        /// </summary>
        private Style mExtBtnStyle;

        /// <summary>
        /// When false, the template's default audio buttons are removed and no audio-side margins
        /// are added around the extension buttons.
        /// </summary>
        private bool mIsHasAudio;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="secondLanguage"></param>
        /// <param name="bookPageCtrl"></param>
        /// <param name="hotsoptInfo"></param>
        /// <param name="isHasAudio"></param>
        public HotspotToolbar(ReadLanguage secondLanguage, BookPageControl bookPageCtrl, HotsoptInfo hotsoptInfo, bool isHasAudio)
        {
            this.SecondLanguage = secondLanguage;
            this.mBookPageCtrl = bookPageCtrl;
            this.mHotsoptInfo = hotsoptInfo;
            // The constructor only stores its arguments; all layout waits for Loaded, when the
            // template and the Canvas position are available.
            this.mIsHasAudio = isHasAudio;

            // 加载完成
            this.Loaded += new RoutedEventHandler(HotspotToolbarLoaded);
        }

        /// <summary>
        /// 加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HotspotToolbarLoaded(object sender, RoutedEventArgs e)
        {
            HotspotToolbar hotspotToolbar = (HotspotToolbar)sender;
            // ApplyTemplate makes sure the template parts exist before FindName runs below.
            hotspotToolbar.ApplyTemplate();

            // 工具栏增加的宽度
            int toolbarAddWidth = 0;

            // 没有扩展按钮
            if (mHotsoptInfo.ControlInfos.Count == 0)
            {
                // With no ControlInfos, the width stays unchanged. The toolbar hides when there is
                // also no audio; otherwise only the separator collapses at the end.
                if (!this.mIsHasAudio)
                {
                    this.Visibility = Visibility.Hidden;
                    return;
                }
            }
            else
            {
                // 外部按钮样式
                mExtBtnStyle = (Style)this.FindResource("HotspotToolbarBtnStyle");
                StackPanel mainPanel = (StackPanel)this.Template.FindName(MAIN_PANEL_NAME, this);

                // 没有音频，需要去掉默认的两个音频按钮
                if (!mIsHasAudio)
                {
                    // Removes the width of the default audio buttons: one for Single, two
                    // otherwise. For example, two languages give -64.
                    toolbarAddWidth -= BTN_STYLE_WIDTH * (SecondLanguage == ReadLanguage.Single ? 1 : 2);
                    // Clearing the panel removes the default audio buttons, so only extension
                    // buttons are added after it.
                    mainPanel.Children.Clear();
                }

                // index counts every ControlInfo and decides which one is last; realIndex counts
                // only buttons actually added and decides which one is first. If the last
                // ControlInfo has no group, no button gets the right margin.
                int index = 0, realIndex = 0;
                foreach (ControlInfo controlInfo in mHotsoptInfo.ControlInfos)
                {
                    index++;
                    GroupUIInfo groupInfo = mHotsoptInfo.GetGroupInfo(controlInfo.Id);

                    // 如果在界面数据中能找到对应的数据就生成按钮
                    if (groupInfo != null)
                    {
                        // 创建工具栏按钮
                        var hotspotToolbarButtonBiz = new HotspotToolbarButtonBiz(mBookPageCtrl, groupInfo, controlInfo);
                        PopButton extButton = hotspotToolbarButtonBiz.ExtButton;

                        // Trace with audio and two buttons: the first gets left margin 20 (the
                        // total becomes 20), then its 42 makes 62. The second gets left 10 and,
                        // being last, right 10, and adds 42 for a total of 104. Without audio, the
                        // first button has no left margin.
                        extButton.Margin = new Thickness(
                            realIndex == 0 ? (mIsHasAudio ? (toolbarAddWidth += FRIST_LEFT_MARGIN + EXT_BTN_LEFT_MARGIN) : 0) : EXT_BTN_LEFT_MARGIN,
                            0,
                            (index == mHotsoptInfo.ControlInfos.Count) && mIsHasAudio ? EXT_BTN_LEFT_MARGIN : 0,
                            0);

                        // Each button adds its width plus one gap, 32 + 10 = 42, to the running
                        // total.
                        toolbarAddWidth += BTN_STYLE_WIDTH + EXT_BTN_LEFT_MARGIN;

                        mainPanel.Children.Add(extButton);
                        realIndex++;
                    }
                }

                // Example without audio and with a single language: the total starts at -32 and
                // one button adds 42, so the toolbar grows by 10 and shifts 10 to the left.
                this.Width += toolbarAddWidth;
                double left = Canvas.GetLeft(this);
                Canvas.SetLeft(this, left - toolbarAddWidth);
            }

            // This also runs on the path with audio but no ControlInfos, where the total is 0 and
            // the separator collapses.
            IsNeedSeparator = mIsHasAudio && toolbarAddWidth != 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 传入是否播放
        /// </summary>
        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        /// <summary>
        /// 播放的语言
        /// </summary>
        public ReadLanguage SecondLanguage
        {
            get { return (ReadLanguage)GetValue(SecondLanguageProperty); }
            set { SetValue(SecondLanguageProperty, value); }
        }

        /// <summary>
        /// 是否播放第二语言
        /// </summary>
        public bool IsPlaySecondLanguage
        {
            get { return (bool)GetValue(IsPlaySecondLanguageProperty); }
            set { SetValue(IsPlaySecondLanguageProperty, value); }
        }

        /// <summary>
        /// 播放按钮
        /// </summary>
        public ContentControl BtnPlay
        {
            get
            {
                // Each of these accessors returns null before a template is applied, and casts
                // whatever FindName finds to ContentControl.
                if (this.Template != null)
                {
                    return (ContentControl)this.Template.FindName("BtnPlay", this);
                }
                return null;
            }
        }

        /// <summary>
        /// 第二语言播放按钮
        /// </summary>
        public ContentControl BtnSecondPlay
        {
            get
            {
                if (this.Template != null)
                {
                    return (ContentControl)this.Template.FindName("BtnSecondPlay", this);
                }
                return null;
            }
        }

        /// <summary>
        /// 最大化按钮
        /// </summary>
        public ContentControl BtnMaximize
        {
            get
            {
                if (this.Template != null)
                {
                    return (ContentControl)this.Template.FindName("BtnMaximize", this);
                }
                return null;
            }
        }

        /// <summary>
        /// 工具栏子类
        /// </summary>
        private class HotspotToolbarButtonBiz
        {
            /// <summary>
            /// 主页面控制器
            /// </summary>
            private BookPageControl mBookPageControl;

            /// <summary>
            /// 按钮上的区域信息
            /// </summary>
            private GroupUIInfo _mInfo;

            /// <summary>
            /// 控制信息
            /// </summary>
            private ControlInfo mControlInfo;

            /// <summary>
            /// 对应的工具栏扩展按钮
            /// </summary>
            public PopButton ExtButton { get; private set; }

            /// <summary>
            /// 构造方法
            /// </summary>
            /// <param name="bookPageCtrl"></param>
            /// <param name="group"></param>
            /// <param name="info"></param>
            public HotspotToolbarButtonBiz(BookPageControl bookPageCtrl, GroupUIInfo group, ControlInfo info)
            {
                mBookPageControl = bookPageCtrl;
                this._mInfo = group;
                this.mControlInfo = info;
                // The button is sized to the 32 px slot that HotspotToolbarLoaded counts for each
                // button; ApplyTemplate builds its visual parts before it is added to the panel.
                this.ExtButton = new PopButton(group, null);
                this.ExtButton.Width = BTN_STYLE_WIDTH;
                this.ExtButton.Height = BTN_STYLE_WIDTH;

                ExtButton.Click += new RoutedEventHandler(Btn_Click);
                ExtButton.ApplyTemplate();
            }

            /// <summary>
            /// 按钮点击事件
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void Btn_Click(object sender, RoutedEventArgs e)
            {
                IBaseActionStyle actionStyle = null;
                // CreatePopView fills actionStyle through the ref argument. Only the "zoomin_anim"
                // style, compared ignoring case, receives the button's rectangle, passed to the
                // view as parameter 0 and applied as its bounds.
                IBaseControl ctrl = mBookPageControl.CreatePopView(this._mInfo, ref actionStyle);

                Rect rectBound = PositionHelper.GetRectInMask(ExtButton, _mInfo);

                if (actionStyle != null && actionStyle.Style.Equals("zoomin_anim", System.StringComparison.CurrentCultureIgnoreCase))
                {
                    ctrl.SetParam(0, rectBound);
                    PositionHelper.SetBound(ctrl as FrameworkElement, rectBound, false);
                }
            }
        }
    }
}
