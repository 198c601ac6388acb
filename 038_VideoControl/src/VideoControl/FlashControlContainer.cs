/*
 * Hosts a Flash media item on a book page, shown either as a pop-up button or as an inline player,
 * and switches between the two through the ViewType dependency property. Init takes the starting
 * ViewType from the control info's IsPopControl flag and the IconType from its "tiny" style entry.
 * Each property's change callback rebuilds Content: SetViewMode builds either a PopButton or,
 * through CreatBookView, a FlashControl. Playback is coordinated through the page generator's
 * subject: Flash_Played broadcasts a pause message, and Update removes the embedded Flash player
 * when another source pauses media, changes page or resizes the page. Preview opens the resolved
 * file in a modal WindowFlash.
 */
using System;
using System.Linq;
using Model;
using ComponentInterface;
using ComponentBase;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Input;

namespace VideoControl
{
    public class FlashControlContainer : BaseControl
    {
        /// <summary>
        /// 内部显示形式的初始化大小
        /// </summary>
        private const double INSIDEVIEW_INITWIDTH = 200d;
        /// <summary>
        /// Height counterpart of the width above; SetViewMode replaces only a zero dimension, so a
        /// stored 300x0 bound becomes 300x150.
        /// </summary>
        private const double INSIDEVIEW_INITHEIGHT = 150d;

        #region 属性依赖
        /// <summary>
        /// Change callbacks run only when the effective value changes, so assigning the current
        /// value (Pop by default) does not rebuild the content.
        /// </summary>
        static DependencyProperty ViewTypeProperty = DependencyProperty.Register("ViewType", typeof(ViewPlayType), typeof(FlashControlContainer), new UIPropertyMetadata(ViewPlayType.Pop, new PropertyChangedCallback(ViewTypePropertyChanged)));
        static DependencyProperty IconTypeProperty = DependencyProperty.Register("IconType", typeof(ViewIconType), typeof(FlashControlContainer), new UIPropertyMetadata(ViewIconType.Normal, new PropertyChangedCallback(IconTypePropertyChanged)));
        #endregion


        #region 成员
        /// <summary>
        /// Records which kind of content was last built; CreatBookView and CreatePopButton set it,
        /// and GetViewType returns it.
        /// </summary>
        private ViewPlayType mViewPlayType;


        /// <summary>
        /// Stays null until an inside view is built, which is why Update and Play check it;
        /// building a pop button does not clear it.
        /// </summary>
        private FlashControl flash = null;
        #endregion
        #region 构造函数
        public FlashControlContainer(IControlCreator creator) : base(creator)
        {
        }
        public FlashControlContainer(IControlCreator creator, IBookPageLoader loader)
            : base(creator, loader)
        {
        }
        #endregion
        #region 重写函数
        protected override void Init()
        {
            // The view type is set before the icon type because SetIconMode rebuilds the pop
            // button only when ViewType is already Pop.
            base.Init();
            if (TB_WidgetName != null)
            {
                this.TB_WidgetName.Text = GetWidgetName(GetControlInfo(), this as BaseControl);
            }
            InitViewType();
            InitIconType();
        }              
        #endregion
        public override ViewPlayType GetViewType()
        {
            return mViewPlayType;
        }
        public void CreateCardView(FlashControlInfo info)
        {
            CreatBookView(ViewPlayType.Card, info);
        }
        /// <summary>
        /// 创建内部显示形式
        /// </summary>
        /// <param name="info"></param>
        public void CreateInsideView(FlashControlInfo info)
        {
            this.CreatBookView(ViewPlayType.Inside, info);
            // Must follow CreatBookView, which may have set IsMax to true from CanMaxView.
            this.flash.IsMax = false;///打开gallery的时候就隐藏最大化按钮
        }
        /// <summary>
        /// 统一创建控件的接口
        /// </summary>
        private void CreatBookView(ViewPlayType viewType,FlashControlInfo info)
        {
            this.mViewPlayType = viewType;
            flash = new FlashControl(info.Source);
            // The Id decides the file path: "VirLabResource" ids combine Source with the first
            // child info and leave FileName unset when there are none, "Matts" ids use only the
            // first child, and any other id maps Source through GetMediaPath.
            if (info.Id.Contains("VirLabResource"))
            {
                if (info.ControlInfos.Count != 0)
                {
                    flash.FileName = info.GetVirLabResource(info.Source, info.ControlInfos[0].ToString());
                }
            }
            else if (info.Id.Contains("Matts"))
            {
                flash.FileName = info.GetMattsResource(info.ControlInfos[0].ToString());
            }
            else
            {
                flash.FileName = info.GetMediaPath(info.Source);
            }
            flash.Thumb = info.GetMediaPath(info.Thumb);
            //增加最大化按钮关联事件
            if (this.CanMaxView())
            {
                flash.IsMax = true;
            }
            // Each call builds a new FlashControl, so these handlers attach only to the new
            // instance: maximise goes to OnFullScreen, minimise to Closing, and playback start to
            // Flash_Played.
            flash.AnimMax += new FullScreen(this.OnFullScreen);
            flash.AnimMin += new System.Action(Closing);
            flash.Flash_Played = new System.Action(Flash_Played);
            // Passed as a delegate, so the player asks the container each time instead of
            // receiving a fixed value.
            flash.IsCanResponse = new Func<bool>(IsCanResponse);
            // Replacing Content discards the previous button or player.
            this.Content = flash;
        }

