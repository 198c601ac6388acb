/*
 * Hosts an image component on a book page as a card or in-page view that embeds an ImageControl,
 * or as a pop button that opens a full-screen view. The embedded control gets its gate, maximize
 * and minimize callbacks from this container's IsCanResponse, OnFullScreen and Closing. The pop
 * button's size follows the IconType dependency property, which is read from and written back to
 * the "tiny" entry of the style collection. Each change of IconType rebuilds the button. A preview
 * command opens the images in modal windows.
 */
using System;
using System.Windows;
using ComponentBase;
using ComponentInterface;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using VideoControl;

namespace VideoControl
{
    public class ImageControlContainer : BaseControl
    {

        #region Member
        // 控件显示类型
        private ViewPlayType mViewPlayType;
        private ImageControl mImageCtrl;

        #endregion
        #region Construct function

        public ImageControlContainer(IControlCreator creator)
            : base(creator)
        {
        }

        public ImageControlContainer(IControlCreator creator, IBookPageLoader loader)
            : base(creator, loader)
        {
        }

        #endregion

        #region Init
        // 初始化
        protected override void Init()
        {
            base.Init();
            if (null != TB_WidgetName)
            {
                TB_WidgetName.Text = GetWidgetName(this.GetControlInfo(), this);
            }
            InitIconType();
        }

        #endregion

        public override ViewPlayType GetViewType()
        {
            return mViewPlayType;
        }

        /// <summary>
        /// 书架显示
        /// </summary>
        /// <param name="info"></param>
        public void CreateCardView(ImageControlInfo info)
        {
            CreateBookView(ViewPlayType.Card, info);
        }
        /// <summary>
        /// 页内显示
        /// </summary>
        /// <param name="info"></param>
        public void CreateInsideView(ImageControlInfo info)
        {
            CreateBookView(ViewPlayType.Inside, info);
            // Runs after CreateBookView so an in-page view starts unmaximized even when that
            // method set IsMax for a pop control.
            mImageCtrl.IsMax = false;
        }

        //创建Image
        private void CreateBookView(ViewPlayType viewType, ImageControlInfo info)
        {
            mViewPlayType = viewType;
            mImageCtrl = new ImageControl();
            // A pop control that may be maximized starts maximized, so its first double-click or
            // close calls AnimMin.
            if (info.IsPopControl && this.CanMaxView())
            {
                mImageCtrl.IsMax = true;
            }
            mImageCtrl.IsCanResponse = new Func<bool>(IsCanResponse);
            mImageCtrl.AnimMax = new FullScreen(OnFullScreen);
            mImageCtrl.AnimMin = new Action(Closing);
            mImageCtrl.Load(info);
            // The wrapper's close is forwarded to the image control's handler, which toggles like
            // a double-click.
            ComponentWrapper commWrapper = new ComponentWrapper(mImageCtrl);
            commWrapper.CloseEventHandler += mImageCtrl.CloseEventHandler;
            Content = commWrapper;
        }


        #region 图片控件的创建

        //图片控件弹层创建
        public void CreatePopButton(ImageControlInfo info, StyleCollection styles, ViewIconType iconType)
        {
            this.mViewPlayType = ViewPlayType.Pop;
            GroupUIInfo groupInfo = this.GetControlInfo();
            PopButton popCtrl = new PopButton(groupInfo, styles, iconType);
            popCtrl.Click += this.MaxBtn_Click;
            Content = popCtrl;
        }

        //图片弹层按钮的显示
        private void MaxBtn_Click(object sender, RoutedEventArgs e)
        {
            IBaseActionStyle action = null;
            // OnFullScreen returns the new control and may set action through the ref parameter.
            IBaseControl newIBaseControl = OnFullScreen(ref action);
            Rect MaskArea = PositionHelper.GetRectInMask(sender as FrameworkElement, this.ctrlCreator.GetControlInfo());

            // Only for the zoom-in style, compared case-insensitively, is the new control given
            // the clicked button's mask rectangle as parameter 0 and placed on it; other styles
            // leave its position alone.
            if (action != null && action.Style.Equals("zoomin_anim", StringComparison.CurrentCultureIgnoreCase)
                    && newIBaseControl != null)
            {
                newIBaseControl.SetParam(0, MaskArea);
                PositionHelper.SetBound(newIBaseControl as FrameworkElement, MaskArea, false);
            }
        }
        #endregion

