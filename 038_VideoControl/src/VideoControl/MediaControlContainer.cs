/*
 * Shows a video on the page either as an inline MediaControl player (Inside) or as a PopButton
 * that opens playback full screen (Pop), chosen by the ViewType dependency property. When loaded,
 * the type is derived from the control info. Each change of ViewType or IconType rebuilds the
 * content through SetViewMode or SetIconMode, which also write the choice back into the info's
 * layout and "tiny" style. The container takes part in a page-wide observer: starting playback
 * publishes a pause message, and Update pauses, stops or releases its own player for messages from
 * other sources. mMedia stays null until an Inside or Card view is built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ComponentInterface;
using ComponentBase;

namespace VideoControl
{
    /// <summary>
    /// VideoplayControlContainer.xaml 的交互逻辑
    /// </summary>
    public partial class MediaControlContainer : BaseControl
    {
        #region 公开属性
        //默认宽高
        const double INSIDEVIEW_INITWIDTH = 200;
        /// <summary>
        /// Default size given to an Inside view whose stored bound has zero width or height.
        /// </summary>
        const double INSIDEVIEW_INITHEIGHT = 150;

        /// <summary>
        /// 显示方式
        /// </summary>
        public ViewPlayType ViewType
        {
            get { return (ViewPlayType)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }

        /// <summary>
        /// 显示方式改变
        /// </summary>
        private static void ViewTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // WPF raises this only when the value actually changes, so SetViewMode runs once for
            // each switch between Pop and Inside.
            MediaControlContainer c = (MediaControlContainer)sender;
            ViewPlayType newValue = (ViewPlayType)e.NewValue;
            c.SetViewMode(newValue);
        }

        /// <summary>
        /// 显示方式
        /// </summary>
        private static DependencyProperty ViewTypeProperty =
            DependencyProperty.Register("ViewType", typeof(ViewPlayType), typeof(MediaControlContainer),
            new UIPropertyMetadata(ViewPlayType.Pop, new PropertyChangedCallback(ViewTypePropertyChanged)));

        //显示类型
        public ViewIconType IconType
        {
            // Mini or Normal icon for the pop button; each change is stored under the "tiny" style
            // and rebuilds the button unless the view is Inside.
            get { return (ViewIconType)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); }
        }

        //显示类型属性依赖
        private static DependencyProperty IconTypeProperty =
            DependencyProperty.Register("IconType", typeof(ViewIconType), typeof(MediaControlContainer),
            new UIPropertyMetadata(ViewIconType.Normal, new PropertyChangedCallback(IconTypePropertyChanged)));

        //显示类型改变
        private static void IconTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Like ViewType, this runs only on a real change, so assigning the current value does
            // not rewrite the style.
            MediaControlContainer c = (MediaControlContainer)sender;
            ViewIconType newValue = (ViewIconType)e.NewValue;
            c.SetIconMode(newValue);
        }
        #endregion


        #region 构造方法
        public MediaControlContainer(IControlCreator creator)
            : base(creator)
        {
            InItCtrl();
        }

        public MediaControlContainer(IControlCreator creator, IBookPageLoader loader)
            : base(creator, loader)
        {
            InItCtrl();
        }
        #endregion


        #region 继承方法
        /// <summary>
        /// 初始化
        /// </summary>
        private void InItCtrl()
        {
            // The maximise and minimise animation-end handlers both reset the player position. The
            // view type is derived again on every Loaded event, not only the first.
            mMaxEndEvent += new RoutedEventHandler(MaxBtn_AnimEnd);  //动画播放结束
            mMinEndEvent += new RoutedEventHandler(MinBtn_AnimEnd);  //动画播放结束
            Unloaded += new RoutedEventHandler(MediaControlContainer_Unloaded);
            Loaded += (s, e) => { InitViewType(); };
        }
        /// <summary>
        /// 初始化基础父类
        /// </summary>
        protected override void Init()
        {
            // After base initialisation, the name text is set only when TB_WidgetName exists, and
            // then the icon type is derived from the styles.
            base.Init();
            //初始化文本
            if (TB_WidgetName != null)
            {
                TB_WidgetName.Text = GetWidgetName(this.GetControlInfo(), this);
            }

            InitIconType();
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        void MediaControlContainer_Unloaded(object sender, RoutedEventArgs e)
        {
            // The player is released only when IsDelete is set; any other unload leaves mMedia as
            // it is.
            if (IsDelete && mMedia != null)
            {
                mMedia.Release();
            }
        }

        public override ViewPlayType GetViewType()
        {
            // Reports the content last built, which is not necessarily ViewType: CreatePopButton
            // always records Pop, and CreateBookView records Card or Inside.
            return mViewPlayType;
        }
        #endregion


        #region  创建控件
        /// <summary>
        /// 创建卡片方式显示(弹出方式)
        /// 缩略图 + 播放按钮
        /// </summary>
        public void CreateCardView(VideoControlInfo info)
        {
            // A Card view is a full book view with the Card play type: a thumbnail with a play
            // button.
            CreateBookView(ViewPlayType.Card, info);
        }

        /// <summary>
        /// 创建内嵌视图
        /// </summary>
        public void CreateInsideView(VideoControlInfo info)
        {
            // Raises the container one level above GlobalVariables.ControlIndex so the inline
            // player stacks over controls at that index; after building, maximising is turned off
            // regardless of the info.
            Panel.SetZIndex(this, GlobalVariables.ControlIndex + 1);
            CreateBookView(ViewPlayType.Inside, info);
            //禁用最大化
            mMedia.IsMax = false;
        }

        /// <summary>
        /// 创建视频播放控件
        /// </summary>
        private void CreateBookView(ViewPlayType viewType, VideoControlInfo info)
        {
            // Each call builds a new MediaControl and makes it the Content. The file and thumbnail
            // paths are resolved through the info, and the player starts maximised only for a
            // pop-up control when CanMaxView allows it.
            mViewPlayType = viewType;
            mMedia = new MediaControl();
            mMedia.PlayType = viewType; //播放类型(内嵌或卡片)
            //label text src
            mMedia.FileName = info.GetMediaPath(info.Source);
            mMedia.Thumb = info.GetMediaPath(info.Thumb);

            //可播放框
            if (info.IsPopControl && CanMaxView())
            {
                mMedia.IsMax = true;
            }

            mMedia.IsCanResponse = IsCanResponse;
            // Playing publishes a pause to the page through Media_Played. The player's maximise
            // request opens full screen through OnFullScreen, and its minimise request runs
            // Closing.
            mMedia.Media_Played = Media_Played;
            mMedia.AnimMax += OnFullScreen;
            mMedia.AnimMin += Closing;

            Content = mMedia;
        }

        /// <summary>
        /// 创建PopButton
        /// </summary>
        public void CreatePopButton(VideoControlInfo info, StyleCollection styles, ViewIconType iconType)
        {
            // Always records Pop, whichever view type called it.
            mViewPlayType = ViewPlayType.Pop;

            // The button replaces the current Content; an existing mMedia stays referenced and is
            // not released here.
            GroupUIInfo uiInfo = GetControlInfo();
            PopButton popButton = new PopButton(uiInfo, styles, iconType);
            popButton.Click += new RoutedEventHandler(MaxBtn_Click);
            Content = popButton;
        }
        #endregion


        #region 事件处理

        /// <summary>
        /// 播放时触发暂停命令
        /// </summary>
        private void Media_Played()
        {
            // Publishes a PauseMessge with this container as source and notifies every observer;
            // this container's own Update returns early because the source matches.
            ctrlCreator.GetPageGenerator().GetSubject().Message = new PauseMessge(this);
            ctrlCreator.GetPageGenerator().GetSubject().NotifyObserver();
        }

        /// <summary>
        /// 弹窗播放视频
        /// </summary>
        private void MaxBtn_Click(object sender, RoutedEventArgs e)
        {
            IBaseActionStyle style = null;
            // OnFullScreen opens the full-screen control and may fill in style. The button's
            // rectangle within the mask is always computed.
            var control = OnFullScreen(ref style);
            //如果是放大并且获取到父级对象
            var rect = PositionHelper.GetRectInMask(sender as FrameworkElement, ctrlCreator.GetControlInfo());
            // Only with the style "zoomin_anim", compared ignoring case, and a non-null control,
            // is that control given the rectangle and placed at it, so the zoom starts from the
            // button's position.
            if (style != null && style.Style.Equals("zoomin_anim", StringComparison.CurrentCultureIgnoreCase) && control != null)
            {
                control.SetParam(0, rect);
                //不是在遮罩层里的话需要设置位置属性
                PositionHelper.SetBound(control as FrameworkElement, rect, false);
            }
        }

        /// <summary>
        /// 最大化播放结束
        /// </summary>
        private void MaxBtn_AnimEnd(object sender, RoutedEventArgs e)
        {
            // Handles the event only when the sender is a MediaControlContainer, and resets that
            // sender's player rather than this one's.
            var temp = sender as MediaControlContainer;
            if (temp != null)
            {
                temp.mMedia.Reset(); //重设位置
            }
        }

        /// <summary>
        /// 最小化播放结束
        /// </summary>
        private void MinBtn_AnimEnd(object sender, RoutedEventArgs e)
        {
            var temp = sender as MediaControlContainer;
            if (temp != null)
            {
                // After the position reset, the background is cleared only for an Inside player
                // whose state is Stop; a Card player or one in any other state keeps it.
                temp.mMedia.Reset(); //重设位置
                //内嵌播放结束
                if (temp.mMedia.PlayType == ViewPlayType.Inside 
                    && temp.mMedia.State == Model.MediaPlayState.Stop)
                {
                    temp.mMedia.ClearBg(); //清空背景
                }
            }
        }
        #endregion


        #region override
        /// <summary>
        /// 视频控件更新
        /// </summary>
        public override void Update()
        {
            // Messages this container published itself, such as the pause sent when it starts
            // playing, are ignored.
            if (ctrlCreator.GetPageGenerator().GetSubject().Message.Source == this)
            {
                return;
            }
            // Both pause kinds pause the player; a page change or close stops it; Stop stops and
            // also releases it. In the Pop view mMedia is null, so every case does nothing.
            switch ((MsgType)ctrlCreator.GetPageGenerator().GetSubject().Message.GetMsgType())
            {
                case MsgType.PauseMediaCtrl: //暂停全部
                case MsgType.Pause: //暂停一个
                    //暂停播放
                    if (mMedia != null)
                    {
                        mMedia.Pause(null, null);
                    }
                    break;
                case MsgType.ChangePage: //停止全部
                case MsgType.CloseMediaCtrl: //停止某一个 
                    if (mMedia != null)
                    {
                        mMedia.mediaElement_Stoped(null, null);
                    }
                    break;
                case MsgType.Stop: //删除所有
                    if (mMedia != null)
                    {
                        mMedia.mediaElement_Stoped(null, null);
                        mMedia.Release();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        public override void Play()
        {
            if (mMedia != null)
            {
                // Does nothing in the Pop view, where no player has been built.
                mMedia.Play();
            }
        }

        #endregion



 
        #region 私有属性

        /// <summary>
        /// Set by CreateBookView and CreatePopButton, and returned by GetViewType.
        /// </summary>
        private ViewPlayType mViewPlayType = ViewPlayType.Pop;

        private bool isMax = false;

        private MediaControl mMedia;
        #endregion



        #region 切换将VideoControlInfo转换为CardViewControlInfo


        /// <summary>
        /// 初始化显示方式
        /// </summary>
        private void InitViewType()
        {
            // With missing info or layout the result is Pop. Because Pop is also the property
            // default, assigning it does not raise the change callback, so on load SetViewMode
            // runs only when Inside is chosen or the value differs from the current one.
            ViewPlayType type = ViewPlayType.Pop;
            VideoControlInfo uiInfo = GetControlInfo() as VideoControlInfo;
            if (uiInfo != null && uiInfo.Layout != null)
            {
                // Missing info or layout gives Pop. Otherwise pop-up controls get Pop
                // and the rest get Inside.
                type = uiInfo.IsPopControl ? ViewPlayType.Pop : ViewPlayType.Inside;
            }
            //初始化方式
            ViewType = type;
        }

        /// <summary>
        /// 设置显示方式(初始化/小窗/弹框)
        /// </summary>
        private void SetViewMode(ViewPlayType viewType)
        {
            // A missing Layout is created so the layout type and style can be written; GetInfo is
            // called before Bound is read.
            VideoControlInfo uiInfo = GetControlInfo() as VideoControlInfo;

            //如果摆放情况为空则新建
            if (uiInfo.Layout == null)
            {
                uiInfo.Layout = new LayoutInfo();
            }

            uiInfo.GetInfo();
            //判断是否为内嵌视图
            if (viewType == ViewPlayType.Inside)
            {
                //需要修改大小
                Rect bound = uiInfo.Bound;
                // Width and height are filled independently from the bound captured above: a bound
                // of 0 by 90 becomes 200 by 90, and 0 by 0 becomes 200 by 150.
                if (bound.Width == 0)
                {
                    uiInfo.Bound = new Rect(uiInfo.Bound.X, uiInfo.Bound.Y, INSIDEVIEW_INITWIDTH, uiInfo.Bound.Height);
                }
                if (bound.Height == 0)
                {
                    uiInfo.Bound = new Rect(uiInfo.Bound.X, uiInfo.Bound.Y, uiInfo.Bound.Width, INSIDEVIEW_INITHEIGHT);
                }

                // The container takes the stored size, switches the layout to absolute with the
                // "inside" style, and then builds the inline player.
                Width = uiInfo.Bound.Width;
                Height = uiInfo.Bound.Height;


                uiInfo.Layout.Type = LayoutType.Absolute;  //更改摆放方式为绝对定位
                uiInfo.Layout.ResetStyle("inside");
                CreatorType = ViewCreatorType.Normal;
                CreateInsideView(uiInfo); //创建内嵌视图
            }
            else
            {
                // Pop clears the explicit size to NaN so the container sizes to its button,
                // switches to grid layout with the "pop" style, and rebuilds the button with the
                // current IconType.
                Width = Double.NaN;
                Height = Double.NaN;

                uiInfo.Layout.Type = LayoutType.Grid;  //更改摆放方式为表格统一
                uiInfo.Layout.ResetStyle("pop");
                CreatorType = ViewCreatorType.Pop;
                CreatePopButton(uiInfo, uiInfo.StylesCollection, IconType);
            }
        }

        protected override void ChangePlayType_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Each toggle changes the value, so the change callback always runs and rebuilds the
            // content through SetViewMode.
            if (ViewType == ViewPlayType.Pop)
            {
                ViewType = ViewPlayType.Inside;
            }
            else
            {
                ViewType = ViewPlayType.Pop;
            }
        }


        /// <summary>
        /// 初始化显示类型(大小图标模式)
        /// </summary>
        private void InitIconType()
        {
            // Missing info leaves Normal. Since Normal is the default, assigning it raises no
            // callback and writes no "tiny" style.
            ViewIconType type = ViewIconType.Normal;
            VideoControlInfo uiInfo = GetControlInfo() as VideoControlInfo;
            if (uiInfo != null)
            {
                // Only an exact "true" under "tiny" gives Mini. A missing key or any other
                // value gives Normal.
                type = uiInfo.StylesCollection.ContainsKey("tiny") ? uiInfo.StylesCollection["tiny"] == "true" ? ViewIconType.Mini : ViewIconType.Normal : ViewIconType.Normal;
            }
            //初始化方式
            IconType = type;
        }

        /// <summary>
        /// 设置显示类型(大小图标模式)
        /// </summary>
        private void SetIconMode(ViewIconType iconType)
        {
            VideoControlInfo uiInfo = GetControlInfo() as VideoControlInfo;
            // Both branches overwrite or add the "tiny" key, writing "true" for Mini and "false"
            // otherwise, which InitIconType reads back the same way.
            if (iconType == ViewIconType.Mini)
            {
                if (uiInfo.StylesCollection.ContainsKey("tiny"))
                {
                    uiInfo.StylesCollection["tiny"] = "true";
                }
                else
                {
                    uiInfo.StylesCollection.Add("tiny", "true");
                }
            }
            else
            {
                if (uiInfo.StylesCollection.ContainsKey("tiny"))
                {
                    uiInfo.StylesCollection["tiny"] = "false";
                }
                else
                {
                    uiInfo.StylesCollection.Add("tiny", "false");
                }
            }

            // The new IconType value is already in effect inside the change callback, so the
            // rebuilt button uses it; an Inside view keeps its player and only the style changes.
            if (ViewType != ViewPlayType.Inside)
            {
                CreatePopButton(uiInfo, uiInfo.StylesCollection, IconType);
            }
        }

        protected override void ChangeIconType_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Each toggle changes the value, so SetIconMode runs every time.
            if (IconType == ViewIconType.Normal)
            {
                IconType = ViewIconType.Mini;
            }
            else
            {
                IconType = ViewIconType.Normal;
            }
        }

        #endregion


        #region 预览时的效果
        protected override void Preview_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // The container comes from the command parameter, not this, while the owner window is
            // found from this control's ancestor named EBookWin.
            MediaControlContainer parent = e.Parameter as MediaControlContainer;
            VideoControlInfo uiInfo = parent.GetControlInfo() as VideoControlInfo;

            // Each Video entry opens its own modal WindowVideo with the resolved source;
            // ShowDialog blocks, so several videos play one after another as each window is
            // closed.
            foreach (BasicUIInfo info in uiInfo.ControlInfos)
            {
                //当前类型
                BasicUIType controlType = info.GetUIType();
                if (controlType == BasicUIType.Video)
                {
                    VideoInfo temp = (VideoInfo)info;
                    string source = uiInfo.GetMediaPath(temp.Source);

                    WindowVideo wv = new WindowVideo();
                    wv.FileSource = source;
                    wv.Owner = BaseControl.GetParentObject<Window>(this, "EBookWin");
                    wv.Play();
                    wv.ShowDialog();
                }
            }
        }
        #endregion
    }
}