        #region anim button
        /// <summary>
        /// 按钮方式
        /// </summary>
        public void CreatePopButton(FlashControlInfo info, StyleCollection styles, ViewIconType iconType)
        {
            this.mViewPlayType = ViewPlayType.Pop;
            GroupUIInfo ctrlInfo = GetControlInfo();
            PopButton btn = new PopButton(ctrlInfo, styles, iconType);
            // A click opens the full-screen response control instead of an inline player.
            btn.Click += new RoutedEventHandler(MaxBtn_Click);
            this.Content = btn;
        }

        private void MaxBtn_Click(object sender, RoutedEventArgs e)
        {
            //响应最大化！
            IBaseActionStyle pActionStyle = null;
            // pActionStyle starts null and is read afterwards, so only a style supplied through
            // the ref argument enables the zoom step below.
            IBaseControl pRspCtrl = this.OnFullScreen(ref pActionStyle);
            // The button's rectangle in mask coordinates becomes the starting bound for the zoom.
            Rect rcPos = PositionHelper.GetRectInMask(sender as FrameworkElement, this.ctrlCreator.GetControlInfo());
            // Only the "zoomin_anim" style, compared case-insensitively, moves the response
            // control onto the button's rectangle; any other style leaves its position alone.
            if (pActionStyle != null && pActionStyle.Style.Equals("zoomin_anim",StringComparison.CurrentCultureIgnoreCase) && pRspCtrl != null)
            {
                pRspCtrl.SetParam(0, rcPos);
                PositionHelper.SetBound(pRspCtrl as FrameworkElement, rcPos, false);//强制设置位置
            }
        }

        #endregion

        private void Flash_Played()
        {
            // The message names this container as its source, so observers pause their media while
            // this container's own Update ignores it.
            ctrlCreator.GetPageGenerator().GetSubject().Message = new PauseMessge(this);
            ctrlCreator.GetPageGenerator().GetSubject().NotifyObserver();
        }