        #region PopType

        //图片弹层类型
        private void InitIconType()
        {
            ViewIconType type = ViewIconType.Normal;
            ImageControlInfo info = this.GetControlInfo() as ImageControlInfo;
            if (info != null && info.StylesCollection.ContainsKey("tiny"))
            {
                // Only the exact text "true" gives Mini; any other value or a missing key gives
                // Normal.
                type = info.StylesCollection["tiny"] == "true" ? ViewIconType.Mini : ViewIconType.Normal;

            }
            // The change callback runs only when the value differs from the current one. Because
            // the default is Normal, a big icon rebuilds nothing here.
            IconType = type;
        }


        public ViewIconType IconType
        {
            get { return (ViewIconType)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); }
        }

        /// <summary>
        /// Default Normal; each change of value runs IconTypePropertyChanged, which calls
        /// SetIconMode on the instance.
        /// </summary>
        private static DependencyProperty IconTypeProperty = DependencyProperty.Register("IconType", typeof(ViewIconType),
                 typeof(ImageControlContainer), new UIPropertyMetadata(ViewIconType.Normal, IconTypePropertyChanged));

        private static void IconTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ImageControlContainer obj = (ImageControlContainer)sender;
            ViewIconType type = (ViewIconType)e.NewValue;
            obj.SetIconMode(type);
        }

        /// <summary>
        /// Records the new mode as "true" or "false" under "tiny", adding the key when absent, so a
        /// later InitIconType reads it back. It then replaces Content with a new pop button of that
        /// size.
        /// </summary>
        private void SetIconMode(ViewIconType iconType)
        {
            ImageControlInfo info = this.GetControlInfo() as ImageControlInfo;
            if (iconType == ViewIconType.Mini)
            {
                if (info.StylesCollection.ContainsKey("tiny"))
                    info.StylesCollection["tiny"] = "true";
                else
                    info.StylesCollection.Add("tiny", "true");
            }
            else
                if (info.StylesCollection.ContainsKey("tiny"))
                    info.StylesCollection["tiny"] = "false";
                else
                    info.StylesCollection.Add("tiny", "false");

            CreatePopButton(info, info.StylesCollection, IconType);
        }

        // 大小图标的转换命令
        protected override void ChangeIconType_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggling goes through the setter, so the property callback updates the style entry
            // and rebuilds the button.
            if (IconType == ViewIconType.Normal)
            {
                IconType = ViewIconType.Mini;
            }
            else
                IconType = ViewIconType.Normal;
        }
        #endregion
        //图片编辑状态下双击显示
        protected override void Preview_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // The container comes from the command parameter, not this instance, while the owner
            // window is looked up from this instance under the name EBookWin.
            ImageControlContainer ctrl = e.Parameter as ImageControlContainer;
            ImageControlInfo info = ctrl.GetControlInfo() as ImageControlInfo;
            foreach (BasicUIInfo item in info.ControlInfos)
            {
                BasicUIType uiType = item.GetUIType();
                switch (uiType)
                {
                    case BasicUIType.Img:
                        ImageInfo iminfo = item as ImageInfo;
                        string imagePath = info.GetMediaPath(iminfo.Source);
                        WindowImage win = new WindowImage() { FileSource = imagePath, Owner = BaseControl.GetParentObject<Window>(this, "EBookWin") };
                        // ShowDialog blocks, so with several image entries the windows open one
                        // after another.
                        win.ShowDialog();
                        break;
                    default:
                        break;
                }
            }
        }

    }
}
