/*
 * Shows a background image in the template's backCanvas that fades out when clicked.
 * CreateInsideView resolves the image, gives zero-sized bounds a 200 by 200 default and sizes the
 * control; the ViewType change callback runs it. The isShow style mirrors IsShowInPlayMode: Init
 * reads it, every change of the property writes it back, and the fade-out ends by setting it to
 * false. Both dependency properties run their callbacks only when the value actually changes.
 */
using ComponentBase;
using ComponentInterface;
using Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace VideoControl
{
    public class FadeCurtainControlContainer : BaseControl
    {
        /// <summary>
        /// Fallback size, in device-independent units, used when the stored bounds have zero width
        /// or height.
        /// </summary>
        private const double INSIDEVIEW_INITWIDTH = 200;
        private const double INSIDEVIEW_INITHEIGHT = 200;

        static FadeCurtainControlContainer()
        {
            // Makes WPF look up this control's template from a style keyed to its own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FadeCurtainControlContainer), new FrameworkPropertyMetadata(typeof(FadeCurtainControlContainer)));
        }
        /// <summary>
        /// 存放背景的Canvas
        /// </summary>
        public string CanvasBackGround { get; set; }
      
        public FadeCurtainControlContainer(IControlCreator creator)
            : base(creator)
        {
        }
        public FadeCurtainControlContainer(IControlCreator creator, IBookPageLoader loader)
            : base(creator,loader)
        {
        }
        #region property
        /// <summary>
        /// SelectionService instance
        /// </summary>
        public SelectionService Selection
        {
            get { return SelectionService.Instance; }
        }
        #endregion property
        
        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Init()
        {
            base.Init();
            if (TB_WidgetName != null)
            {
                TB_WidgetName.Text = GetWidgetName(GetControlInfo(), this);
            }
            // Setting ViewType to Inside raises no callback while it already holds its default
            // Inside, so this call alone does not run CreateInsideView.
            InitViewType();
            // Only a stored "true" keeps the default true without a callback; any other value sets
            // false, which writes "false" back.
            InitIsShowInPlayMode();
            // The template must contain a Canvas named backCanvas, because the cast result is used
            // directly to hook MouseUp.
            Canvas CanvasBack = (Canvas)Template.FindName("backCanvas", this);
            CanvasBack.MouseUp += canvas_MouseUp;
            Panel.SetZIndex(this, Panel.GetZIndex(this) + 2);//设置ZIndex为3（在串联控件2之上）
 
        }

        /// <summary>
        /// 编辑模式内部视图
        /// </summary>
        public void CreateInsideView(FadeCurtainControlInfo info, StyleCollection styles)
        {
            //Create Background
            string filepath = System.IO.Path.Combine(DirectoryStructure.InstallPath, "images", info.Source);
            // The image is looked up under the install path's images folder; a missing file falls
            // back to a relative default image path.
            if (System.IO.File.Exists(filepath))
            {
                CanvasBackGround = filepath;
            }
            else
            {
                CanvasBackGround = "../images/01.png";
            }
            Rect rect = info.Bound;
            // rect keeps the original bounds, while each rebuild reads the updated info.Bound. For
            // example, (10, 20, 0, 0) becomes (10, 20, 200, 0) and then (10, 20, 200, 200).
            if (rect.Width == 0)
            {
                info.Bound = new Rect(info.Bound.X, info.Bound.Y, INSIDEVIEW_INITWIDTH, info.Bound.Height);
            }
            if (rect.Height == 0)
            {
                info.Bound = new Rect(info.Bound.X, info.Bound.Y, info.Bound.Width, INSIDEVIEW_INITHEIGHT);
            }
            
            Width = info.Bound.Width;
            Height = info.Bound.Height;
            // The layout is forced to absolute with the inside style each time the view is built.
            info.Layout.Type = LayoutType.Absolute;
            info.Layout.ResetStyle("inside");
            this.CreatorType = ViewCreatorType.Normal;
        }
        /// <summary>
        /// mouseup event for canvas
        /// </summary>
        private void canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            AnimateFadeOut((Canvas)sender);
        }
        /// <summary>
        /// 淡出动画
        /// </summary>
        /// <param name="canvas"></param>
        private void AnimateFadeOut(Canvas canvas)
        {
            DoubleAnimation opacityAnimation = new DoubleAnimation(1, 0.001, new Duration(new TimeSpan(0, 0, 0, 0, 400)));
            // On completion a zero-length 1-to-1 animation replaces the fade, restoring full
            // opacity. IsShowInPlayMode then turns false, which writes isShow "false" into the
            // styles.
            opacityAnimation.Completed += (o, ex) =>
            {
                DoubleAnimation opacityAnimation2 = new DoubleAnimation(1, 1, new Duration(new TimeSpan(0, 0, 0, 0, 0)));
                // Border.OpacityProperty is the UIElement opacity property, so it applies to the
                // Canvas.
                canvas.BeginAnimation(Border.OpacityProperty, opacityAnimation2);
                IsShowInPlayMode = false;
            };
            canvas.BeginAnimation(Border.OpacityProperty, opacityAnimation);

        }
      
        #region Change ViewType
        private void InitViewType()
        {
            ViewType = ViewPlayType.Inside;
        }
        public ViewPlayType ViewType
        {
            get { return (ViewPlayType)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }
        private static DependencyProperty ViewTypeProperty = DependencyProperty.Register("ViewType", typeof(ViewPlayType), typeof(FadeCurtainControlContainer), new UIPropertyMetadata(ViewPlayType.Inside, new PropertyChangedCallback(ViewTypePropertyChanged)));
        private static void ViewTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var fadeCurtainContainer = (FadeCurtainControlContainer)sender;
            ViewPlayType viewType = (ViewPlayType)e.NewValue;
            fadeCurtainContainer.SetViewMode(viewType);
        }
        private void SetViewMode(ViewPlayType viewType)
        {
            FadeCurtainControlInfo info = GetControlInfo() as FadeCurtainControlInfo;
            // Every ViewType change rebuilds the inside view, whatever the new value.
            CreateInsideView(info, info.StylesCollection);
        }
        //菜单切换
        protected override void ChangePlayType_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Reassigning the current value raises no change callback, so this rebuilds the view
            // only when ViewType held another value.
            ViewType = ViewPlayType.Inside;//切换为行内
        }
        #endregion

        #region IsShowInPlayMode
        /// <summary>
        /// 初始化控件的IsShowInPlayMode
        /// </summary>
        private void InitIsShowInPlayMode()
        {
            // Only the exact string "true" turns the property on; any other stored value turns it
            // off.
            FadeCurtainControlInfo FadeCurtainControlInfo = GetControlInfo() as FadeCurtainControlInfo;
            //独立成页模式
            IsShowInPlayMode = FadeCurtainControlInfo.StylesCollection["isShow"] == "true" ? true : false;
        }
        public bool IsShowInPlayMode
        {
            get { return (bool)GetValue(IsShowInPlayModeProperty); }
            set { SetValue(IsShowInPlayModeProperty, value); }
        }
        /// <summary>
        /// Defaults to true, so only a change to false, or back to true, runs SetIsShowInPlayMode.
        /// </summary>
        private static DependencyProperty IsShowInPlayModeProperty = DependencyProperty.Register("IsShowInPlayMode", typeof(bool), typeof(FadeCurtainControlContainer), new UIPropertyMetadata(true, new PropertyChangedCallback(IsShowInPlayModePropertyChanged)));
        private static void IsShowInPlayModePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var FadeCurtainContainer = (FadeCurtainControlContainer)sender;
            bool isShowInPlayMode = (bool)e.NewValue;
            FadeCurtainContainer.SetIsShowInPlayMode(isShowInPlayMode);
        }
        private void SetIsShowInPlayMode(bool isShowInPlayMode)
        {
            FadeCurtainControlInfo info = GetControlInfo() as FadeCurtainControlInfo;
            info.GetInfo();
            // The new value is stored as the isShow style, with the key added when missing, so
            // InitIsShowInPlayMode reads it back on the next Init.
            if (isShowInPlayMode)
            {
                if (info.StylesCollection.ContainsKey("isShow"))
                {
                    info.StylesCollection["isShow"] = "true";
                }
                else
                {
                    info.StylesCollection.Add("isShow", "true");
                }
            }
            else
            {
                if (info.StylesCollection.ContainsKey("isShow"))
                {
                    info.StylesCollection["isShow"] = "false";
                }
                else
                {
                    info.StylesCollection.Add("isShow", "false");
                }
            }
        }
        //菜单切换
        protected override void ChangeIsShowInPlayMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Each menu command flips the value, and the change callback stores it in the styles.
            if (IsShowInPlayMode)
            {
                IsShowInPlayMode = false;//独立成页
            }
            else
            {
                IsShowInPlayMode = true;
            }
        }
        #endregion
    }
}