        public override void Update()
        {
            // Without this check, the pause this container broadcasts on play would tear down its
            // own player.
            if (ctrlCreator.GetPageGenerator().GetSubject().Message.Source == this)
            {
                return;
            }
            // Pause, media-control pause, page change and page-size change all remove the embedded
            // Flash player; any other message type is ignored.
            switch ((MsgType)ctrlCreator.GetPageGenerator().GetSubject().Message.GetMsgType())
            {
                case MsgType.Pause:
                case MsgType.PauseMediaCtrl:
                    if (flash != null)
                    {
                        flash.RemoveAxShockwaveFlash();
                    }
                    break;
                case MsgType.ChangePage:
                    if (flash != null)
                    {
                        flash.RemoveAxShockwaveFlash();
                    }
                    break;
                case MsgType.ChangedPageSize:
                    if (flash != null)
                    {
                        flash.RemoveAxShockwaveFlash();
                    }
                    break;
                default:
                    break;
            }
        }

        public override void Play()
        {
            if (flash != null)
            {
                flash.FlashControl_Play();
            }
        }

        #region ViewType
        /// <summary>
        /// 全局flash默认形式
        /// </summary>
        private void InitViewType()
        {
            // Pop unless a Layout exists; in that case IsPopControl chooses, so info with a Layout
            // and IsPopControl false starts inline.
            ViewPlayType viewType = ViewPlayType.Pop;
            FlashControlInfo info = GetControlInfo() as FlashControlInfo;
            if (info != null && info.Layout != null)
            {
                viewType = (info.IsPopControl ? ViewPlayType.Pop : ViewPlayType.Inside);
            }
            this.ViewType = viewType;
        }
        /// <summary>
        /// 当前显示形式
        /// </summary>
        public ViewPlayType ViewType
        {
            get { return (ViewPlayType)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }
        private static void ViewTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FlashControlContainer fcc = (FlashControlContainer)sender;
            ViewPlayType action = (ViewPlayType)e.NewValue;
            fcc.SetViewMode(action);
        }
        private void SetViewMode(ViewPlayType viewType)
        {
            FlashControlInfo ctrlInfo = GetControlInfo() as FlashControlInfo;
            // A missing Layout is created here because both branches below write its Type and
            // style.
            if (ctrlInfo.Layout == null)
            {
                ctrlInfo.Layout = new LayoutInfo();
            }
            ctrlInfo.GetInfo();
            if (viewType == ViewPlayType.Inside)
            {
                // Width and height fall back independently; a 0x0 bound becomes 200x150.
                if (ctrlInfo.Bound.Width == 0)
                {
                    ctrlInfo.Bound = new Rect(ctrlInfo.Bound.X, ctrlInfo.Bound.Y, INSIDEVIEW_INITWIDTH, ctrlInfo.Bound.Height);
                }
                if (ctrlInfo.Bound.Height == 0)
                {
                    ctrlInfo.Bound = new Rect(ctrlInfo.Bound.X, ctrlInfo.Bound.Y, ctrlInfo.Bound.Width, INSIDEVIEW_INITHEIGHT);
                }

                // The container takes the bound's size, and the layout switches to absolute with
                // the "inside" style, before the player is built.
                this.Width = ctrlInfo.Bound.Width;
                this.Height = ctrlInfo.Bound.Height;
                ctrlInfo.Layout.Type = LayoutType.Absolute;
                ctrlInfo.Layout.ResetStyle("inside");

                this.CreatorType = ViewCreatorType.Normal;
                this.CreateInsideView(ctrlInfo);
            }
            else
            {
                ///如果+ 0会变成0.0000035这个有细微差别的东西，这样后面会判断错误
                this.Width = double.NaN;
                this.Height = double.NaN;
                // Pop mode uses grid layout and the "pop" style, with NaN width and height so the
                // container sizes to the button.
                ctrlInfo.Layout.Type = LayoutType.Grid;
                ctrlInfo.Layout.ResetStyle("pop");

                CreatorType = ViewCreatorType.Pop;
                // The current IconType is passed so the rebuilt button keeps the chosen icon form.
                this.CreatePopButton(ctrlInfo, ctrlInfo.StylesCollection, this.IconType);
            }
        }
        protected override void ChangePlayType_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // The command toggles between the two modes; each assignment changes the value, so
            // SetViewMode always runs.
            if (this.ViewType == ViewPlayType.Pop)
            {
                this.ViewType = ViewPlayType.Inside;

            }
            else
            {
                this.ViewType = ViewPlayType.Pop;
            }
        }
        #endregion

