/*
 * Wraps one clickable region of a book page: it builds a Rectangle, Ellipse or Path from a
 * HotsoptInfo, with an optional corner image and text block, and turns mouse input on them into
 * routed events for clicks, play, maximize and a pop-up menu. The toolbar, its bindings and the
 * pop-up menu are all found through AreaShape.Parent, so AreaShape must sit in a BookPageControl
 * before any of them can work. The toolbar is built lazily, on the first State change or
 * RaisePlayEvent. State drives the border style, the text colour and, together with
 * IsHiddenToolbar, the toolbar's visibility. currPlayLanguageID holds the last language requested
 * and is shared by the play buttons, RaisePlayEvent, clicks and maximize, while static members
 * coordinate borders across hotspots.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Input;
using ComponentInterface;
using Model;
using Utils;
using EBookLib.Hotsopt.Resource;

namespace EBookLib
{
    public class Hotspot : Control
    {
        /// <summary>
        /// Language id of the last play request, starting at 0; each play path compares against it
        /// to decide whether to report an audio switch.
        /// </summary>
        int currPlayLanguageID = 0;
        /// <summary>
        /// A non-empty value reaches the toolbar constructor as true, so it must be set before the
        /// toolbar is built to have any effect there.
        /// </summary>
        string mHotspotAudioPath;
        /// <summary>
        /// Solid border width for non-Normal states, wider than the 3 that ShapeExtension uses.
        /// </summary>
        private const double AREA_SHAPE_BORDE_THICKNESS = 5;
        private static readonly DoubleCollection HotspotStrokeDashArray = new DoubleCollection(new double[] { 3 });
        private static readonly SolidColorBrush AreaShapeBorderBrush = new SolidColorBrush(Colors.Orange);
        private static readonly SolidColorBrush AreaShapeFill = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// Freezing makes the two shared brushes unmodifiable, so every hotspot's shape can use the
        /// same instances.
        /// </summary>
        static Hotspot()
        {
            AreaShapeBorderBrush.Freeze();
            AreaShapeFill.Freeze();

            AllHotspots = new List<Hotspot>();

        }

        /// <summary>
        /// Set by StateChanged to whichever hotspot changed State most recently.
        /// </summary>
        public static Hotspot CurrentHotspot { get; set; }
        /// <summary>
        /// This class never adds to the list; ShowAllHotAreas, HideAllHotAreas and GetHotspotByID
        /// see only entries added from outside.
        /// </summary>
        public static List<Hotspot> AllHotspots { get; private set; }
        /// <summary>
        /// Null when the info passed in was not a rectangle, ellipse or path.
        /// </summary>
        public ComponentInterface.HotsoptInfo HotsoptInfomation
        {
            get
            {
                return mHotsoptInfo;
            }
        }
        public string HotspotAudioPath {
            get { return mHotspotAudioPath; }
            set { mHotspotAudioPath = value; }
        }

        /// <summary>
        /// The shape is built before the text block; neither is added to a panel here.
        /// </summary>
        public Hotspot(ComponentInterface.HotsoptInfo info)
        {
            AudioID = info.Audio.ToString();
            InitAreaShape(info);
            InitTextControl(info);
        }

        /// <summary>
        /// Does nothing when a toolbar already exists or when AreaShape's parent is not a
        /// BookPageControl, taking the same steps as StateChanged.
        /// </summary>
        private void CreateToobar()
        {

            if (this.Toolbar == null)
            {
                Hotspot hotspot = this;
                BookPageControl pageControl = hotspot.AreaShape.Parent as BookPageControl;

                if (pageControl != null)
                {
                    hotspot.Toolbar = new HotspotToolbar(pageControl.ReadLan, pageControl, hotspot.HotsoptInfomation, !string.IsNullOrEmpty(hotspot.HotspotAudioPath));
                    InitHotsoptToolbar(pageControl, hotspot);
                }
            }
        }


        /// <summary>
        /// Plays from code as the toolbar buttons do. Any value but ReadLanguage.Multi sets the
        /// toolbar to main-language play, though the event still carries the value given.
        /// </summary>
        public void RaisePlayEvent(Model.ReadLanguage languageID)
        {

            // The shape must already be a child of a BookPageControl, since that is the only case
            // in which CreateToobar builds a toolbar.
            if (this.Toolbar == null)
            {
                CreateToobar();
            }

            // For example, a Multi request after a Single one reports a switch, while repeating
            // Multi does not.
            bool isSwitchAudio = false;
            if (currPlayLanguageID != (int)languageID)
            {
                isSwitchAudio = true;
            }
            currPlayLanguageID = (int)languageID;

            if (languageID == ReadLanguage.Multi)
            {
                this.Toolbar.IsPlaySecondLanguage = true;
            }
            else
            {
                this.Toolbar.IsPlaySecondLanguage = false;
            }

            // Raised on the toolbar, so the event bubbles from the toolbar upward rather than from
            // the shape.
            HotspotPlayBtnClickedEventArgs hotspotHotspotPlayBtnClickedEventArgs = new HotspotPlayBtnClickedEventArgs(this.State, currPlayLanguageID, isSwitchAudio, HotspotPlayBtnClickedEvent, this);
            this.Toolbar.RaiseEvent(hotspotHotspotPlayBtnClickedEventArgs);
        }

        /// <summary>
        /// Taken from info.Audio; it is the click payload, the lookup key of GetHotspotByID and the
        /// start of HashCode, and clicks raise nothing when it is empty.
        /// </summary>
        public string AudioID { get; private set; }
        public Shape AreaShape { get; private set; }
        public Image Image { get; private set; }
        /// <summary>
        /// Stays null until the shape has a BookPageControl parent and either StateChanged or
        /// RaisePlayEvent runs.
        /// </summary>
        public HotspotToolbar Toolbar { get; private set; }
        /// <summary>
        /// Null when the info has no text.
        /// </summary>
        public TextBlock TextControl { get; private set; }

        #region RoutedEvent

        //添加区域被点击的事件
        public static readonly RoutedEvent HotspotClickedEvent =
            EventManager.RegisterRoutedEvent("HotspotClicked", RoutingStrategy.Bubble, typeof(HotspotClickedHandler), typeof(Hotspot));

        /// <summary>
        /// Raised from the clicked shape or text block, carrying AudioID and the last language id.
        /// </summary>
        public event HotspotClickedHandler HotspotClicked
        {
            add { this.AddHandler(HotspotClickedEvent, value); }
            remove { this.RemoveHandler(HotspotClickedEvent, value); }
        }

        //添加工具条的播放按钮被点击事件
        public static readonly RoutedEvent HotspotPlayBtnClickedEvent =
            EventManager.RegisterRoutedEvent("HotspotPlayBtnClicked", RoutingStrategy.Bubble, typeof(HotspotPlayBtnClickedHandler), typeof(Hotspot));

        /// <summary>
        /// Raised on the toolbar by both play buttons and by RaisePlayEvent.
        /// </summary>
        public event HotspotPlayBtnClickedHandler HotspotPlayBtnClicked
        {
            add { this.AddHandler(HotspotPlayBtnClickedEvent, value); }
            remove { this.RemoveHandler(HotspotPlayBtnClickedEvent, value); }
        }

        //执行动画过程开始事件
        public static readonly RoutedEvent HotspotClipStartEvent =
            EventManager.RegisterRoutedEvent("HotspotClipStart", RoutingStrategy.Tunnel, typeof(HotspotClipStartHandler), typeof(Hotspot));

        /// <summary>
        /// Registered as a tunnelling event, unlike the other four, so its handlers run from the
        /// root down to the source.
        /// </summary>
        public event HotspotClipStartHandler HotspotClipStart
        {
            add { this.AddHandler(HotspotClipStartEvent, value); }
            remove { this.RemoveHandler(HotspotClipStartEvent, value); }
        }

        //执行动画完成
        public static readonly RoutedEvent HotspotClipCompletedEvent =
            EventManager.RegisterRoutedEvent("HotspotClipCompleted", RoutingStrategy.Bubble, typeof(HotspotClipCompletedHandler), typeof(Hotspot));

        public event HotspotClipCompletedHandler HotspotClipCompleted
        {
            add { this.AddHandler(HotspotClipCompletedEvent, value); }
            remove { this.RemoveHandler(HotspotClipCompletedEvent, value); }
        }

        //最大化程序
        public static readonly RoutedEvent HotspotMaximizeEvent =
            EventManager.RegisterRoutedEvent("HotspotMaximize", RoutingStrategy.Bubble, typeof(HotspotMaximizeHandler), typeof(Hotspot));

        /// <summary>
        /// Raised on the toolbar by the maximize button, with the area shape and the last language
        /// id.
        /// </summary>
        public event HotspotMaximizeHandler HotspotMaximize
        {
            add { this.AddHandler(HotspotMaximizeEvent, value); }
            remove { this.RemoveHandler(HotspotMaximizeEvent, value); }
        }
        #endregion

        #region DependencyProperty

        /// <summary>
        /// Changes run StateChanged; setting the value it already holds does not.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(HotspotState), typeof(Hotspot),
                new PropertyMetadata(new PropertyChangedCallback(StateChanged)));

        public HotspotState State
        {
            get { return (HotspotState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// Registered as attached, so GetText and SetText work on any UIElement, while the Text
        /// property reads the same value on the hotspot itself.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string), typeof(Hotspot), new PropertyMetadata(string.Empty));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static void SetText(UIElement element, string value)
        {
            element.SetValue(TextProperty, value);
        }
        public static string GetText(UIElement element)
        {
            return element.GetValue(TextProperty) as string;
        }

        /// <summary>
        /// Stored as an int, but the static accessors take and return strings; SetSortIndex parses
        /// with Convert.ToInt32, so a non-numeric string throws.
        /// </summary>
        public static readonly DependencyProperty SortIndexProperty =
            DependencyProperty.RegisterAttached("SortIndex", typeof(int), typeof(Hotspot), new PropertyMetadata(0));
        public int SortIndex
        {
            get { return (int)GetValue(SortIndexProperty); }
            set { SetValue(SortIndexProperty, value); }
        }
        public static void SetSortIndex(UIElement element, string value)
        {
            element.SetValue(SortIndexProperty, Convert.ToInt32(value));
        }
        public static string GetSortIndex(UIElement element)
        {
            return element.GetValue(SortIndexProperty).ToString();
        }

        #endregion
        /// <summary>
        /// Combined with State by ToolbarVisibilityConverter to decide the toolbar's Visibility.
        /// </summary>
        public static readonly DependencyProperty IsHiddenToolbarProperty =
           DependencyProperty.Register("IsHiddenToolbar", typeof(bool), typeof(Hotspot), new UIPropertyMetadata(false));

        public bool IsHiddenToolbar
        {
            get { return (bool)GetValue(IsHiddenToolbarProperty); }
            set { SetValue(IsHiddenToolbarProperty, value); }
        }

        /// <summary>
        /// Shared converter instances used by the bindings built in InitHotsoptToolbar and
        /// StateChanged.
        /// </summary>
        public static readonly ToolbarVisibilityConverter ToolbarVisibilityConverter =
            new ToolbarVisibilityConverter();
        public static readonly HotspotTextColorConverter HotspotTextColorConverter =
            new HotspotTextColorConverter();

        private string hashCode;
        /// <summary>
        /// Built lazily and cached, and an empty value set from outside triggers a rebuild; for
        /// example, AudioID "7" on a 100 by 50 shape gives "710050".
        /// </summary>
        public string HashCode
        {
            get
            {
                if (string.IsNullOrEmpty(hashCode))
                {
                    CreateHashCode();
                }
                return hashCode;
            }
            set { hashCode = value;}
        }
        private void CreateHashCode()
        {
            hashCode = AudioID + AreaShape.Width.ToString()+ AreaShape.Height.ToString();
        }

        /// <summary>
        /// Runs for every hotspot whose State changes: it records it as CurrentHotspot, builds the
        /// toolbar once if possible, binds the text colour, then adjusts the border.
        /// </summary>
        private static void StateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Hotspot hotspot = (Hotspot)sender;
            CurrentHotspot = hotspot;
            if (hotspot.Toolbar == null)
            {
                BookPageControl pageControl = hotspot.AreaShape.Parent as BookPageControl;

                if (pageControl != null)
                {

                    hotspot.Toolbar = new HotspotToolbar(pageControl.ReadLan, pageControl, hotspot.HotsoptInfomation, !string.IsNullOrEmpty(hotspot.HotspotAudioPath));
                    InitHotsoptToolbar(pageControl, hotspot);
                }
            }

            // Ties the text colour to State through HotspotTextColorConverter, one-way, so later
            // State changes recolour the text without further code.
            if (hotspot.TextControl != null && hotspot.TextControl.BindingGroup == null)
            {
                Binding binding = new Binding("State");
                binding.Source = hotspot;
                binding.Converter = HotspotTextColorConverter;
                binding.Mode = BindingMode.OneWay;
                BindingOperations.SetBinding(hotspot.TextControl, TextBlock.ForegroundProperty, binding);
            }
            HotspotState state = (HotspotState)e.NewValue;

            // Any state except Normal drops the dash pattern and uses the wider solid border.
            if (state != HotspotState.Normal)
            {
                hotspot.AreaShape.StrokeDashArray = null;
                hotspot.AreaShape.StrokeThickness = AREA_SHAPE_BORDE_THICKNESS;
            }
            if (state == HotspotState.Finish)
            {//如果已播放完成则隐藏边框，不提示
                 hotspot.AreaShape.HideBorder();
            }
            // Reapplies the resting border; for example, Finish with show-all on goes 5 solid,
            // then hidden, then dashed at 3, and with show-all off it stays hidden. In editing
            // mode this call changes nothing.
            hotspot.AreaShapeMouseLeave(hotspot.AreaShape,null);
        }

        /// <summary>
        /// Binds the toolbar's visibility and playing flag, hooks its mouse and load events, and
        /// adds it to the page; it returns early when either argument is null.
        /// </summary>
        private static void InitHotsoptToolbar(BookPageControl pageControl, Hotspot hotspot)
        {
            if (pageControl == null || hotspot == null)
            {
                return;
            }

            MultiBinding multiBinding = new MultiBinding();
            multiBinding.Bindings.Add(new Binding("State") { Source = hotspot });
            multiBinding.Bindings.Add(new Binding("IsHiddenToolbar") { Source = hotspot });
            multiBinding.Converter = ToolbarVisibilityConverter;
            multiBinding.Mode = BindingMode.OneWay;
            BindingOperations.SetBinding(hotspot.Toolbar, UIElement.VisibilityProperty, multiBinding);

            //bind isplaying

            Binding binding = new Binding();
            // Resolves only if an element named hotSpotPlayer can be found from the toolbar's name
            // scope.
            binding.ElementName = "hotSpotPlayer";
            binding.Path = new PropertyPath("IsPlaying");
            binding.Mode = BindingMode.OneWay;
            BindingOperations.SetBinding(hotspot.Toolbar, HotspotToolbar.IsPlayingProperty, binding);

            hotspot.Toolbar.MouseMove += new MouseEventHandler(hotspot.HotsoptRegionMouseMove);
            hotspot.Toolbar.Loaded += hotspot.ToolbarLoaded;
          
            // The position is worked out in an Initialized handler attached before the add, and
            // only for a toolbar that is not yet on the page.
            if (!pageControl.Children.Contains(hotspot.Toolbar))
            {
                hotspot.Toolbar.Initialized += (b, d) => SetToolbarPosition(pageControl, hotspot.AreaShape, hotspot.Toolbar);
                pageControl.Children.Add(hotspot.Toolbar);
            }

        }

        /// <summary>
        /// Places the toolbar under the shape's bottom-right corner, flips it above when it would
        /// pass the page bottom, then clamps it horizontally to the page; it does nothing when no
        /// geometry is found.
        /// </summary>
        private static void SetToolbarPosition(BookPageControl pageControl, Shape areaShape, HotspotToolbar toolbar)
        {
            Geometry area = Utils.GeometryHelper.GetShapeGeometry(areaShape);

            if (area != null)
            {
                Rect newSize = area.Bounds;
                Rect rect;
                // A path uses its geometry bounds, while other shapes use their bounds' top-left
                // plus their Width and Height. For example, a path whose bounds end at x 850, with
                // a 120-wide toolbar, gives X 730.
                if (areaShape is System.Windows.Shapes.Path)
                {
                    rect = new Rect(newSize.Right - toolbar.Width, newSize.Bottom, toolbar.Width, toolbar.Height);
                }
                else
                {
                    newSize.Width = toolbar.Width;
                    newSize.Height = toolbar.Height;
                    rect = new Rect(newSize.Left + areaShape.Width - toolbar.Width, newSize.Top + areaShape.Height, toolbar.Width, toolbar.Height);
                }

                // When the toolbar would pass the page bottom, it moves to sit directly above the
                // shape's top edge.
                if (rect.Bottom > pageControl.Height)
                {
                    rect.Y = newSize.Top - rect.Height;
                }

                if (rect.Left < 0)
                {
                    rect.X = 0;
                }

                // Checked after the left clamp, so it wins when both apply; continuing the
                // example, a page 800 wide moves X from 730 to 680.
                if (rect.Right > pageControl.Width)
                {
                    rect.X = pageControl.Width - rect.Width;
                }
                Canvas.SetLeft(toolbar, rect.Left);
                Canvas.SetTop(toolbar, rect.Top);
            }
        }

        /// <summary>
        /// Hooks the three buttons to this hotspot's handlers; any exception while doing so is
        /// logged and not rethrown.
        /// </summary>
        private void ToolbarLoaded(object sender, RoutedEventArgs e)
        {
            HotspotToolbar hotspotToolbar = sender as HotspotToolbar;

            if (hotspotToolbar != null)
            {
                try
                {
                    hotspotToolbar.BtnPlay.MouseLeftButtonUp += this.BtnPlayMouseLeftButtonUp;
                    hotspotToolbar.BtnSecondPlay.MouseLeftButtonUp += this.BtnSecondPlayMouseLeftButtonUp;
                    hotspotToolbar.BtnMaximize.MouseLeftButtonUp += this.BtnMaximizeMouseLeftButtonUp;
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error("Hotspot::ToolbarLoaded Exception:", ex);
                }

            }
        }

        /// <summary>
        /// Single (main-language) play reports a switch only when the last play was another language.
        /// Handled keeps the click from reaching the page.
        /// </summary>
        private void BtnPlayMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            bool isSwitchAudio = false;
            if (currPlayLanguageID != (int)ReadLanguage.Single)
            {
                currPlayLanguageID = (int)ReadLanguage.Single;
                isSwitchAudio = true;
            }
            this.Toolbar.IsPlaySecondLanguage = false;
            this.Toolbar.RaiseEvent(new HotspotPlayBtnClickedEventArgs(this.State, currPlayLanguageID, isSwitchAudio, HotspotPlayBtnClickedEvent, this));
            e.Handled = true;
        }
        /// <summary>
        /// The language id comes from the toolbar's SecondLanguage, not ReadLanguage.Multi.
        /// </summary>
        private void BtnSecondPlayMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            bool isSwitchAudio = false;
            if (currPlayLanguageID != (int)this.Toolbar.SecondLanguage)
            {
                currPlayLanguageID = (int)this.Toolbar.SecondLanguage;
                isSwitchAudio = true;
            }
            this.Toolbar.IsPlaySecondLanguage = true;
            this.Toolbar.RaiseEvent(new HotspotPlayBtnClickedEventArgs(this.State, currPlayLanguageID, isSwitchAudio, HotspotPlayBtnClickedEvent, this));
            e.Handled = true;
        }

        /// <summary>
        /// Passes the last language requested without changing it.
        /// </summary>
        private void BtnMaximizeMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            this.Toolbar.RaiseEvent(new HotspotMaximizeEventArgs(this.AreaShape, currPlayLanguageID, HotspotMaximizeEvent, this));
            e.Handled = true;
        }

        void HotsoptRegionMouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;//使 BookPageControl的 mousemove 事件不能处理 否则 Toolbar无法处理itemTemplage里的按钮事件
        }
        #region AreaShape

        /// <summary>
        /// Builds the area shape for the info's kind, sets the rectangle r that SetHotSpotStyle
        /// uses to place the image, then sets the fill, stroke, initial border and z-order.
        /// </summary>
        private void InitAreaShape(ComponentInterface.HotsoptInfo hinfo)
        {
            Rect r;
            if (hinfo is ComponentInterface.RectangleInfo)
            {
                ComponentInterface.RectangleInfo rect = hinfo as ComponentInterface.RectangleInfo;
                AreaShape = new System.Windows.Shapes.Rectangle();
                r = new Rect(rect.Left, rect.Top, rect.Width, rect.Height);
                AreaShape.Width = rect.Width;
                AreaShape.Height = rect.Height;

                Canvas.SetLeft(AreaShape, rect.Left);
                Canvas.SetTop(AreaShape, rect.Top);
            }
            else if (hinfo is ComponentInterface.EllipseInfo)
            {
                ComponentInterface.EllipseInfo ellipse = hinfo as ComponentInterface.EllipseInfo;
                AreaShape = new System.Windows.Shapes.Ellipse();
                // For an ellipse, r starts at half its height, so an image placed from r sits at
                // the ellipse's vertical middle rather than at its top.
                r = new Rect(ellipse.Left, ellipse.Top + ellipse.Height / 2, ellipse.Width, ellipse.Height);
                AreaShape.Width = ellipse.Width;
                AreaShape.Height = ellipse.Height;
                Canvas.SetLeft(AreaShape, ellipse.Left);
                Canvas.SetTop(AreaShape, ellipse.Top);
            }
            else if (hinfo is ComponentInterface.PathInfo)
            {
                // A path's coordinates come from its parsed Data, so no Canvas offset is set and r
                // is the geometry's bounds.
                ComponentInterface.PathInfo path = hinfo as ComponentInterface.PathInfo;
                AreaShape = new System.Windows.Shapes.Path();
                ((System.Windows.Shapes.Path)AreaShape).Data = Geometry.Parse(path.Data);
                r = ((System.Windows.Shapes.Path)AreaShape).Data.Bounds;
             
            }
            else
            {
                // For any other info kind, AreaShape and mHotsoptInfo both stay null, so
                // IsShowHotspot reports false.
                return;
            }
            mHotsoptInfo = hinfo;
            AreaShape.Fill = AreaShapeFill;
            AreaShape.Stroke = AreaShapeBorderBrush;

            // New shapes follow the page-wide show-all flag: dashed when it is on, hidden when it
            // is off.
            if (BookPageControl.IsShowAllArea)
            {
                AreaShape.ShowBorder(true);
            }
            else
            {
                AreaShape.HideBorder();
            }
            // Mouse handlers are hooked only once the shape loads.
            AreaShape.Loaded += new RoutedEventHandler(AreaShape_Loaded);

            int zindex = 0;
            // Only 0 to 99 is kept, and anything else becomes 0; for example, ZIndex 150 puts the
            // shape at 0 and its image at 1.
            if (hinfo.ZIndex < 100 && hinfo.ZIndex >= 0)
            {
                zindex = hinfo.ZIndex;
            }
            // Run before the z-order is set, because it may create the Image that is layered one
            // above the shape.
            SetHotSpotStyle(hinfo, r);
            if (AreaShape != null)
            {
                Panel.SetZIndex(AreaShape, zindex);
            }

            if (Image != null)
            {
                Panel.SetZIndex(Image, zindex + 1);
            }
        }
        /// <summary>
        /// 绑定AreaShape的各种事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AreaShape_Loaded(object sender, RoutedEventArgs e)
        {
            // Unloaded is hooked here, so the teardown runs only for shapes that have loaded.
            AreaShape.Unloaded += new RoutedEventHandler(AreaShape_Unloaded);
            AreaShape.MouseEnter += new MouseEventHandler(AreaShapeMouseEnter);
            AreaShape.MouseLeave += new MouseEventHandler(AreaShapeMouseLeave);
            AreaShape.MouseLeftButtonUp += new MouseButtonEventHandler(AreaShapeMouseLeftButtonUp);
            AreaShape.MouseLeftButtonDown += new MouseButtonEventHandler(AreaShapeMouseLeftButtonDown);
            AreaShape.MouseRightButtonDown += new MouseButtonEventHandler(AreaShapeMouseRightButtonDown);
            AreaShape.MouseRightButtonUp+=new MouseButtonEventHandler(AreaShapeMouseRightButtonUp);
        }
        /// <summary>
        /// 释放AreaShape绑定的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AreaShape_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing a path's Data drops its geometry when the shape leaves the tree.
            if (AreaShape is System.Windows.Shapes.Path)
            {
                ((System.Windows.Shapes.Path)AreaShape).Data = null;
            }
            // Delegates compare by target and method, so these new instances remove the handlers
            // added earlier. Removing Loaded too means none of them come back if the shape loads
            // again.
            AreaShape.Loaded -= new RoutedEventHandler(AreaShape_Loaded);
            AreaShape.Unloaded -= new RoutedEventHandler(AreaShape_Unloaded);
            AreaShape.MouseEnter -= new MouseEventHandler(AreaShapeMouseEnter);
            AreaShape.MouseLeave -= new MouseEventHandler(AreaShapeMouseLeave);
            AreaShape.MouseLeftButtonUp -= new MouseButtonEventHandler(AreaShapeMouseLeftButtonUp);
            AreaShape.MouseLeftButtonDown -= new MouseButtonEventHandler(AreaShapeMouseLeftButtonDown);
            AreaShape.MouseRightButtonDown -= new MouseButtonEventHandler(AreaShapeMouseRightButtonDown);
            AreaShape.MouseRightButtonUp -= new MouseButtonEventHandler(AreaShapeMouseRightButtonUp);
            
            
            if (Image != null)
            {
                // Mirrors the image wiring in SetHotSpotStyle, which routes left clicks on the
                // image to the right-button handlers.
                Image.MouseLeftButtonDown-=new MouseButtonEventHandler(AreaShapeMouseRightButtonDown);
                Image.MouseLeftButtonUp -= new MouseButtonEventHandler(AreaShapeMouseRightButtonUp);
            }
            if (TextControl != null)
            {
                TextControl.MouseLeftButtonUp -= new MouseButtonEventHandler(AreaShapeMouseLeftButtonUp);
            }
        }

        /// <summary>
        /// An "image" style takes precedence over "backcolor"; with neither, the shape keeps its
        /// transparent fill.
        /// </summary>
        private void SetHotSpotStyle(ComponentInterface.HotsoptInfo hinfo,  Rect r)
        {
            string image = hinfo.GetStyle("image");
            string color = hinfo.GetStyle("backcolor");
            if (!string.IsNullOrEmpty(image))
            {
                try
                {
                    this.Image = new Image();
                    this.Image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/EBook;component/Resources/" + image));
                    // Aligns the image's right edge with r's right edge and its top with r's top.
                    Canvas.SetLeft(this.Image, r.X + r.Width - Image.Source.Width);
                    Canvas.SetTop(this.Image, r.Y);
                    // Left clicks on the image open the pop-up menu, just as right clicks on the
                    // shape do.
                    Image.MouseLeftButtonDown += new MouseButtonEventHandler(AreaShapeMouseRightButtonDown);
                    Image.MouseLeftButtonUp += new MouseButtonEventHandler(AreaShapeMouseRightButtonUp);
                }
                catch (Exception)
                {
                    //无法加载图片
                    this.Image = null;
                }

            }
            else if (!string.IsNullOrEmpty(color))
            {
                // Only a value that converts to a Color replaces the fill.
                var c = ColorConverter.ConvertFromString(color);
                if (c is Color)
                {
                    this.AreaShape.Fill = new SolidColorBrush((Color)c);
                }
                //都忽略
            }
        }

        /// <summary>
        /// Shows a solid border 3 wide while the pointer is over the shape, whatever its State.
        /// </summary>
        private void AreaShapeMouseEnter(object sender, MouseEventArgs e)
        {
            if (BookPageControl.IsEditingMode) //编辑模式下不响应事件
                return;

            this.AreaShape.ShowBorder(false);
        }

        /// <summary>
        /// Changes only hotspots in Normal state, then sets the flag that later mouse-leaves and
        /// new shapes follow.
        /// </summary>
        public static void ShowAllHotAreas()
        {
            foreach (Hotspot hotspot in AllHotspots)
            {
                if (hotspot.State == HotspotState.Normal)
                {
                    hotspot.AreaShape.ShowBorder(true);
                }
            }

            BookPageControl.IsShowAllArea = true;
        }

        /// <summary>
        /// Only Normal and Finish shapes return to the page-wide style; shapes in other states keep
        /// whatever border they have.
        /// </summary>
        private void AreaShapeMouseLeave(object sender, MouseEventArgs e)
        {
            if (BookPageControl.IsEditingMode) //编辑模式下不响应事件
                return;
            if (this.State == HotspotState.Normal || this.State == HotspotState.Finish)
            {
                if (BookPageControl.IsShowAllArea)
                {
                    this.AreaShape.ShowBorder(true);
                }
                else
                {
                    this.AreaShape.HideBorder();
                }
            }
        }
        /// <summary>
        /// Gates both ways of opening the menu; false when no info was accepted.
        /// </summary>
        public bool IsShowHotspot
        {
            get
            {
                if (mHotsoptInfo == null)
                {
                    return false;
                }
                return mHotsoptInfo.VisibleMenu;              
            }
        }
       

        /// <summary>
        /// Long-press state: set on left press, cleared on any release, on right press and after
        /// each tick that uses it.
        /// </summary>
        private bool mIsMouseDown = false;
        private Point mMouseDownPos;
        HotspotSplitPopMenu mPopMenu;
        /// <summary>
        /// Counts ticks both for the one-tick delay after a press and for the menu's auto-hide.
        /// </summary>
        private int mRefCount = 0;

        private ComponentInterface.HotsoptInfo mHotsoptInfo = null;

        /// <summary>
        /// Meant to be polled on a timer. With no press pending, it counts ticks while a menu is
        /// open and returns false. After a press, the first tick only waits; the next one either
        /// cancels because the pointer moved, or opens the menu at the pointer, and both of those
        /// return true.
        /// </summary>
        public bool OnTickEvent()
        {
            if (!mIsMouseDown)
            {
                if (mPopMenu != null)
                {
                    mRefCount++;
                }
                // A right-click sets the count to 1, so the menu hides on the ninth tick after it,
                // when the count reaches 10.
                if (mRefCount > 9)
                {
                    HideMenu();
                }
                return false;
            }

            // The left press reset the count to 0 through HideMenu, so the button must still be
            // held one tick later.
            if (mRefCount == 0)
            {
                mRefCount++;
                return false;
            }

            BookPageControl pageControl = this.AreaShape.Parent as BookPageControl;
            System.Windows.Point tempPoint = Mouse.GetPosition(pageControl);
            // A move of more than 5 from the press point counts as a drag, so no menu opens.
            if (MousePoint.GetDistance(tempPoint, mMouseDownPos) > 5)
            {
                mIsMouseDown = false;
                return true;
            }

            ShowHideMenu(tempPoint.X, tempPoint.Y);
            mIsMouseDown = false;
            return true;
        }
        private void PopMenu_HideEvent(object sender, RoutedEventArgs e)
        {
            HideMenu();
        }

        public event RoutedEventHandler OnHideAllPopMenu;

        /// <summary>
        /// First tells other listeners to hide their menus. It creates this menu once, adds it to
        /// the page and listens for its hide request, then moves it to the given point.
        /// </summary>
        private void ShowHideMenu(double x, double y)
        {
            BookPageControl pageControl = this.AreaShape.Parent as BookPageControl;

            if (OnHideAllPopMenu != null)//通知其它菜单隐藏
            {
                OnHideAllPopMenu(this, new RoutedEventArgs());
            }

            if (mPopMenu == null)
            {
                mPopMenu = new HotspotSplitPopMenu(pageControl, mHotsoptInfo);
                mPopMenu.mHideEvent += new RoutedEventHandler(PopMenu_HideEvent);
                pageControl.Children.Add(mPopMenu);
            }

            mPopMenu.SetPosition(x, y);
        }

        /// <summary>
        /// Resets the tick count and removes the menu from the page, which it reaches through
        /// AreaShape's parent.
        /// </summary>
        public void HideMenu()
        {
            mRefCount = 0;
            if (mPopMenu != null)
            {
                BookPageControl pageControl = this.AreaShape.Parent as BookPageControl;
                pageControl.Children.Remove(mPopMenu);
                mPopMenu = null;
            }
        }

        /// <summary>
        /// Arms the long-press check in OnTickEvent, but only when the info allows a menu.
        /// </summary>
        private void AreaShapeMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (BookPageControl.IsEditingMode) //编辑模式下不响应事件
                return;
            mIsMouseDown = false;

            if (AreaShape == null || !IsShowHotspot)
            {
                return;
            }
            // Any open menu closes on a new press, which also resets the count OnTickEvent relies
            // on.
            HideMenu();
            BookPageControl pageControl = this.AreaShape.Parent as BookPageControl;

            if (AreaShape == null)
            {
                return;
            }

            mMouseDownPos = Mouse.GetPosition(pageControl);

            mIsMouseDown = true;
        }

        /// <summary>
        /// Serves both the shape and the text block, raising the click from whichever was clicked.
        /// Clearing the flag stops a short click from becoming a long press.
        /// </summary>
        private void AreaShapeMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (BookPageControl.IsEditingMode) //编辑模式下不响应事件
                return;

            UIElement element = sender as UIElement;
            if (!string.IsNullOrEmpty(AudioID) && element != null)
            {
                HotspotClickedEventArgs arg = new HotspotClickedEventArgs(AudioID, currPlayLanguageID, HotspotClickedEvent, this);
                element.RaiseEvent(arg);
            }
            e.Handled = true;
            mIsMouseDown = false;
        }

        /// <summary>
        /// Opens the menu at once, without the long-press delay.
        /// </summary>
        private void AreaShapeMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (BookPageControl.IsEditingMode) //编辑模式下不响应事件
                return;

            if (AreaShape == null || !IsShowHotspot)
            {
                return;
            }

            BookPageControl pageControl = this.AreaShape.Parent as BookPageControl;

            if (AreaShape == null)
            {
                return;
            }

            System.Windows.Point point = Mouse.GetPosition(pageControl);
            ShowHideMenu(point.X, point.Y);
            // Starts the auto-hide countdown and cancels any pending long press.
            mRefCount = 1;
            mIsMouseDown = false;
        }
        private void AreaShapeMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            mIsMouseDown = false;
        }
        #endregion

        #region TextControl

        /// <summary>
        /// A text block is made only for non-empty text; it is sized at 36 and wrapped, and is not
        /// placed anywhere here.
        /// </summary>
        private void InitTextControl(ComponentInterface.HotsoptInfo  info)
        {
            if (string.IsNullOrEmpty(info.Text))
            {
                TextControl = null;
                return;
            }
            TextControl = new TextBlock()
            {
                Text = info.Text,
                Margin = new Thickness(5),
                FontSize = 36,
                TextWrapping = TextWrapping.Wrap
            };
            // Clicking the text raises the same HotspotClicked as clicking the shape.
            TextControl.MouseLeftButtonUp += new MouseButtonEventHandler(AreaShapeMouseLeftButtonUp);

        }

        #endregion
        /// <summary>
        /// Counterpart of ShowAllHotAreas: it hides only Normal-state borders and clears the
        /// page-wide flag.
        /// </summary>
        public static void HideAllHotAreas()
        {
            foreach (Hotspot hotspot in AllHotspots)
            {
                if (hotspot.State == HotspotState.Normal)
                {
                    hotspot.AreaShape.HideBorder();
                }
            }

            BookPageControl.IsShowAllArea = false;
        }

        /// <summary>
        /// Returns the first hotspot with a matching AudioID, or null when none matches.
        /// </summary>
        public static Hotspot GetHotspotByID(string id)
        {
            Hotspot hotspot = AllHotspots.Where(h => h.AudioID == id).FirstOrDefault();

            return hotspot;
        }

    }
}
