/*
 * Shows a gallery either as a card, whose content is loaded from a media file, or as a pop button
 * that opens a full-screen view when clicked. The IconType dependency property mirrors the "tiny"
 * entry of the control's style collection: Init reads it, the change-icon command toggles it, and
 * each change writes it back and rebuilds the pop button. GetViewType reports whether Card, Inside
 * or Pop was built last.
 */
namespace ComponentFactory
{
    using ComponentBase;
    using ComponentInterface;
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class GalleryControlContainer : BaseControl
    {
        /// <summary>
        /// Set by whichever Create method ran last; until one has run it holds the enum's default
        /// value.
        /// </summary>
        private ViewPlayType mViewPlayType;
        /// <summary>
        /// The default is Normal. WPF calls IconTypePropertyChanged only when the value actually
        /// changes, so setting Normal on a fresh instance does not rebuild the button.
        /// </summary>
        private static DependencyProperty IconTypeProperty = DependencyProperty.Register("IconType", typeof(ViewIconType), typeof(GalleryControlContainer), new UIPropertyMetadata(ViewIconType.Normal, new PropertyChangedCallback(GalleryControlContainer.IconTypePropertyChanged)));

        public GalleryControlContainer(IControlCreator creator) : base(creator)
        {
            base.Unloaded += new RoutedEventHandler(this.GalleryControlContainer_Unloaded);
        }

        public GalleryControlContainer(IControlCreator creator, IBookPageLoader loader) : base(creator, loader)
        {
            base.Unloaded += new RoutedEventHandler(this.GalleryControlContainer_Unloaded);
        }

        protected override void Init()
        {
            base.Init();
            if (base.TB_WidgetName != null)
            {
                base.TB_WidgetName.Text = this.GetWidgetName(base.GetControlInfo(), this);
            }
            // If the style says "tiny" is "true", this sets Mini, which fires the change callback
            // and replaces Content with a pop button.
            this.InitIconType();
        }

        private void GalleryControlContainer_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        public override ViewPlayType GetViewType()
        {
            return this.mViewPlayType;
        }

        public void CreateCardView(GalleryControlInfo info)
        {
            this.CreateBookView(ViewPlayType.Card, info);
        }

        public void CreateInsideView(GalleryControlInfo info)
        {
            this.CreateBookView(ViewPlayType.Inside, info);
        }

        private void CreateBookView(ViewPlayType viewType, GalleryControlInfo info)
        {
            this.mViewPlayType = viewType;
            // The card is created even when no media file is found, so a missing source gives a
            // gallery card with nothing loaded instead of an error.
            object content = AdvancedCardCreator.Instance.NewCard("gallery");
            MediaFileInfo info2 = info.GetInfo() as MediaFileInfo;
            if (info2 != null)
            {
                string fullCardFileName = info.GetMediaPath(info2.Source);
                if (File.Exists(fullCardFileName))
                {
                    string xaml = CardReader.GetCardContentFromFile(fullCardFileName) as string;
                    // The card's type is known only at run time, so Load is bound dynamically, and
                    // a card without such a method would throw here.
                    if (xaml != null)
                    {
                        ((dynamic) content).Load(xaml);
                    }
                }
            }
            ComponentWrapper wrapper = new ComponentWrapper(content as ContentControl);
            wrapper.CloseEventHandler += new RoutedEventHandler(this.CardWindow_Close);
            base.Content = wrapper;
        }

        private void CardWindow_Close(object sender, RoutedEventArgs e)
        {
            base.Closing();
        }

        public void CreatePopButton(GalleryControlInfo info, StyleCollection styles, ViewIconType iconType)
        {
            this.mViewPlayType = ViewPlayType.Pop;
            GroupUIInfo controlInfo = base.GetControlInfo();
            PopButton button = new PopButton(controlInfo, styles, iconType);
            button.Click += new RoutedEventHandler(this.Button_Click);
            base.Content = button;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            IBaseActionStyle action = null;
            // The base call may set action; the new control starts from the button's rectangle
            // only when that style's name matches "zoomin_anim" in any case, which is the name
            // VideoControlStyle reports.
            IBaseControl control = base.OnFullScreen(ref action);
            Rect rect = PositionHelper.GetRectInMask(sender as FrameworkElement, this.ctrlCreator.GetControlInfo());
            if (((action != null) && action.Style.Equals("zoomin_anim", StringComparison.CurrentCultureIgnoreCase)) && (control != null))
            {
                // The rectangle is the button's bounds within the mask; it is stored as parameter
                // 0 and also applied as the control's bounds.
                control.SetParam(0, rect);
                PositionHelper.SetBound(control as FrameworkElement, rect, false);
            }
        }

        private void InitIconType()
        {
            ViewIconType type = ViewIconType.Normal;
            GalleryControlInfo info = base.GetControlInfo() as GalleryControlInfo;
            if ((info != null) && info.StylesCollection.ContainsKey("tiny"))
            {
                // The match is exact and case-sensitive, so "true" gives Mini while "True" or "1"
                // give Normal.
                type = info.StylesCollection["tiny"] == "true" ? ViewIconType.Mini : ViewIconType.Normal;
            }
            this.IconType = type;
        }

        public ViewIconType IconType
        {
            get
            {
                return (ViewIconType) base.GetValue(IconTypeProperty);
            }
            set
            {
                base.SetValue(IconTypeProperty, value);
            }
        }

        private static void IconTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The property is registered with this type as its owner, and sender is the instance
            // whose value changed.
            GalleryControlContainer container = (GalleryControlContainer) sender;
            ViewIconType iconType = (ViewIconType) e.NewValue;
            container.SetIconMode(iconType);
        }

        private void SetIconMode(ViewIconType iconType)
        {
            GalleryControlInfo controlInfo = base.GetControlInfo() as GalleryControlInfo;
            // The new value is written back as "true" or "false", and the key is added if it is
            // absent, so the style collection stays in step with IconType.
            if (iconType == ViewIconType.Mini)
            {
                if (controlInfo.StylesCollection.ContainsKey("tiny"))
                {
                    controlInfo.StylesCollection["tiny"] = "true";
                }
                else
                {
                    controlInfo.StylesCollection.Add("tiny", "true");
                }
            }
            else if (controlInfo.StylesCollection.ContainsKey("tiny"))
            {
                controlInfo.StylesCollection["tiny"] = "false";
            }
            else
            {
                controlInfo.StylesCollection.Add("tiny", "false");
            }
            // Any change, even on a card view, rebuilds the pop button and sets the view type to
            // Pop.
            this.CreatePopButton(controlInfo, controlInfo.StylesCollection, this.IconType);
        }

        protected override void ChangeIconType_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Each toggle is a real change of value, so the pop button is rebuilt every time.
            if (this.IconType == ViewIconType.Normal)
            {
                this.IconType = ViewIconType.Mini;
            }
            else
            {
                this.IconType = ViewIconType.Normal;
            }
        }
    }
}