        #region IconType
        /// <summary>
        /// 图标形式
        /// </summary>
        private void InitIconType()
        {
            ViewIconType iconType = ViewIconType.Normal;
            FlashControlInfo ctrlInfo = GetControlInfo() as FlashControlInfo;
            // Mini only when the "tiny" value is exactly "true", compared case-sensitively; a
            // missing key or any other value gives Normal.
            if (ctrlInfo != null && ctrlInfo.StylesCollection.ContainsKey("tiny"))
            {
                iconType = (ctrlInfo.StylesCollection["tiny"] == "true" ? ViewIconType.Mini : ViewIconType.Normal);
            }
            this.IconType = iconType;
        }
        /// <summary>
        /// 当前图标形式
        /// </summary>
        public ViewIconType IconType
        {
            get { return (ViewIconType)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); }
        }
        private static void IconTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FlashControlContainer fcc = (FlashControlContainer)sender;
            ViewIconType action = (ViewIconType)e.NewValue;
            fcc.SetIconMode(action);
        }
        private void SetIconMode(ViewIconType iconType)
        {
            FlashControlInfo ctrlInfo = GetControlInfo() as FlashControlInfo;
            // The choice is written back under "tiny" as "true" or "false", adding the key if
            // absent, so InitIconType reads the same form next time.
            if (iconType == ViewIconType.Mini)
            {
                if (ctrlInfo.StylesCollection.ContainsKey("tiny"))
                {
                    ctrlInfo.StylesCollection["tiny"] = "true";
                }
                else
                {
                    ctrlInfo.StylesCollection.Add("tiny", "true");
                }
            }
            else
            {
                if (ctrlInfo.StylesCollection.ContainsKey("tiny"))
                {
                    ctrlInfo.StylesCollection["tiny"] = "false";
                }
                else
                {
                    ctrlInfo.StylesCollection.Add("tiny", "false");
                }
            }
            // Only pop mode shows an icon, so an inline player is kept as it is.
            if (this.ViewType == ViewPlayType.Pop)
            {
                this.CreatePopButton(ctrlInfo, ctrlInfo.StylesCollection, this.IconType);
            }
        }
        protected override void ChangeIconType_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.IconType == ViewIconType.Normal)
            {
                this.IconType = ViewIconType.Mini;
            }
            else
            {
                this.IconType = ViewIconType.Normal;
            }
        }
        #endregion

        protected override void Preview_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Control info comes from the command parameter; unlike CreatBookView, a
            // "VirLabResource" id with no child infos falls through to the later branches.
            var wh = e.Parameter as FlashControlContainer;
            FlashControlInfo info = wh.GetControlInfo() as FlashControlInfo;
            string source = string.Empty;
            if (info.Id.Contains("VirLabResource") && info.ControlInfos.Count != 0)
            {
                source = info.GetVirLabResource(info.Source, info.ControlInfos[0].ToString());
            }
            else if (info.Id.Contains("Matts"))
            {
                source = info.GetMattsResource(info.ControlInfos[0].ToString());
            }
            else
            {
                source = info.GetMediaPath(info.Source);
            }

            Window win = new WindowFlash();
            ((WindowFlash)win).SP1.Visibility = Visibility.Collapsed;
            ((WindowFlash)win).SP2.Visibility = Visibility.Visible;
            ((WindowFlash)win).FileSource = source;

            // The preview window is modal and owned by the ancestor window found under the name
            // "EBookWin".
            win.Owner = GetParentObject<Window>(this, "EBookWin");
            win.ShowDialog();
        }
    }
}
