/*
 * Implements a WPF overlay that dims a host panel, lets the user drag out a focus region, and
 * shows that region magnified through a VisualBrush. The brush's Viewbox is computed from the
 * panel rectangle, a zoom rate and an accumulated offset. Control passes from Prepare (crosshair
 * and rubber-band selection on the curtain) to Focus (drag, arrow keys, lamp and shape toggles),
 * and on to Maximize (zoom to fill the canvas with side toolbars, pen and eraser); the maximize
 * toggle and CloseSurface lead back. FocusPanel's Canvas position and size are the shared state:
 * it holds the focus area plus a ToolbarHeight band above and below, and most moves and resizes
 * end in FocusAreaClip, which cuts the hole, places thumbs and toolbar, and refreshes the
 * magnifier. Toolbar actions arrive as routed commands, and clicks, screenshots and card reads in
 * the region are mapped back through the Viewbox and reported to the host as events.
 */
using MelroFen.Localization;
using Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Media.Animation;
using System.Threading;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;
using AnimationHelper = VideoControl.AnimationHelper;


namespace AdvancedSurfaceTool
{
    /// <summary>
    /// SurfaceControl.xaml 的交互逻辑
    /// </summary>

    public partial class SurfaceControl : UserControl
    {
        #region 用于绘制笔刷的常量
        /// <summary>
        /// 小橡皮的大小  35
        /// </summary>
        private const int SMALL_SIZE = 35;
        /// <summary>
        /// 中橡皮的大小  65
        /// </summary>
        private const int MIDDLE_SIZE = 65;
        /// <summary>
        /// 大橡皮的大小  95
        /// </summary>
        private const int BIG_SIZE = 95;
        /// <summary>
        /// 其他橡皮的大小  40
        /// </summary>
        private const int OTHER_SIZE = 40;

        /// <summary>
        /// 小橡皮的圆大小  14
        /// </summary>
        private const int SMALL_ECLIPSE_SIZE = 14;
        /// <summary>
        /// 中橡皮的圆大小  47
        /// </summary>
        private const int MIDDLE_ECLIPSE_SIZE = 47;
        /// <summary>
        /// 大橡皮的圆大小  72
        /// </summary>
        private const int BIG_ECLIPSE_SIZE = 72;
        /// <summary>
        /// 橡皮线的圆大小  3
        /// </summary>
        private const int LINE_ECLIPSE_SIZE = 3;

        /// <summary>
        /// 橡皮的偏离大小  7
        /// </summary>
        private const int POINT_OFFSET = 7;
        /// <summary>
        /// 其他橡皮的偏离大小  5
        /// </summary>
        private const int OTHER_OFFSET = 5;

        #endregion 用于绘制笔刷的常量



        #region 变量及初始化

        /// <summary>
        /// Names (command parameters) of the side buttons that last opened the volume, pen and
        /// eraser popups. SetControlPosition compares each one with the button just pressed, so a
        /// second click on the same button closes its popup instead of reopening it.
        /// </summary>
        private string preClickVolumeBtn = string.Empty;
        private string preClickPenColorBtn = string.Empty;
        private string preClickEraserBtn = string.Empty;

        private const double MAGNIFY_RATE = 1.5;
        /// <summary>
        /// Tolerance used by SetFocusGrid when comparing the old and new panel areas and left
        /// edges; differences below it count as a pure move, not a resize.
        /// </summary>
        private const double EPSILON = 1E-06;
        /// <summary>
        /// Distance in device-independent units that one arrow key press shifts the focus panel in
        /// HandleShortcutKey.
        /// </summary>
        private const int MOVE_OFFSET = 10;
        /// <summary>
        /// Smallest focus area width. The same value also serves as the tip offset from the pointer
        /// in Prepare status and as the bottom margin tested in SetToolBarPosition.
        /// </summary>
        private const double FOCUS_GRID_MIN_WIDTH = 20;
        /// <summary>
        /// Smallest panel height accepted by ResizeFocusArea, and the height of the default area
        /// used by the shape-only ShowDirectly overload.
        /// </summary>
        private const double FOCUS_GRID_MIN_HEIGHT = 30;
        /// <summary>
        /// Height of the band kept above and below the focus area inside FocusPanel. The panel
        /// height is treated as the area height plus twice this value, so a 100-high area gives a
        /// 186-high panel.
        /// </summary>
        private const double TOOLBAR_HEIGHT = 43;

       
        #region 橡皮擦
        /// <summary>
        /// Corners of the erase-by-area rectangle in SurfaceControl coordinates. firstPoint is set
        /// on the button press over MaximizeInkState, and lastPoint is updated on each move while
        /// the button is held.
        /// </summary>
        private Point firstPoint = new Point(0.0, 0.0);
        private Point lastPoint = new Point(1.0, 1.0);
        /// <summary>
        /// Rectangle passed to Strokes.Erase on release. The int casts truncate width and height,
        /// so corners at x 10.2 and 30.9 give a width of 20.
        /// </summary>
        private Rect eraseBlockRect = new Rect(0.0, 0.0, 0.0, 0.0);
        /// <summary>
        /// Dashed blue outline shown on MaximizeInkState while an area is dragged. One instance is
        /// reused: it is added on the first move and removed after the erase.
        /// </summary>
        private readonly Path rectanglePath = new Path();
        /// <summary>
        /// Points collected during an area drag; the release handler erases only when this list is
        /// non-empty.
        /// </summary>
        private readonly List<Point> erasePoints = new List<Point>();

        #endregion
      
        /// <summary>
        /// Pen settings applied by SetPenDefaultAttributes on load. That method assigns this same
        /// instance to DrawingAttributes, so later colour or width changes made through either
        /// reference show in both until one of them is replaced.
        /// </summary>
        private DrawingAttributes ebookPenColorAttributes = new DrawingAttributes
        {
            Color = Colors.Black,
            Width = 4,
            Height = 4
        };
        /// <summary>
        /// Eraser mode applied by SetEraserDefaultAttributes on load. Any value InitEraserMode does
        /// not name falls to its big point eraser.
        /// </summary>
        private string ebookPreEraserMode = "MiddlePoint"; 

        /// <summary>
        /// Set once GetAllPenColorList has read the colours from the template, so penColorsList is
        /// filled only once.
        /// </summary>
        private bool isGetPenColorList = false;


        /// <summary>
        /// Set to true when the pen tool is chosen and reset to false at the end of SurfaceLoaded.
        /// The host can read it to tell whether the pen was picked since the last load.
        /// </summary>
        private bool isPenUsed = false;
        public bool IsPenUsed
        {
            get { return this.isPenUsed; }
            set { isPenUsed = value; }
        }       

       
        #region 橡皮擦的样式，颜色
        private string SmallEraserImg
        {
            get { return "images\\bc_35.png"; }//小橡皮的图片路径
        }
        private string MidEraserImg
        {
            get { return "images\\bc_65.png"; }//中橡皮的图片路径
        }
        private string BigEraserImg
        {
            get { return "images\\bc_95.png"; }//大橡皮的图片路径
        }
        private string LineEraserImg
        {
            get { return "images\\Line_150.png"; }//擦除线的图片路径
        }
        private string AreaEraserImg
        {
            get { return "images\\Area_150.png"; }//擦除区域的图片路径
        }
        private string AllEraserImg
        {
            get { return "images\\CleanUp_100.png"; }//擦除全部的图片路径
        }
        #endregion


        //定义第一个点的坐标
        Point prePoint = new Point(0.0, 0.0);
        //定义移动点的坐标
        Point nextPoint = new Point(0.0, 0.0);

        /// <summary>
        /// Press and release points in SurfaceControl coordinates. Their distance decides in
        /// ToolbarPreviewMouseLeftButtonUp whether the gesture was a drag (over 8 units) rather
        /// than a click.
        /// </summary>
        Point downPoint = new Point(0.0, 0.0);
        Point upPoint = new Point(0.0, 0.0);


        private FrameworkElement currentAudioControl;     

        /// <summary>
        /// Offset that the last MaximizeFocusArea call applied to move the panel to the canvas
        /// centre; it is handed to the click-mapping code.
        /// </summary>
        private Vector movFocusOffset;
        private bool isOverBottom;

        /// <summary>
        /// Preview shape drawn during the Prepare drag, either the rectangle or the ellipse
        /// element. sizeRate is the divisor applied to the dragged size: 1.0 for the rectangle and
        /// 0.8 for the ellipse, so an 80-unit drag gives a 100-unit ellipse.
        /// </summary>
        private Shape PrepareArea;
        private double sizeRate;
        /// <summary>
        /// Drag flag shared by two gestures. A curtain press sets it in Prepare status, and in
        /// Focus status it is set once the pointer has moved more than 15 units. Release, mouse
        /// leave and StartFocus clear it.
        /// </summary>
        private bool isDraging;
        /// <summary>
        /// Last drag position. It is in Curtain coordinates during Prepare and in SurfaceCanvasRoot
        /// coordinates while the focus area is dragged.
        /// </summary>
        private Point srcDragPoint;
        /// <summary>
        /// Press position in SurfaceCanvasRoot coordinates; it is compared with the release to tell
        /// a click (under 15 units) from a drag in the focus region.
        /// </summary>
        private Point mouseDownPositon;
        /// <summary>
        /// Host panel that holds this control, and the element whose visual fills the magnifier.
        /// InitSurfaceControl sets both only when the host is a Grid.
        /// </summary>
        private Panel panel;
        private UIElement target;
        /// <summary>
        /// Area and shape applied by SurfaceLoaded when the surface is shown or maximized directly
        /// instead of starting in Prepare status.
        /// </summary>
        private Rect initArea;
        private FocusAreaShape initShape;
       
        #endregion

        #region 命令绑定

        /// <summary>
        /// Static commands raised from the toolbar templates; BindingCommand attaches them to
        /// handlers on each instance.
        /// </summary>
        public static RoutedCommand ChangeFocusAreaShape = new RoutedCommand();
        public static RoutedCommand ChangeLampState = new RoutedCommand();
        public static RoutedCommand ToggelMaximize = new RoutedCommand();
        public static RoutedCommand ScreenShot = new RoutedCommand();
        public static RoutedCommand ReadCardClip = new RoutedCommand();
        public static RoutedCommand CloseSurfaceCmd = new RoutedCommand();
        public static RoutedCommand AudioControlSeeting = new RoutedCommand();
        public static RoutedCommand Play = new RoutedCommand();
        public static RoutedCommand MouseSideToolBarCmd = new RoutedCommand();
        public static RoutedCommand PenSideToolBarCmd = new RoutedCommand();
        public static RoutedCommand EraserSideToolBarCmd = new RoutedCommand();
        public static RoutedCommand VolumeSideToolBarCmd = new RoutedCommand();
        public static RoutedCommand ShowSideToolBarCmd = new RoutedCommand();
        public static RoutedCommand HideSideToolBarCmd = new RoutedCommand();
        public static RoutedCommand PenColorSideToolBarCmd = new RoutedCommand();
        public static RoutedCommand PenHeightSideToolBarCmd = new RoutedCommand();
        public static RoutedCommand EraserSelectionCmd = new RoutedCommand();


        /// <summary>
        /// ScreenShot and ReadCardClip share CanScreenShotExecute, so both become disabled
        /// together. Handlers that check isDragedToolbar return early after a toolbar drag of more
        /// than 8 units, so ending a drag over a button does not fire that button's command.
        /// </summary>
        private void BindingCommand()
        {
            CommandBindings.Add(new CommandBinding(ChangeFocusAreaShape, ChangeFocusAreaShapeExecute));
            CommandBindings.Add(new CommandBinding(ChangeLampState, ChangeLampStateExecute));
            CommandBindings.Add(new CommandBinding(ToggelMaximize, ToggelMaximizeExecute, ToggelMaximizeEnable));
            CommandBindings.Add(new CommandBinding(ScreenShot, ScreenShotExecute, CanScreenShotExecute));
            CommandBindings.Add(new CommandBinding(ReadCardClip, ReadCardExecute, CanScreenShotExecute));
            CommandBindings.Add(new CommandBinding(CloseSurfaceCmd, CloseSurfaceExecute));
            CommandBindings.Add(new CommandBinding(AudioControlSeeting, AudioControlSeetingExecute));
            CommandBindings.Add(new CommandBinding(MouseSideToolBarCmd, MouseSideToolBarExecute));
            CommandBindings.Add(new CommandBinding(PenSideToolBarCmd, PenSideToolBarExecute));
            CommandBindings.Add(new CommandBinding(EraserSideToolBarCmd, EraserSideToolBarExecute));
            CommandBindings.Add(new CommandBinding(VolumeSideToolBarCmd, VolumeSideToolBarExecute));
            CommandBindings.Add(new CommandBinding(ShowSideToolBarCmd, ShowSideToolBarExecute));
            CommandBindings.Add(new CommandBinding(HideSideToolBarCmd, HideSideToolBarExecute));
            CommandBindings.Add(new CommandBinding(PenColorSideToolBarCmd, PenColorSideToolBarExecute));
            CommandBindings.Add(new CommandBinding(PenHeightSideToolBarCmd, PenHeightSideToolBarExecute));
            CommandBindings.Add(new CommandBinding(EraserSelectionCmd, EraserSelectionExecute));            
        }

        private void ChangeFocusAreaShapeExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (isDragedToolbar)
            {
                return;
            }
            // Toggles the shape and swaps the Prepare preview shape together with its size
            // divisor, then reclips so the curtain hole and the magnifier follow the new shape at
            // once.
            if (FocusAreaShape == FocusAreaShape.Rectangle)
            {
                this.FocusAreaShape = FocusAreaShape.Ellipse;
                PrepareArea = PrepareAreaEllipse;
                sizeRate = 0.8;
            }
            else
            {
                this.FocusAreaShape = FocusAreaShape.Rectangle;
                PrepareArea = PrepareAreaRectangle;
                sizeRate = 1.0;
            }
            FocusAreaClip();

        }

        private void ChangeLampStateExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (isDragedToolbar)
            {
                return;
            }
            // LampState true selects the half-transparent curtain and false the opaque one, so
            // this command switches between dimmed and fully hidden surroundings.
            if (LampState == true)
            {
                CloseLamp();
            }
            else
            {
                OpenLamp();
            }
        }

        /// <summary>
        /// Alpha 0x7F gives a roughly half-transparent black curtain; CloseLamp uses 0xFF, which is
        /// fully opaque black.
        /// </summary>
        private void OpenLamp()
        {
            this.LampState = true;
            CurtainFill = new SolidColorBrush(Color.FromArgb(0x7F, 0x00, 0x00, 0x00));
        }

        private void CloseLamp()
        {
            this.LampState = false;
            CurtainFill = new SolidColorBrush(Color.FromArgb(0xFF, 0x00, 0x00, 0x00));
        }

        /// <summary>
        /// State saved by MaximizeFocusArea so that CloseMaximizeFocusArea can put back the zoom,
        /// offset and panel rectangle. isMaximizeDirectly marks a surface that started maximized
        /// and so has no Focus layout to return to.
        /// </summary>
        bool isMaximizeDirectly = false;//直接最大化，不是通过正常的方式最大化
        double perMaximizeMagnifyRate;
        Vector perMaximizeOffset;
        Rect perMaxizieFocusPanelRect;
        FocusAreaShape perMaxizieShape;
        private void ToggelMaximizeExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (isDragedToolbar)
            {
                return;
            }
            // Any drag offset on the toolbar is dropped before the layout changes.
            Toolbar.Margin = initToolBarMargin;
            if (Status == SurfaceStatus.Focus)
            {
                MaximizeFocusArea();
            }
            else
            {
                // A surface opened straight into Maximize has no earlier focus layout, so leaving
                // maximize closes it. Otherwise the layout saved when maximizing is restored.
                if (isMaximizeDirectly)
                {
                    isMaximizeDirectly = false;
                    CloseSurface();
                }
                else
                {
                    CloseMaximizeFocusArea(perMaximizeOffset, perMaximizeMagnifyRate, perMaxizieFocusPanelRect, FocusAreaShape);
                }
            }
        }

        private void ToggelMaximizeEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ToggelMaximizeEnableIsEnable();
        }

        /// <summary>
        /// Returns true in every case, so the maximize toggle is always enabled.
        /// </summary>
        private bool ToggelMaximizeEnableIsEnable()
        {
            return true;
        }

        /// <summary>
        /// Cleared when a screenshot or card read starts. CanScreenShotExecute reads it, so both
        /// commands stay disabled until the host sets it to true again.
        /// </summary>
        public bool IsEnableScreenShot = true;//控制档案的开闭
        private void ScreenShotExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Requires the CanScreenShot property, an enabled FocusPanel and no toolbar drag.
            // ShowMask disables FocusPanel, so a second shot cannot start while the mask is up.
            if (CanScreenShot && FocusPanel.IsEnabled && !isDragedToolbar)
            {
                IsEnableScreenShot = false;
                // The mask disables the panel and side toolbars while the host handles the image.
                this.ShowMask();
                HideOtherTool("");

                var fShape = GetFocusAreaShape();
                byte[] img = GetFocusAreaImage(fShape);
                Size focusAreaSize = new Size(fShape.ActualWidth, fShape.ActualHeight);
                VisualBrush area = (VisualBrush)fShape.Fill;
                // Sends the PNG bytes of the magnified shape and its on-screen size. It also sends
                // the brush Viewbox, which is the source rectangle in target coordinates, so the
                // host can use either the rendered image or the original area.
                ScreenShotStartEventArgs args = new ScreenShotStartEventArgs(img, focusAreaSize, area.Viewbox, FocusAreaShape, ScreenShotStartEvent, this);
                this.RaiseEvent(args);

            }
        }

        private void CanScreenShotExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsEnableScreenShot;
        }

        /// <summary>
        /// Renders the shape at 96 dpi, so one pixel equals one device-independent unit. Sizes are
        /// truncated, so 200.6 by 100.4 becomes a 200 by 100 bitmap. The PNG is encoded into a
        /// memory stream and then read back whole as a byte array.
        /// </summary>
        private static byte[] GetFocusAreaImage(Shape focusAreaShape)
        {
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)focusAreaShape.ActualWidth, (int)focusAreaShape.ActualHeight, 96, 96, PixelFormats.Default);
            bmp.Render(focusAreaShape);

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));

            MemoryStream stream = new MemoryStream();
            encoder.Save(stream);
            // Rewinds after saving so that the reader starts at the first byte.
            stream.Seek(0, SeekOrigin.Begin);
            BinaryReader reader = new BinaryReader(stream);
            byte[] imagebytes = reader.ReadBytes((int)stream.Length);

            return imagebytes;
        }

        private void ReadCardExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Without a subscriber nothing happens, and IsEnableScreenShot stays unchanged.
            if (ReadCardCliped == null)
                return;
            if (isDragedToolbar)
            {
                return;
            }
            IsEnableScreenShot = false;
            HideOtherTool("");

            Shape fShape = GetFocusAreaShape();
            VisualBrush area = (VisualBrush)fShape.Fill;
            // Unlike ScreenShot, this sends only the Viewbox and shape and renders no image. The
            // notification goes through a plain CLR event, not a routed one.
            FocusClipStartEventArgs args = new FocusClipStartEventArgs(area.Viewbox, FocusAreaShape);
            ReadCardCliped(this, args);


        }

        private void AudioControlSeetingExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (isDragedToolbar)
            {
                return;
            }
            // The command parameter names a template part of Toolbar, and that part's Visibility
            // flips between Visible and Hidden.
            FrameworkElement audioControl = (FrameworkElement)Toolbar.Template.FindName(e.Parameter.ToString(), Toolbar);
            audioControl.Visibility = audioControl.Visibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;

        }


        private void SurfacePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (currentAudioControl == null || currentAudioControl.Visibility != Visibility.Visible)
            {
                return;
            }
            Size audioControlSize = new Size(currentAudioControl.ActualWidth, currentAudioControl.ActualHeight);
            Point position = e.GetPosition(currentAudioControl);


        }

        private void CloseSurfaceExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (isDragedToolbar)
            {
                return;
            }
            CloseSurface();
        }

        #region 变量

        /// <summary>
        /// Host layout values used by FocusRegionMouseLeftButtonUp to drop releases that land on
        /// the host's toolbars. A release is dropped above MainToolBarCanvasTop when the main bar
        /// is up or below it otherwise, and also left of LeftToolBarWidth or right of
        /// RightToolBarCanvasLeft.
        /// </summary>
        private bool isMainToolBarUp = true;
        public bool IsMainToolBarUp
        {
            get { return isMainToolBarUp; }
            set { isMainToolBarUp = value; }
        }

        private double mainToolBarCanvasTop = 80;

        public double MainToolBarCanvasTop
        {
            get { return mainToolBarCanvasTop; }
            set { mainToolBarCanvasTop = value; }
        }

        public double LeftToolBarWidth
        {
            get;
            set;
        }

        public double RightToolBarCanvasLeft
        {
            get;
            set;
        }

        /// <summary>
        /// Fixed zoom factor for maximizing. Zero means fit the canvas; a non-zero value is used
        /// only when the zoomed area fits in both dimensions (see CalcDesireRate).
        /// </summary>
        private int maximizeRate = 0;
        public int MaximizeRate
        {
            get
            {
                return maximizeRate;
            }
            set
            {
                maximizeRate = value;
            }
        }

        #endregion

        #region 工具栏点击
        /// <summary>
        /// Switches to plain mouse mode: both maximized ink layers stop taking hits, so neither
        /// draws nor erases.
        /// </summary>
        private void MouseSideToolBarExecute(object sender, ExecutedRoutedEventArgs e)
        {
            HideOtherTool("");
            SetMouseEditngMode();        
            CurMouseState = MouseState.MouseControl;
        }

        private void SetMouseEditngMode()
        {
            MaximizeInk.IsHitTestVisible = false;
            MaximizeInk.UseCustomCursor = false;
            MaximizeInkState.IsHitTestVisible = false;
        }
       
        #region 橡皮擦和画笔

        /// <summary>
        /// Marks the pen as used and opens or closes the pen popup next to the pressed button. If
        /// the current colour is not one the popup offers, it falls back to black, which also
        /// changes DrawingAttributes while both share one instance.
        /// </summary>
        private void PenSideToolBarExecute(object sender, ExecutedRoutedEventArgs e)
        {
            isPenUsed = true;
            HideOtherTool((e.OriginalSource as Button).Name);
            SetPenColorControlPosition(e);
            if(!penColorsList.Contains(ebookPenColorAttributes.Color))
            {
                ebookPenColorAttributes.Color = Colors.Black;
            }
            SetPenEditingMode();          
            CurMouseState = MouseState.PenControl;
        }

        /// <summary>
        /// Puts MaximizeInk in ink mode with the system cursor. MaximizeInkState, the area-erase
        /// overlay, stops taking hits so that strokes reach the canvas.
        /// </summary>
        private void SetPenEditingMode()
        {
            MaximizeInk.IsHitTestVisible = true;
            MaximizeInk.EditingMode = InkCanvasEditingMode.Ink;
            MaximizeInk.UseCustomCursor = false;
            MaximizeInkState.IsHitTestVisible = false;
        }
       


        /// <summary>
        /// Handles the popup the same way as the pen, then reapplies the eraser mode. When the
        /// parameter is LeftEraserBtn or RightEraserBtn, InitEraserMode keeps the current mode.
        /// </summary>
        private void EraserSideToolBarExecute(object sender, ExecutedRoutedEventArgs e)
        {
            HideOtherTool((e.OriginalSource as Button).Name);
            SetEraserControlPosition(e);
            SetEraserEditingMode();           
            CurMouseState = MouseState.EraserControl;
            EraserSelectionExecute(sender, e);

        }
        /// <summary>
        /// 设置橡皮擦画笔样式
        /// </summary>
        private void SetEraserEditingMode()
        {
            // Only makes the canvas hit-testable; the eraser cursor and shape are set afterwards
            // by InitEraserMode.
            MaximizeInk.IsHitTestVisible = true;
            MaximizeInk.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// 确定橡皮擦模式
        /// </summary>
        private void EraserSelectionExecute(object sender, ExecutedRoutedEventArgs e)
        {

            // The parameter is either a mode name such as SmallPoint, EraseByArea or EraseAll, or
            // the name of a side button.
            var currentStatus = e.Parameter.ToString();
            InitEraserMode(currentStatus);


        }
        #endregion 橡皮擦和画笔


        private void VolumeSideToolBarExecute(object sender, ExecutedRoutedEventArgs e)
        {
            HideOtherTool((e.OriginalSource as Button).Name);
            SetVolumeControlPosition(e);
        }

        private void ShowSideToolBarExecute(object sender, ExecutedRoutedEventArgs e)
        {
            ShowAction();
        }

        private void HideSideToolBarExecute(object sender, ExecutedRoutedEventArgs e)
        {
            HideAction();
        }

        private void PenColorSideToolBarExecute(object sender, ExecutedRoutedEventArgs e)
        {
            DrawingAttributes.Color = (Color)ColorConverter.ConvertFromString(e.Parameter.ToString());
        }

        private void PenHeightSideToolBarExecute(object sender, ExecutedRoutedEventArgs e)
        {
            DrawingAttributes.Height = DrawingAttributes.Width = Double.Parse(e.Parameter.ToString());
        }

        #endregion 工具栏点击


        #region 工具栏点击事件

        /// <summary>
        /// 初始化橡皮擦模式
        /// </summary>
        /// <param name="currentStatus">橡皮擦的状态</param>
        private void InitEraserMode(string currentStatus)
        {
            // EraseAll acts at once: it clears every stroke on MaximizeInk and returns without
            // changing PreEraserMode. The previous eraser therefore stays selected and its radio
            // button is checked again.
            if (currentStatus.Equals("EraseAll"))
            {
                MaximizeInk.Strokes.Clear();
                InitEraserSelection();
                return;
            }
            // Button names keep the previous mode. Any other value becomes the new mode, including
            // unknown names, which reach the default case.
            if (!currentStatus.Equals("LeftEraserBtn") && !currentStatus.Equals("RightEraserBtn"))
            {
                PreEraserMode = currentStatus;
            }


            // Point erasers pair a cursor image size with an eraser ellipse diameter; MiddlePoint,
            // for example, uses a 65-unit cursor with a 47-unit eraser. EraseByArea instead sets
            // editing to None and makes the MaximizeInkState overlay hit-testable, and that
            // overlay's mouse handlers do the erasing.
            switch (PreEraserMode)
            {
                case "SmallPoint":
                    SetMaximizeInkAttributes(SmallEraserImg, SMALL_SIZE, SMALL_ECLIPSE_SIZE, POINT_OFFSET, InkCanvasEditingMode.EraseByPoint);
                    break;
                case "MiddlePoint":
                    SetMaximizeInkAttributes(MidEraserImg, MIDDLE_SIZE, MIDDLE_ECLIPSE_SIZE, POINT_OFFSET, InkCanvasEditingMode.EraseByPoint);
                    break;
                case "BigPoint":
                    SetMaximizeInkAttributes(BigEraserImg, BIG_SIZE, BIG_ECLIPSE_SIZE, POINT_OFFSET, InkCanvasEditingMode.EraseByPoint);
                    break;
                case "EraseByStroke":
                    SetMaximizeInkAttributes(LineEraserImg, OTHER_SIZE, LINE_ECLIPSE_SIZE, OTHER_OFFSET, InkCanvasEditingMode.EraseByStroke);
                    break;

                case "EraseByArea":
                    SetInkStateAttributes(AreaEraserImg, OTHER_SIZE, 1, OTHER_OFFSET, InkCanvasEditingMode.None);
                    break;
                case "EraseAll":
                    SetMaximizeInkAttributes(AllEraserImg, OTHER_SIZE, 1, OTHER_OFFSET, InkCanvasEditingMode.None);
                    break;
                default:
                    SetMaximizeInkAttributes(BigEraserImg, BIG_SIZE, BIG_ECLIPSE_SIZE, POINT_OFFSET, InkCanvasEditingMode.EraseByPoint);
                    break;


            }
        }

        /// <summary>
        /// Builds a cursor from an image under the install path and applies it to MaximizeInk
        /// together with the eraser shape and editing mode. The overlay then ignores hits, so the
        /// canvas erases directly.
        /// </summary>
        private void SetMaximizeInkAttributes(string imagePath, int imageSize, int circleSize, int imageOffset, InkCanvasEditingMode editingMode)
        {
            MaximizeInkState.IsHitTestVisible = false;
            var imgPath = System.IO.Path.Combine(DirectoryStructure.InstallPath, imagePath);
            MaximizeInk.Cursor = CursorHelper.CreateCursor(imgPath, imageSize, imageSize, imageOffset);
            MaximizeInk.EraserShape = new EllipseStylusShape(circleSize, circleSize);
            MaximizeInk.EditingMode = editingMode;
            MaximizeInk.UseCustomCursor = true;
        }

        /// <summary>
        /// Used for area erase. The overlay receives the mouse and shows the cursor, while
        /// MaximizeInk is left in the given mode (None) so that it neither draws nor erases.
        /// </summary>
        private void SetInkStateAttributes(string imagePath, int imageSize, int circleSize, int imageOffset, InkCanvasEditingMode editingMode)
        {
            MaximizeInkState.IsHitTestVisible = true;
            var imgPath = System.IO.Path.Combine(DirectoryStructure.InstallPath, imagePath);
            MaximizeInkState.Cursor = CursorHelper.CreateCursor(imgPath, imageSize, imageSize, imageOffset);
            MaximizeInk.EditingMode = editingMode;
        }

        /// <summary>
        /// Runs only while the left button is held in area mode, and rebuilds the rectangle from
        /// firstPoint and the current point on every move. The path data traces the four corners:
        /// corners (10,20) and (50,60) give M10,20 50,20 50,60 10,60 Z.
        /// </summary>
        private void MaximizeInk_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && PreEraserMode == "EraseByArea"
                                                         && MaximizeInk.EditingMode == InkCanvasEditingMode.None)
            {
                lastPoint = e.GetPosition(this);
                erasePoints.Add(lastPoint);
                if (erasePoints.Count > 0)
                {
                    eraseBlockRect.X = Math.Min((double)firstPoint.X, (double)lastPoint.X);
                    eraseBlockRect.Y = Math.Min((double)firstPoint.Y, (double)lastPoint.Y);
                    //获得宽度
                    eraseBlockRect.Width = Math.Abs((int)(lastPoint.X - firstPoint.X));
                    //获得高度
                    eraseBlockRect.Height = Math.Abs((int)(lastPoint.Y - firstPoint.Y));

                    string rectangleData = "M" + firstPoint.X + "," + firstPoint.Y + " "
                                 + lastPoint.X + "," + firstPoint.Y + " "
                                 + lastPoint.X + "," + lastPoint.Y + " "
                                 + firstPoint.X + "," + lastPoint.Y + " Z";

                    rectanglePath.Data = Geometry.Parse(rectangleData);

                    rectanglePath.Stroke = Brushes.Blue;
                    rectanglePath.StrokeThickness = 1;
                    rectanglePath.StrokeDashArray = new DoubleCollection() { 3, 2 };
                    // The single path instance is added only once, so repeated moves update the
                    // same outline.
                    if (!MaximizeInkState.Children.Contains(rectanglePath))
                    {
                        MaximizeInkState.Children.Add(rectanglePath);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the ink inside eraseBlockRect from MaximizeInk and takes away the outline. A
        /// move must have added the outline first, so a press and release without dragging erases
        /// nothing.
        /// </summary>
        private void MaximizeInk_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PreEraserMode == "EraseByArea" && erasePoints.Count > 0 && MaximizeInkState.Children.Contains(rectanglePath)
                                                                        && MaximizeInk.EditingMode == InkCanvasEditingMode.None)
            {
                MaximizeInk.Strokes.Erase(eraseBlockRect);
                MaximizeInkState.Children.Remove(rectanglePath);
            }
        }

        private void MaximizeInk_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (PreEraserMode == "EraseAll" && MaximizeInk.EditingMode == InkCanvasEditingMode.Ink)
            {
                MaximizeInk.Strokes.Clear();
            }
            else if (PreEraserMode == "EraseByArea" && MaximizeInk.EditingMode == InkCanvasEditingMode.None)
            {
                // Starts an area selection by fixing the first corner in the same coordinate space
                // that the move handler uses.
                firstPoint = e.GetPosition(this);
                erasePoints.Add(firstPoint);
            }
        }

        /// <summary>
        /// Starts the show animation of both side toolbars and hides the small buttons that bring
        /// them back. HideAction does the reverse and also closes the three popups.
        /// </summary>
        public void ShowAction()
        {
            LeftSideToolBar.BeginShow();
            RightSideToolBar.BeginShow();


            LeftSideToolBar.Visibility = Visibility.Visible;
            RightSideToolBar.Visibility = Visibility.Visible;
            ShowLeftSideToolBar.BeginHide();
            ShowRightSideToolBar.BeginHide();

        }

        public void HideAction()
        {
            SidePenColorControl.Visibility = Visibility.Hidden;
            SideEraserControl.Visibility = Visibility.Hidden;
            SideVolumeControl.Visibility = Visibility.Hidden;
            LeftSideToolBar.BeginHide();
            RightSideToolBar.BeginHide();

            ShowLeftSideToolBar.Visibility = Visibility.Visible;
            ShowRightSideToolBar.Visibility = Visibility.Visible;
            ShowLeftSideToolBar.BeginShow();
            ShowRightSideToolBar.BeginShow();

        }

        /// <summary>
        /// Enters the maximized layout. It hides the main toolbar and its volume popup, disables
        /// both ink canvases, and shows the side toolbars in mouse mode.
        /// </summary>
        public void OpenSideToolBar()
        {
           
            FrameworkElement VolumeControl = (FrameworkElement)Toolbar.Template.FindName("VolumeControl", Toolbar);
            if(VolumeControl !=null)
            {
                VolumeControl.Visibility = Visibility.Hidden;
            }
            Toolbar.Visibility = Visibility.Hidden;
            MaximizeInk.IsHitTestVisible = false;
            Ink.IsHitTestVisible = false;

            CurMouseState = MouseState.MouseControl;

            ShowAction();
        }

        /// <summary>
        /// Leaves the maximized layout and discards the strokes drawn on MaximizeInk. The focus Ink
        /// canvas takes input again, and the side toolbars and their show buttons are hidden.
        /// </summary>
        public void CloseSideToolBar()
        {
            Toolbar.Visibility = Visibility.Visible;


            SetMouseEditngMode();
            MaximizeInk.Strokes.Clear();
            Ink.IsHitTestVisible = true;
            HideAction();

            ShowLeftSideToolBar.Visibility = Visibility.Hidden;
            ShowRightSideToolBar.Visibility = Visibility.Hidden;
        }

      

        /// <summary>
        /// Opens the volume popup beside the pressed side button. The height offset (78 here, 43
        /// for the eraser, 122 for the pen) sets how far the popup's top sits above the button's
        /// top. The button name is stored after positioning so the next call can recognise a repeat
        /// click.
        /// </summary>
        private void SetVolumeControlPosition(ExecutedRoutedEventArgs e)
        {
            const string LEFT_ARROW = "volume_arrow_left";
            const string RIGHT_ARROW = "volume_arrow_right";
            const string LEFT_BUTTON = "LeftVolumeBtn";
            const string RIGHT_BUTTON = "RightVolumeBtn";
            const int HEIGHT_OFFSET = 78;
            SetControlPosition(e, SideVolumeControl, LEFT_ARROW, RIGHT_ARROW, LEFT_BUTTON, RIGHT_BUTTON, preClickVolumeBtn, HEIGHT_OFFSET);
            preClickVolumeBtn = e.Parameter.ToString();
        }



        private void SetEraserControlPosition(ExecutedRoutedEventArgs e)
        {

            const string LEFT_ARROW = "eraser_arrow_left";
            const string RIGHT_ARROW = "eraser_arrow_right";
            const string LEFT_BUTTON = "LeftEraserBtn";
            const string RIGHT_BUTTON = "RightEraserBtn";
            const double HEIGHT_OFFSET = 43;
            SetControlPosition(e, SideEraserControl, LEFT_ARROW, RIGHT_ARROW, LEFT_BUTTON, RIGHT_BUTTON, preClickEraserBtn, HEIGHT_OFFSET);
            preClickEraserBtn = e.Parameter.ToString();
        }

        private void SetPenColorControlPosition(ExecutedRoutedEventArgs e)
        {
            const string LEFT_ARROW = "penColor_arrow_left";
            const string RIGHT_ARROW = "penColor_arrow_right";
            const string LEFT_BUTTON = "LeftPenBtn";
            const string RIGHT_BUTTON = "RightPenBtn";
            const double HEIGHT_OFFSET = 122;
            SetControlPosition(e, SidePenColorControl, LEFT_ARROW, RIGHT_ARROW, LEFT_BUTTON, RIGHT_BUTTON, preClickPenColorBtn, HEIGHT_OFFSET);
            preClickPenColorBtn = e.Parameter.ToString();
        }

        /// <summary>
        /// Places a popup 13 units out from the left or right side toolbar, at the button's top
        /// minus heightOffset, and shows the matching arrow. If the button differs from the last
        /// one, the popup is hidden first so the toggle opens it; a repeat click finds it visible
        /// and closes it. Example: pen left twice closes the popup; pen left then pen right moves
        /// it and opens it.
        /// </summary>
        private void SetControlPosition(ExecutedRoutedEventArgs e, ContentControl contentcontrol, string leftArrowName, string rightArrowName, string leftButtonName,
             string rightButtonName, string preClickButtonName, double heightOffset, bool isChangeDirection = false)
        {
            Path leftArrowPath = (Path)contentcontrol.Template.FindName(leftArrowName, contentcontrol);
            Path rightArrowPath = (Path)contentcontrol.Template.FindName(rightArrowName, contentcontrol);
            Point relativelocation = (e.OriginalSource as FrameworkElement).TranslatePoint(new Point(0, 0), SurfaceCanvasRoot);
            Canvas.SetTop(contentcontrol, relativelocation.Y - heightOffset);
            string currentButtonName = e.Parameter.ToString();
            if (currentButtonName.Equals(leftButtonName))
            {
                Canvas.SetLeft(contentcontrol, LeftSideToolBar.ActualWidth + 13);
                contentcontrol.ClearValue(Canvas.RightProperty);
                if (isChangeDirection == true)
                {
                    contentcontrol.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                    leftArrowPath.Visibility = Visibility.Collapsed;
                    rightArrowPath.Visibility = Visibility.Visible;
                }
                else
                {
                    leftArrowPath.Visibility = Visibility.Visible;
                    rightArrowPath.Visibility = Visibility.Collapsed;
                }

            }
            else if (currentButtonName.Equals(rightButtonName))
            {
                leftArrowPath.Visibility = Visibility.Collapsed;
                rightArrowPath.Visibility = Visibility.Visible;
                Canvas.SetRight(contentcontrol, RightSideToolBar.ActualWidth + 13);
                // Clearing Left matters because a Canvas child with both Left and Right set is
                // placed by Left, so a popup last shown on the left would otherwise keep its old
                // position.
                contentcontrol.ClearValue(Canvas.LeftProperty);

                if (isChangeDirection == true)
                {
                    contentcontrol.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                }
            }

            if (preClickButtonName != currentButtonName)
            {
                contentcontrol.Visibility = Visibility.Hidden;
            }

            AniToggleToolbar(contentcontrol, ToolbarToggleMode.Width);

        }


        internal enum ToolbarToggleMode
        {
            Width,
            Height
        }

        /// <summary>
        /// Guards AniToggleToolbar. While one 200 ms animation runs, further toggles on any popup
        /// are ignored until its completion callback clears the flag.
        /// </summary>
        private bool isAnimating = false;
        /// <summary>
        /// Opens by animating Width (or Height) from 0 to the current actual size, and closes by
        /// animating from that size to 0 and then hiding the element. A Hidden element keeps its
        /// layout size, so ActualWidth still gives the full size to open to.
        /// </summary>
        private void AniToggleToolbar(FrameworkElement toolbar, ToolbarToggleMode mode)
        {
            string direction = mode == ToolbarToggleMode.Width ? "Width" : "Height";
            double lastSize = mode == ToolbarToggleMode.Width ? toolbar.ActualWidth : toolbar.ActualHeight;
            if (!isAnimating)
            {
                isAnimating = true;
                if (toolbar.Visibility == Visibility.Hidden)
                {
                    toolbar.Visibility = Visibility.Visible;

                    AnimationHelper.SizePropertyAnimation(toolbar, direction, 0, lastSize, TimeSpan.FromMilliseconds(200), (s, e) =>
                    {
                        isAnimating = false;
                    });
                }
                else
                {
                    // FillBehavior.Stop is passed for the closing animation so the shrunken size
                    // is not kept; the element is then hidden at its normal size, ready for the
                    // next opening.
                    AnimationHelper.SizePropertyAnimation(toolbar, direction, lastSize, 0, TimeSpan.FromMilliseconds(200), FillBehavior.Stop, (s, e) =>
                    {
                        toolbar.Visibility = Visibility.Hidden;
                        isAnimating = false;
                    });
                }

            }
        }




        /// <summary>
        /// Hides every side popup except the one that belongs to the named main button. An empty
        /// name or any other name hides all three.
        /// </summary>
        private void HideOtherTool(string buttonName)
        {
            switch (buttonName)
            {
                case "BtnPen"://画笔 
                    SideEraserControl.Visibility = Visibility.Hidden;
                    SideVolumeControl.Visibility = Visibility.Hidden;
                    break;
                case "BtnEraser"://橡皮 
                    SidePenColorControl.Visibility = Visibility.Hidden;
                    SideVolumeControl.Visibility = Visibility.Hidden;
                    break;
                case "BtnVolume"://声音 
                    SidePenColorControl.Visibility = Visibility.Hidden;
                    SideEraserControl.Visibility = Visibility.Hidden;

                    break;
                default:
                    SidePenColorControl.Visibility = Visibility.Hidden;
                    SideEraserControl.Visibility = Visibility.Hidden;
                    SideVolumeControl.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Converts the CommandParameter of each child in the pen popup's colour panel into a
        /// Color; foreach casts every child, so each must be a RadioButton. Returns false while the
        /// template part is not available, so the caller retries on a later call.
        /// </summary>
        private bool GetAllPenColorList()
        {
            WrapPanel penColorListWrap = (WrapPanel)SidePenColorControl.Template.FindName("PenColorListWrap", SidePenColorControl);
            if (penColorListWrap != null)
            {
                Color color;
                foreach (RadioButton button in penColorListWrap.Children)
                {
                    color = (Color)ColorConverter.ConvertFromString(button.CommandParameter.ToString());
                    penColorsList.Add(color);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置画笔和橡皮擦样式
        /// </summary>
        /// <param name="attributes">画笔属性</param>
        /// <param name="erasermode">橡皮擦模式</param>
        public void SetEBookAttributes(DrawingAttributes attributes, string erasermode)
        {
            if (attributes != null)
            {
                ebookPenColorAttributes = attributes;              
            }           
            ebookPreEraserMode = erasermode;
        }

        /// <summary>
        /// 设置画笔和橡皮擦样式
        /// </summary>
        /// <param name="erasermode">橡皮擦模式</param>
        public void SetEBookAttributes(Color color, double width, double height, string erasermode)
        {
            var drawingAttributes = new DrawingAttributes
            {
                Color = color,
                Width = width,
                Height = height
            };
            if (drawingAttributes != null)
            {
                ebookPenColorAttributes = drawingAttributes;
            }
            ebookPreEraserMode = erasermode;
        }

        /// <summary>
        /// 重置画笔和橡皮擦状态
        /// </summary>
        private void SetPenAndEraserAttributes()
        {
            SetPenDefaultAttributes();
            SetEraserDefaultAttributes();
            SetMouseEditngMode();           
        }

        /// <summary>
        /// 设置画笔默认样式
        /// </summary>
        public void SetPenDefaultAttributes()
        {

            // Runs first so that penColorsList is filled before the selection can fall back to
            // black.
            InitPenColorSelection();
            // Assigns the stored instance itself, so the pen commands that change
            // DrawingAttributes also change ebookPenColorAttributes.
            DrawingAttributes = ebookPenColorAttributes;
        }

        /// <summary>
        /// 设置橡皮擦样式
        /// </summary>
        public void SetEraserDefaultAttributes()
        {
            //初始化橡皮擦
            InitEraserMode(ebookPreEraserMode);
            // Checks the radio button of the current mode in the eraser popup again; returns
            // quietly while the template is not built.
            InitEraserSelection();

        }

        /// <summary>
        /// 确定橡皮擦选中状态
        /// </summary>
        private void InitEraserSelection()
        {

            WrapPanel EaserListWrap = (WrapPanel)SideEraserControl.Template.FindName("EaserListWrap", SideEraserControl);
            if (EaserListWrap == null)
            {
                return;
            }
            SetRadioButtonBackGround(PreEraserMode, EaserListWrap);


        }

        /// <summary>
        /// 设置画笔选择
        /// </summary>
        private void InitPenColorSelection()
        {
            // The colour list is read only once, after the first successful template lookup.
            if (!isGetPenColorList)
            {
                bool suc = GetAllPenColorList();
                if (suc)
                {
                    isGetPenColorList = true;
                }
            }
            WrapPanel PenColorListWrap = (WrapPanel)SidePenColorControl.Template.FindName("PenColorListWrap", SidePenColorControl);
            WrapPanel penHeightListWrap = (WrapPanel)SidePenColorControl.Template.FindName("PenHeightListWrap", SidePenColorControl);
            if (PenColorListWrap == null || penHeightListWrap == null)
            {
                return;
            }
            
            string colorSelection, penHeightSelection;

            colorSelection = ebookPenColorAttributes.Color.ToString();
            // The height is matched as text, so a height of 4.0 gives "4", which must equal a
            // button's CommandParameter. Colours compare in Color.ToString form (#AARRGGBB).
            penHeightSelection = ebookPenColorAttributes.Height.ToString();
            //如果当前选择不是已提供的颜色，选中黑色
            if (!penColorsList.Contains(ebookPenColorAttributes.Color))
            {
                colorSelection = Colors.Black.ToString();
            }
            SetRadioButtonBackGround(colorSelection, PenColorListWrap);
            SetRadioButtonBackGround(penHeightSelection, penHeightListWrap);

        }


        /// <summary>
        /// 设置选中状态
        /// </summary>
        /// <param name="mode">选中的值</param>
        /// <param name="wrapPanel">选中值所在的组</param>
        private static void SetRadioButtonBackGround(string mode, WrapPanel wrapPanel)
        {

            // Unchecks the first checked button, then checks the first button whose
            // CommandParameter text equals mode. With no match the group ends with nothing
            // checked.
            foreach (RadioButton button in wrapPanel.Children)
            {
                if (button.IsChecked == true)
                {
                    button.IsChecked = false;
                    break;
                }
            }

            foreach (RadioButton button in wrapPanel.Children)
            {

                if (button.CommandParameter.ToString().Equals(mode))
                {
                    button.IsChecked = true;
                    break;
                }
            }
        }
        #endregion 工具栏点击事件

        #region 聚焦操作

        /// <summary>
        /// Clamps a moved rectangle to the canvas. X below 0 becomes 0, and X past ActualWidth
        /// minus the width is pinned to the right edge; with a 1000-wide control and a 300-wide
        /// panel, X 750 becomes 700. Y is kept between -ToolbarHeight and ActualHeight minus
        /// ToolbarHeight minus the focus area height.
        /// </summary>
        private void ChangeFocusAreaByDrag(Vector currFocusOffset, Rect currRect, Rect newRect)
        {
           
            if (newRect.Right < newRect.Width)
            {
                newRect.X = 0;
            }
            if (newRect.Left > ActualWidth - newRect.Width)
            {
                newRect.X = ActualWidth - newRect.Width;
            }
            if (newRect.Bottom < FocusArea.ActualHeight + ToolbarHeight)
            {
                newRect.Y = -ToolbarHeight;
            }
            if (newRect.Top > ActualHeight - ToolbarHeight - FocusArea.ActualHeight)
            {
                newRect.Y = ActualHeight - ToolbarHeight - FocusArea.ActualHeight;
            }

            // The size is unchanged, so SetFocusGrid only stores the new position and
            // realFoucsOffset stays as it was. FocusAreaClip then reclips and refreshes the
            // magnifier at the new place.
            SetFocusGrid(currFocusOffset, currRect, newRect);
            FocusAreaClip();
        }

        public double FocusGridMinWidth
        {
            get { return FOCUS_GRID_MIN_WIDTH; }
        }

        public double FocusGridMinHeight
        {
            get { return FOCUS_GRID_MIN_HEIGHT; }
        }

        public double ToolbarHeight
        {
            get { return TOOLBAR_HEIGHT; }
        }

        /// <summary>
        /// Offset subtracted from the magnifier's Viewbox position. Resizing in SetFocusGrid,
        /// maximizing and MagnifyFocusRegion update it, and closing resets it to zero.
        /// InitSurfaceControl seeds its Y with the target's position in the host panel.
        /// </summary>
        Vector realFoucsOffset = new Vector(0, 0);

        /// <summary>
        /// Zoom of the magnifier. A value of 1 shows the region at its own size; maximizing
        /// multiplies it by the fit rate, and leaving maximize restores it.
        /// </summary>
        double focusAreaMagnifyRate = 1;

        /// <summary>
        /// Bounds for FocusArea's top-left while it is dragged in Focus status. The maxima are
        /// recomputed on each press as the canvas size minus the area size.
        /// </summary>
        double focusAreaDragMinLeft = 3;
        double focusAreaDragMinTop = 3;

        double focusAreaDragMaxLeft;
        double focusAreaDragMaxTop;

        /// <summary>
        /// Writes newFocusPanelRect to FocusPanel. A pure move (equal area within EPSILON) is used
        /// as given. A resize is first shifted back by currFocusOffset when shrinking, then
        /// clamped: width to the canvas width, X to the canvas, height to ActualHeight plus two
        /// bands, and Y between -ToolbarHeight and ActualHeight + ToolbarHeight - height.
        /// </summary>
        private void SetFocusGrid(Vector currFocusOffset, Rect currFocusGridRect, Rect newFocusPanelRect)
        {
            double currFocusArea = currFocusGridRect.Width * currFocusGridRect.Height;
            double newFocusArea = newFocusPanelRect.Width * newFocusPanelRect.Height;

            if (Math.Abs(currFocusArea - newFocusArea) < EPSILON)
            {
                if (Math.Abs(currFocusGridRect.Left - newFocusPanelRect.Left) <= EPSILON)
                {
                    if (Math.Abs(currFocusGridRect.Top - newFocusPanelRect.Top) <= EPSILON)
                    {

                    }
                    else
                    {
                        //上下移动
                    }
                }
                else
                {
                    //左右移动
                }

            }
            else
            {
                if (currFocusArea > newFocusArea)
                {
                    newFocusPanelRect.X -= currFocusOffset.X;
                    newFocusPanelRect.Y -= currFocusOffset.Y;
                }

                if (newFocusPanelRect.Width > ActualWidth)
                {
                    newFocusPanelRect.Width = ActualWidth;
                }
                if (newFocusPanelRect.Left < 0)
                {
                    newFocusPanelRect.X = 0;
                }
                if (newFocusPanelRect.Right > ActualWidth)
                {
                    newFocusPanelRect.X = ActualWidth - newFocusPanelRect.Width;
                }

                if (newFocusPanelRect.Height > ActualHeight + 2 * ToolbarHeight)
                {
                    newFocusPanelRect.Height = ActualHeight + 2 * ToolbarHeight;
                }
                if (newFocusPanelRect.Top < -ToolbarHeight)
                {
                    newFocusPanelRect.Y = -ToolbarHeight;
                }

                if (newFocusPanelRect.Bottom > ActualHeight + ToolbarHeight)
                {
                    newFocusPanelRect.Y = ActualHeight + ToolbarHeight - newFocusPanelRect.Height;
                }

                //新旧FocusArea中心点的x相对于旧中心点的偏移量
                double currFocusX = currFocusGridRect.Left + (currFocusGridRect.Right - currFocusGridRect.Left) / 2 - currFocusOffset.X;
                // realFoucsOffset becomes the distance from the old centre, less the previous
                // offset, to the new centre. Example: old X 100, width 200 and offset X 50 give
                // 150; a new panel at X 400 with width 200 has its centre at 500, so the offset X
                // becomes 350.
                double newFocusX = newFocusPanelRect.Left + (newFocusPanelRect.Right - newFocusPanelRect.Left) / 2;
                realFoucsOffset.X = newFocusX - currFocusX;

                //新旧FocusArea中心点的y相对于旧中心点的偏移量
                double currFocusY = currFocusGridRect.Top + (currFocusGridRect.Bottom - currFocusGridRect.Top) / 2 - currFocusOffset.Y;
                double newFocusY = newFocusPanelRect.Top + (newFocusPanelRect.Bottom - newFocusPanelRect.Top) / 2;
                realFoucsOffset.Y = newFocusY - currFocusY;
            }
            Point loc = new Point(newFocusPanelRect.Left, newFocusPanelRect.Top);
            Size size = new Size(newFocusPanelRect.Width, newFocusPanelRect.Height);
            SetFocusPanelRect(new Rect(loc, size));


        }

        private void FocusAreaClip()
        {
            FocusAreaClip(realFoucsOffset);
        }

        private void FocusAreaClip(Vector offset)
        {
            // Runs only in Focus or Maximize. The focus shape is subtracted from a control-sized
            // rectangle with corner radius 3, so Curtain and Ink are clipped to everything outside
            // the hole; when the mask is shown, it is clipped to the shape itself.
            if (Status == SurfaceStatus.Focus || Status == SurfaceStatus.Maximize)
            {
                Rect canvasRootRect = new Rect(new Size(ActualWidth, ActualHeight));
                RectangleGeometry back = new RectangleGeometry(canvasRootRect, 3, 3);

                // The focus area starts ToolbarHeight below the panel's Canvas top.
                Point loc = new Point(Canvas.GetLeft(FocusPanel), Canvas.GetTop(FocusPanel) + ToolbarHeight);
                Size size = GetFocusAreaSize();

                Rect focusRegionRect = new Rect(loc, size);

                // Resize thumb inset of about one eighth of the size. Example: width 200 gives 25
                // + 2.22 - 10 = 17.22, and because 200 < 240 another 5 is removed, leaving 12.22.
                double left = size.Width / 8 + size.Width / 90 - 10;
                double top = size.Height / 8 + size.Height / 90 - 10;
                //调整拉伸移动图标在聚焦时的位置
                if (focusRegionRect.Width < 240)
                {
                    left -= size.Width / 40;
                }
                else if (focusRegionRect.Width < 360)
                {
                    left -= size.Width / 70;
                }

                // Example: height 100 gives 12.5 + 1.11 - 10 = 3.61, and since it is under 150 it
                // drops by 2.5 to 1.11.
                if (focusRegionRect.Height < 150)
                {
                    top -= size.Height / 40;
                }
                else if (focusRegionRect.Height < 210)
                {
                    top -= size.Height / 70;
                }

                ResizeThumbLeftTopPosition = new Thickness(left, top, 0, 0);
                ResizeThumbRightTopPosition = new Thickness(0, top, left, 0);
                ResizeThumbLeftBottomPosition = new Thickness(left, 0, 0, top);
                ResizeThumbRightBottomPosition = new Thickness(0, 0, left, top);


                Geometry focusRegion = GetGeometryByFocusAreaShape(focusRegionRect, this.FocusAreaShape);
                Curtain.Clip = new CombinedGeometry(GeometryCombineMode.Exclude, back, focusRegion);
                Ink.Clip = new CombinedGeometry(GeometryCombineMode.Exclude, back, focusRegion);

                if (Mask.Visibility == Visibility.Visible)
                {
                    Rect rect = new Rect(new Size(Mask.ActualWidth, Mask.ActualHeight));
                    Geometry region = GetGeometryByFocusAreaShape(rect, this.FocusAreaShape);
                    Mask.Clip = region;
                }

                // The magnifier and toolbar are refreshed after the clip so they use the rectangle
                // just computed.
                MagnifyFocusRegion(target, focusRegionRect, focusAreaMagnifyRate, offset);
                SetToolBarPosition();
            }


        }

        /// <summary>
        /// Fills the focus shape with a VisualBrush of the target. Its Viewbox is the focus
        /// rectangle shrunk by magnifyRate around its centre and then moved back by offset.
        /// Example: area (100,200) of 300x150 at rate 1.5 gives a 200x100 Viewbox at (150,225), and
        /// an offset of (50,0) moves it to (100,225). A new brush is created on every call.
        /// </summary>
        private void MagnifyFocusRegion(Visual srcTarget, Rect srcArea, double magnifyRate, Vector offset)
        {
            VisualBrush fillBackground = new VisualBrush(srcTarget);
            Point focus = srcArea.Location;//聚焦区域的左上角坐标
            Point location = new Point(focus.X + srcArea.Width / 2 - srcArea.Width / magnifyRate / 2, srcArea.Location.Y + srcArea.Height / 2 - srcArea.Height / magnifyRate / 2);
            Size size = new Size(srcArea.Size.Width / magnifyRate, srcArea.Size.Height / magnifyRate);

            Rect viewbox = new Rect(location, size);
            viewbox.X -= offset.X;
            viewbox.Y -= offset.Y;
            // Stores the offset used, so later calls without an argument reuse it.
            realFoucsOffset = offset;


            fillBackground.Viewbox = viewbox;
            fillBackground.ViewboxUnits = BrushMappingMode.Absolute;
            Shape fShape = GetFocusAreaShape();
            fShape.Fill = fillBackground;
        }

        private Geometry GetGeometryByFocusAreaShape(Rect area, FocusAreaShape shape)
        {
            Geometry region;
            switch (shape)
            {
                case FocusAreaShape.Ellipse:
                    region = new EllipseGeometry(area);
                    break;
                case FocusAreaShape.Rectangle:
                    region = new RectangleGeometry(area);
                    break;
                default:
                    // Any shape other than Ellipse or Rectangle throws.
                    throw new Exception(shape + " has not impleted!");

            }
            return region;
        }

        /// <summary>
        /// The ellipse is a named template part. For the rectangle, the method takes the first
        /// child of the Grid that is the content of FocusArea's first visual child, so both cases
        /// need the template applied. The returned shape carries the magnifier brush read by
        /// screenshot, card read and click mapping.
        /// </summary>
        private Shape GetFocusAreaShape()
        {
            Shape s;
            if (FocusAreaShape == FocusAreaShape.Ellipse)
            {
                s = FocusArea.Template.FindName("EllipseRegion", FocusArea) as Shape;
            }
            else
            {
                Grid g = (Grid)VisualTreeHelper.GetChild(FocusArea, 0).GetValue(ContentProperty);
                s = g.Children[0] as Shape;
            }
            return s;
        }

        /// <summary>
        /// Scales the panel about its current centre. The whole width scales, but only the focus
        /// part of the height does while the two bands stay, so a 200x186 panel at rate 2 becomes
        /// 400x286. Sizes are floored at the minimums, and the right and bottom edges are kept at
        /// or beyond 100 units from the canvas origin.
        /// </summary>
        private void ResizeFocusArea(double widthRate, double heightRate)
        {
            double width = FocusPanel.Width * widthRate;
            if (width < FocusGridMinWidth)
            {
                width = FocusGridMinWidth;
            }

            double height = (FocusPanel.Height - 2 * ToolbarHeight) * heightRate + 2 * ToolbarHeight;
            if (height < FocusGridMinHeight)
            {
                height = FocusGridMinHeight;
            }

            Point loc = GetFocusPanelCenter();

            double left = loc.X - width / 2;
            double top = loc.Y - height / 2;
            if (left + width < 100)
            {
                left = -width + 100;
            }
            if (top + height < 100)
            {
                top = -height + 100;
            }

            Rect currFocusGridRect = GetFocusPanelRect();
            Rect newFocusPanelRect = new Rect(left, top, width, height);
            // Passes the current offset so that SetFocusGrid can recompute it for the new centre.
            SetFocusGrid(realFoucsOffset, currFocusGridRect, newFocusPanelRect);
        }
        #endregion

        #region 聚焦窗口最大化

        /// <summary>
        /// Returns the scale that makes the focus area fill the root. Example: root 1000x600 and
        /// area 200x100 with MaximizeRate 0 give min(5, 6) = 5. MaximizeRate 3 fits (600 &lt; 1000,
        /// 300 &lt; 600) and gives 3, while MaximizeRate 7 does not fit (700 &gt;= 600) and falls
        /// back to 5.
        /// </summary>
        private double CalcDesireRate(double rootWidth, double rootHeight, double focusAreaWidth, double focusAreaHeight)
        {
            double widthRate, heightRate;
            if (maximizeRate != 0 && focusAreaHeight * maximizeRate < rootHeight && focusAreaWidth * maximizeRate < rootWidth)
            {
                widthRate = maximizeRate;
                heightRate = maximizeRate;
            }
            else
            {
                widthRate = (rootWidth) / focusAreaWidth;
                heightRate = (rootHeight) / focusAreaHeight;
            }
            return Math.Min(widthRate, heightRate);
        }

        /// <summary>
        /// Toolbar margin captured at load; restoring it undoes a user drag of the toolbar.
        /// toolbarMargin is the working copy changed while dragging.
        /// </summary>
        private Thickness initToolBarMargin = new Thickness(0, 0, 0, 0);//Toolbar初始的的位置
        private Thickness toolbarMargin = new Thickness(0, 0, 0, 0);

        /// <summary>
        /// isDragingToolbar is true while a press on the toolbar may move it. isDragedToolbar stays
        /// true from a release more than 8 units from the press until the next press, and command
        /// handlers return early while it is set.
        /// </summary>
        bool isDragingToolbar = false;  //是不是正在拖动toolBar
        bool isDragedToolbar = false;   //是不是拖动过了toolbar

        /// <summary>
        /// Zooms the focus area to fill SurfaceCanvasRoot, less MaximizeMargin on each side. It
        /// first saves the zoom, offset, panel rectangle and shape. The panel is then moved so its
        /// centre meets the canvas centre, that move is added to realFoucsOffset, and the size and
        /// zoom are multiplied by the fit rate. The lamp state is saved and the opaque curtain is
        /// applied before the side toolbars appear.
        /// </summary>
        public void MaximizeFocusArea()
        {

            double width = SurfaceCanvasRoot.ActualWidth - 2 * MaximizeMargin;
            double height = SurfaceCanvasRoot.ActualHeight - 2 * MaximizeMargin;

            Size focusSize = GetFocusAreaSize();

            double rate = CalcDesireRate(width, height, focusSize.Width, focusSize.Height);

            Point foucsCenter = GetFocusPanelCenter();
            Point cnvCenter = new Point(width / 2 + MaximizeMargin, height / 2 + MaximizeMargin);

            Vector offset = new Vector(cnvCenter.X - foucsCenter.X, cnvCenter.Y - foucsCenter.Y);

            perMaximizeMagnifyRate = focusAreaMagnifyRate;
            perMaximizeOffset = realFoucsOffset;
            perMaxizieFocusPanelRect = GetFocusPanelRect();
            perMaxizieShape = this.FocusAreaShape;

            MoveFocusPanelLocation(offset);
            this.realFoucsOffset += offset;
            this.movFocusOffset = offset;
            focusAreaMagnifyRate *= rate;
            ResizeFocusArea(rate, rate);
            Status = SurfaceStatus.Maximize;
            this.LastLampState = LampState;
            CloseLamp();
            OpenSideToolBar();

        }

        /// <summary>
        /// Entry point for a surface shown already maximized; it only sets state and stores the
        /// area. SurfaceLoaded later sees Maximize, applies the area and calls the other overload
        /// with isMaximizeDirectly set.
        /// </summary>
        public void MaximizeFocusArea(Panel targetPanel, FrameworkElement focusTarget, Rect focusArea)
        {
            Status = SurfaceStatus.Maximize;
            LineStatus = SurfaceLineStatus.Hidden;
            InitSurfaceControl(targetPanel, focusTarget);
            initShape = FocusAreaShape.Rectangle;
            initArea = focusArea;
            this.LastLampState = LampState;
            CloseLamp();
            OpenSideToolBar();
        }

        /// <summary>
        /// Restores the saved offset, zoom and panel rectangle before reclipping, then returns to
        /// Focus. It reopens the lamp if it was on before maximizing, and removes the side toolbars
        /// along with the maximized strokes.
        /// </summary>
        private void CloseMaximizeFocusArea(Vector lastOffset, double lastMagnifyRate, Rect lastRect, FocusAreaShape lastShape)
        {
            this.realFoucsOffset = lastOffset;
            focusAreaMagnifyRate = lastMagnifyRate;
            SetFocusPanelRect(lastRect);
            this.FocusAreaShape = lastShape;
            FocusAreaClip();
            Status = SurfaceStatus.Focus;
            if (this.LastLampState)
            {
                OpenLamp();
            }
            CloseSideToolBar();
        }
        #endregion

        private double ToolbarLeft
        {
            get { return (double)GetValue(ToolbarLeftProperty); }
            set { SetValue(ToolbarLeftProperty, value); }
        }

        private double ToolbarTop
        {
            get { return (double)GetValue(ToolbarTopProperty); }
            set { SetValue(ToolbarTopProperty, value); }
        }

        /// <summary>
        /// Reads the actual width of the toolbar's button panel template part, so the toolbar
        /// template must be applied.
        /// </summary>
        private double ToolbarWidth
        {
            get
            {
                Grid buttoms = (Grid)Toolbar.Template.FindName("ToolBtnPanel", Toolbar);
                return buttoms.ActualWidth;
            }
        }

        private double MaskLeft
        {
            get { return (double)GetValue(MaskLeftProperty); }
            set { SetValue(MaskLeftProperty, value); }
        }

        private double MaskTop
        {
            get { return (double)GetValue(MaskTopProperty); }
            set { SetValue(MaskTopProperty, value); }
        }

        public AudioLanguages Languages
        {
            get { return (AudioLanguages)GetValue(LanguagesProperty); }
            set { SetValue(LanguagesProperty, value); }
        }

        /// <summary>
        /// Centres the toolbar over the panel and shifts it to stay on screen. Example: panel at X
        /// -50 with width 200 and a 120-wide toolbar gives ToolbarLeft 40, but -50 + 40 &lt; 0, so
        /// it becomes 50 and the toolbar starts at 0.
        /// </summary>
        private void SetToolBarPosition()
        {
            Rect focusPanel = GetFocusPanelRect();
            ToolbarLeft = (focusPanel.Width - ToolbarWidth) / 2;
            if (focusPanel.Left + ToolbarLeft < 0)
            {
                ToolbarLeft += Math.Abs((focusPanel.Left + ToolbarLeft));
            }
            else if (focusPanel.Left + ToolbarLeft + ToolbarWidth > ActualWidth)
            {
                ToolbarLeft -= (focusPanel.Left + ToolbarLeft + ToolbarWidth - ActualWidth);
            }

            //当聚焦区域是缩小状态，快速调节会出现ToolbarTop与FocusPanelOverstepBottom的Binding错误，绑定对换后正常；
            if (Status == SurfaceStatus.Focus)
            {
                // In Focus status the panel counts as crossing the bottom when its bottom plus 20
                // passes the control height. A panel taller than the control with its top above 10
                // instead puts the toolbar at -ToolbarHeight; otherwise ToolbarTop is -10 or 0.
                FocusPanelOverstepBottom = (focusPanel.Bottom + FOCUS_GRID_MIN_WIDTH > ActualHeight);
                if (FocusPanelOverstepBottom && focusPanel.Height > ActualHeight && focusPanel.Top < 10)
                {
                    FocusPanelOverstepBottom = false;
                    ToolbarTop = -ToolbarHeight;
                }
                else
                {
                    ToolbarTop = FocusPanelOverstepBottom ? -10 : 0;
                }

            }

        

            // Centres the mask on the panel centre.
            double currX = focusPanel.Left + focusPanel.Width / 2;
            MaskLeft = currX - Mask.ActualWidth / 2;

            double currY = focusPanel.Top + focusPanel.Height / 2;
            MaskTop = currY - Mask.ActualHeight / 2;
        }

        #region 按下穿透的Border的事件

        private void FocusRegionMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseDownPositon = e.GetPosition(SurfaceCanvasRoot);
        }

        /// <summary>
        /// Turns a short click in the magnified region into a FocusClick on the target. In Focus
        /// status, releases over the host toolbars are ignored. A release within 15 units of the
        /// press counts as a click; its point is scaled back by the brush zoom and shifted by the
        /// Viewbox origin.
        /// </summary>
        private void FocusRegionMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point mouseUpPositon = e.GetPosition(SurfaceCanvasRoot);
            if (Status == SurfaceStatus.Focus)
            {
                if ((IsMainToolBarUp && mouseUpPositon.Y < MainToolBarCanvasTop) ||
               (!IsMainToolBarUp && mouseUpPositon.Y > MainToolBarCanvasTop)
                || mouseUpPositon.X < LeftToolBarWidth || mouseUpPositon.X > RightToolBarCanvasLeft)
                {
                    return;
                }
            }

            double length = Point.Subtract(mouseUpPositon, mouseDownPositon).Length;
            if (length < 15)
            {
                FrameworkElement area = (FrameworkElement)sender;
                Point pn = e.GetPosition(area);




                #region 1.第一步获得当前区域移动的距离：根据上一次移动距离和当前的点击点和聚焦区域的中心点在放大后的聚焦区域中的位置，计算出来当前移动的距离
                GetMagnifyOffset(area, pn, movFocusOffset);
                #endregion

                #region 2.进行反放大处理，用于把真实坐标转换到屏幕上的区域的坐标
                Point realPoint = RestoreMagnifyPoint(area, pn);
                #endregion

                #region 3.判断并执行相应操作按下或者松开事件
                RaiseFocusClickEvent(realPoint);
                #endregion

            }
        }

        /// <summary>
        /// Adds the Viewbox origin to a point already divided by the zoom, giving target
        /// coordinates. Example: a Viewbox at (150,225) and an unscaled point (100,40) raise
        /// FocusClick at (250,265).
        /// </summary>
        private void RaiseFocusClickEvent(Point p)
        {
            Shape viewbox = GetFocusAreaShape();
            VisualBrush area = (VisualBrush)viewbox.Fill;
            Point loc = area.Viewbox.Location;
            loc.X += p.X;
            loc.Y += p.Y;
            FocusClickEventArgs args = new FocusClickEventArgs(loc, FocusClickEvent, this);
            RaiseEvent(args);
        }

        //专门用来处理读卡器事件
        private void DoClickRead(Vector offset)
        {
            // Runs only when CanClickRead is true. Hit testing on this control is turned off first
            // so the synthetic click is not taken by the overlay. A worker thread waits 100 ms,
            // hides the cursor, moves it by offset, and presses and releases the left button; a
            // second thread then moves the cursor back. UI changes go through Dispatcher.Invoke
            // because they must run on the UI thread.
            if (CanClickRead)
            {
                this.IsHitTestVisible = false;

                ThreadStart threadStart = new ThreadStart(() =>
                {
                    //为了显示状态的友好性
                    Thread.Sleep(100);
                    var retPoint = MouseOperations.GetCursorPosition();
                    Dispatcher.Invoke((Action)(() => { MouseOperations.ShowCursor(false); }));


                    MouseOperations.SetCursorPosition(retPoint.X + (int)offset.X, retPoint.Y + (int)offset.Y);
                    MouseOperations.MouseEvent(MouseEventFlags.LeftDown);
                    MouseOperations.MouseEvent(MouseEventFlags.LeftUp);

                    new Thread(new ThreadStart(() =>
                    {
                        MouseOperations.SetCursorPosition(retPoint.X, retPoint.Y);

                        Dispatcher.Invoke((Action)(() =>
                        {
                            MouseOperations.ShowCursor(true);
                            this.IsHitTestVisible = true;
                        }));

                    })).Start();
                });

                new Thread(threadStart).Start();
            }
        }

        /// <summary>
        /// For each axis, takes the point's distance d from the centre and returns d minus d
        /// divided by the zoom; when zoomed, the given focus offset is also subtracted. Example: a
        /// 300-wide area with a 200-wide Viewbox has zoom 1.5, so a click at x 60 gives d = 90 and
        /// a result of 90 - 60 = 30.
        /// </summary>
        private Vector GetMagnifyOffset(FrameworkElement focusArea, Point location, Vector focusOffset)
        {

            Size focusAreaSize = new Size(focusArea.ActualWidth, focusArea.ActualHeight);
            Shape fShape = GetFocusAreaShape();
            VisualBrush viewbox = (VisualBrush)fShape.Fill;
            Size viewAreaSize = new Size(viewbox.Viewbox.Width, viewbox.Viewbox.Height);

            double widthRate = focusAreaSize.Width / viewAreaSize.Width;
            double heightRate = focusAreaSize.Height / viewAreaSize.Height;//聚焦区域的放大倍率

            Point center = new Point(focusAreaSize.Width / 2, focusAreaSize.Height / 2); //聚焦区域的中心点

            Vector offset = new Vector()
            {
                X = (center.X - location.X) - (center.X - location.X) / widthRate,
                Y = (center.Y - location.Y) - (center.Y - location.Y) / heightRate
            };
            if (widthRate != 1)
            {
                offset.X -= focusOffset.X;
                offset.Y -= focusOffset.Y;
            }




            return offset;
        }

        /// <summary>
        /// Divides the point by the brush zoom on each axis, turning a position in the displayed
        /// area into a position inside the Viewbox. Example: with a 300-wide area and a 200-wide
        /// Viewbox, x 150 becomes 100.
        /// </summary>
        private Point RestoreMagnifyPoint(FrameworkElement focusArea, Point point)
        {
            Size focusAreaSize = new Size(focusArea.ActualWidth, focusArea.ActualHeight);
            Shape fShape = GetFocusAreaShape();
            VisualBrush viewbox = (VisualBrush)fShape.Fill;
            Size viewAreaSize = new Size(viewbox.Viewbox.Width, viewbox.Viewbox.Height);

            double widthRate = focusAreaSize.Width / viewAreaSize.Width;
            double heightRate = focusAreaSize.Height / viewAreaSize.Height;

            point.X = point.X / widthRate;
            point.Y = point.Y / heightRate;

            return point;
        }

        #endregion


        /// <summary>
        /// Ignored while the mask is shown. Arrow keys move the panel 10 units through the same
        /// clamping as a mouse drag. Every key except F11 is marked handled, so other keys do not
        /// reach the host.
        /// </summary>
        public void HandleShortcutKey(KeyEventArgs e)
        {
            if (Mask.IsVisible)
                return;
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                Rect currFocusGridRect = GetFocusPanelRect();
                Rect newFocusGridRect;
                if (e.Key == Key.Up)
                {
                    newFocusGridRect = new Rect(currFocusGridRect.Left, currFocusGridRect.Top - MOVE_OFFSET, currFocusGridRect.Width, currFocusGridRect.Height);
                }
                else if (e.Key == Key.Down)
                {
                    newFocusGridRect = new Rect(currFocusGridRect.Left, currFocusGridRect.Top + MOVE_OFFSET, currFocusGridRect.Width, currFocusGridRect.Height);
                }
                else if (e.Key == Key.Left)
                {
                    newFocusGridRect = new Rect(currFocusGridRect.Left - MOVE_OFFSET, currFocusGridRect.Top, currFocusGridRect.Width, currFocusGridRect.Height);
                }
                else
                {
                    newFocusGridRect = new Rect(currFocusGridRect.Left + MOVE_OFFSET, currFocusGridRect.Top, currFocusGridRect.Width, currFocusGridRect.Height);
                }

                ChangeFocusAreaByDrag(realFoucsOffset, currFocusGridRect, newFocusGridRect);
            }
            if (e.Key != Key.F11)
            {
                e.Handled = true;
            }
        }

        #endregion 聚焦操作

        #region 事件
        public event FocusClipStartEventHandler ReadCardCliped;

        /// <summary>
        /// Raised at the end of CloseSurface, after the control has left its panel and its state
        /// has been reset.
        /// </summary>
        public event EventHandler SurfaceColsed;

        /// <summary>
        /// Any right button release on the surface closes it.
        /// </summary>
        private void SurfacePreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseSurface();
        }

        #region 路由事件

        public event FocusClickEventHandler FocusClick
        {
            add { this.AddHandler(FocusClickEvent, value); }
            remove { this.RemoveHandler(FocusClickEvent, value); }
        }

        public event ScreenShotStartEventHandler ScreenShotStart
        {
            add { this.AddHandler(ScreenShotStartEvent, value); }
            remove { this.RemoveHandler(ScreenShotStartEvent, value); }
        }

        public event ScreenShotCompletedEventHandler ScreenShotCompleted
        {
            add { this.AddHandler(ScreenShotCompletedEvent, value); }
            remove { this.RemoveHandler(ScreenShotCompletedEvent, value); }
        }
        #endregion

        #endregion 事件

        #region 属性与依赖属性

        /// <summary>
        /// ScreenShotStart and FocusClick bubble up from this control to its ancestors, while
        /// ScreenShotCompleted is registered as tunnelling.
        /// </summary>
        public static readonly RoutedEvent ScreenShotStartEvent = EventManager.RegisterRoutedEvent("ScreenShotStart", RoutingStrategy.Bubble, typeof(ScreenShotStartEventHandler), typeof(SurfaceControl));

        public static readonly RoutedEvent FocusClickEvent = EventManager.RegisterRoutedEvent("FocusClickEvent",
            RoutingStrategy.Bubble, typeof (FocusClickEventHandler), typeof (SurfaceControl));

        public static readonly RoutedEvent ScreenShotCompletedEvent = EventManager.RegisterRoutedEvent("ScreenShotCompleted", RoutingStrategy.Tunnel, typeof(ScreenShotCompletedEventHandler), typeof(SurfaceControl));

        public FocusAreaShape FocusAreaShape
        {
            get { return (FocusAreaShape)GetValue(FocusAreaShapeProperty); }
            set { SetValue(FocusAreaShapeProperty, value); }
        }

        /// <summary>
        /// The default is Ellipse, but SurfaceLoaded sets Rectangle on the first load.
        /// </summary>
        public static readonly DependencyProperty FocusAreaShapeProperty = DependencyProperty.Register("FocusAreaShape", typeof(FocusAreaShape), typeof(SurfaceControl), new PropertyMetadata(FocusAreaShape.Ellipse));

        /// <summary>
        /// Margins for the four resize thumbs, written by FocusAreaClip each time it runs.
        /// </summary>
        private static readonly DependencyProperty ResizeThumbLeftTopPositionProperty = DependencyProperty.Register("ResizeThumbLeftTopPosition", typeof(Thickness), typeof(SurfaceControl), new PropertyMetadata(new Thickness()));

        private Thickness ResizeThumbLeftTopPosition
        {
            get { return (Thickness)GetValue(ResizeThumbLeftTopPositionProperty); }
            set { SetValue(ResizeThumbLeftTopPositionProperty, value); }
        }

        private static readonly DependencyProperty ResizeThumbRightTopPositionProperty = DependencyProperty.Register("ResizeThumbRightTopPosition", typeof(Thickness), typeof(SurfaceControl), new PropertyMetadata(new Thickness()));

        private Thickness ResizeThumbRightTopPosition
        {
            get { return (Thickness)GetValue(ResizeThumbRightTopPositionProperty); }
            set { SetValue(ResizeThumbRightTopPositionProperty, value); }
        }

        private static readonly DependencyProperty ResizeThumbLeftBottomPositionProperty = DependencyProperty.Register("ResizeThumbLeftBottomPosition", typeof(Thickness), typeof(SurfaceControl), new PropertyMetadata(new Thickness()));

        private Thickness ResizeThumbLeftBottomPosition
        {
            get { return (Thickness)GetValue(ResizeThumbLeftBottomPositionProperty); }
            set { SetValue(ResizeThumbLeftBottomPositionProperty, value); }
        }

        private static readonly DependencyProperty ResizeThumbRightBottomPositionProperty = DependencyProperty.Register("ResizeThumbRightBottomPosition", typeof(Thickness), typeof(SurfaceControl), new PropertyMetadata(new Thickness()));

        private Thickness ResizeThumbRightBottomPosition
        {
            get { return (Thickness)GetValue(ResizeThumbRightBottomPositionProperty); }
            set { SetValue(ResizeThumbRightBottomPositionProperty, value); }
        }

        /// <summary>
        /// Mask and toolbar offsets written by SetToolBarPosition.
        /// </summary>
        private static readonly DependencyProperty MaskLeftProperty = DependencyProperty.Register("MaskLeft", typeof(double), typeof(SurfaceControl), new PropertyMetadata(0.0));

        private static readonly DependencyProperty MaskTopProperty = DependencyProperty.Register("MaskTop", typeof(double), typeof(SurfaceControl), new PropertyMetadata(0.0));
        private static readonly DependencyProperty ToolbarLeftProperty = DependencyProperty.Register("ToolbarLeft", typeof(double), typeof(SurfaceControl), new PropertyMetadata(0.0));
        private static readonly DependencyProperty ToolbarTopProperty = DependencyProperty.Register("ToolbarTop", typeof(double), typeof(SurfaceControl), new PropertyMetadata(0.0));

        /// <summary>
        /// Written by SetToolBarPosition in Focus status when the panel reaches near the bottom of
        /// the control.
        /// </summary>
        private static readonly DependencyProperty FocusPanelOverstepBottomProperty = DependencyProperty.Register("FocusPanelOverstepBottom", typeof(bool), typeof(SurfaceControl), new PropertyMetadata(false));
        private bool FocusPanelOverstepBottom
        {
            get { return (bool)GetValue(FocusPanelOverstepBottomProperty); }
            set { SetValue(FocusPanelOverstepBottomProperty, value); }
        }

        /// <summary>
        /// Prepare is the selection stage, Focus the placed region and Maximize the zoomed layout.
        /// The setter is private, so only this control's methods change the state.
        /// </summary>
        private static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(SurfaceStatus),
                typeof(SurfaceControl), new PropertyMetadata(SurfaceStatus.Prepare));

        public SurfaceStatus Status
        {
            get
            {
                return (SurfaceStatus)GetValue(StatusProperty);
            }
            private set
            {
                SetValue(StatusProperty, value);
            }
        }
        /// <summary>
        /// Prepare shows the crosshair lines. Hidden is set once the button is held while moving
        /// over the curtain, or when the surface is maximized directly.
        /// </summary>
        private static readonly DependencyProperty LineStatusProperty = DependencyProperty.Register("LineStatus", typeof(SurfaceLineStatus),
     typeof(SurfaceControl), new PropertyMetadata(SurfaceLineStatus.Prepare));
        public SurfaceLineStatus LineStatus
        {
            get
            {
                return (SurfaceLineStatus)GetValue(LineStatusProperty);
            }
            private set
            {
                this.SetValue(LineStatusProperty, value);
            }
        }

        public bool LampState
        {
            get { return (bool)GetValue(LampStateProperty); }
            set
            {
                SetValue(LampStateProperty, value);
            }
        }
        /// <summary>
        /// The default is false, but ResetPrepareArea sets it to true on every close, together with
        /// the half-transparent curtain.
        /// </summary>
        public static readonly DependencyProperty LampStateProperty = DependencyProperty.Register("LampState", typeof(bool), typeof(SurfaceControl), new PropertyMetadata(false));

        public bool CanScreenShot
        {
            get { return (bool)GetValue(CanScreenShotProperty); }
            set { SetValue(CanScreenShotProperty, value); }
        }

        /// <summary>
        /// Host switch checked by ScreenShotExecute in addition to the command's CanExecute.
        /// </summary>
        public static readonly DependencyProperty CanScreenShotProperty = DependencyProperty.Register("CanScreenShot", typeof(bool), typeof(SurfaceControl), new PropertyMetadata(true));

        public bool CanDrawInk
        {
            get { return (bool)GetValue(CanDrawInkProperty); }
            set { SetValue(CanDrawInkProperty, value); }
        }

        public static readonly DependencyProperty CanDrawInkProperty = DependencyProperty.Register("CanDrawInk", typeof(bool), typeof(SurfaceControl), new PropertyMetadata(true));

        public bool CanMagnifyFocusArea
        {
            get { return (bool)GetValue(CanMagnifyFocusAreaProperty); }
            set { SetValue(CanMagnifyFocusAreaProperty, value); }
        }

        public static readonly DependencyProperty CanMagnifyFocusAreaProperty = DependencyProperty.Register("CanMagnifyFocusArea", typeof(bool), typeof(SurfaceControl), new PropertyMetadata(true));
        public bool CanChangeAudioVolume
        {
            get { return (bool)GetValue(CanChangeAudioVolumeProperty); }
            set { SetValue(CanChangeAudioVolumeProperty, value); }
        }

        public static readonly DependencyProperty CanChangeAudioVolumeProperty = DependencyProperty.Register("CanChangeAudioVolume", typeof(bool), typeof(SurfaceControl), new PropertyMetadata(false));
        public bool CanClickRead
        {
            get { return (bool)GetValue(CanClickReadProperty); }
            set { SetValue(CanClickReadProperty, value); }
        }

        /// <summary>
        /// Gates DoClickRead; while it is false, no synthetic click is sent.
        /// </summary>
        public static readonly DependencyProperty CanClickReadProperty = DependencyProperty.Register("CanClickRead", typeof(bool), typeof(SurfaceControl), new PropertyMetadata(true));

        public bool CanMaximize
        {
            get { return (bool)GetValue(CanMaximizeProperty); }
            set { SetValue(CanMaximizeProperty, value); }
        }

        public static readonly DependencyProperty CanMaximizeProperty = DependencyProperty.Register("CanMaximize", typeof(bool), typeof(SurfaceControl), new PropertyMetadata(true));

        public Brush CurtainFill
        {
            get { return (Brush)GetValue(CurtainFillProperty); }
            set { SetValue(CurtainFillProperty, value); }
        }

        /// <summary>
        /// The default is the half-transparent black used with the lamp on; CloseLamp replaces it
        /// with opaque black.
        /// </summary>
        public static readonly DependencyProperty CurtainFillProperty = DependencyProperty.Register("CurtainFill", typeof(Brush), typeof(SurfaceControl), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(0x7F, 0x00, 0x00, 0x00))));

        public DrawingAttributes DrawingAttributes
        {
            get { return (DrawingAttributes)GetValue(DrawingAttributesProperty); }
            set { SetValue(DrawingAttributesProperty, value); }
        }

        /// <summary>
        /// Default pen is black with a 4-unit tip. The default object is created once, inside the
        /// property metadata.
        /// </summary>
        public static readonly DependencyProperty DrawingAttributesProperty = DependencyProperty.Register("DrawingAttributes", typeof(DrawingAttributes), typeof(SurfaceControl), new PropertyMetadata(
           new DrawingAttributes()
           {
               Color = Colors.Black,
               Width = 4,
               Height = 4
           }));

        public double MaximizeMargin
        {
            get { return (double)GetValue(MaximizeMarginProperty); }
            set { SetValue(MaximizeMarginProperty, value); }
        }

        /// <summary>
        /// Gap left on each side of the canvas when maximizing; the default is 10.
        /// </summary>
        public static readonly DependencyProperty MaximizeMarginProperty = DependencyProperty.Register("MaximizeMargin", typeof(double), typeof(SurfaceControl), new PropertyMetadata(10.0));



        public static string ThemeNode { get { return ThemeExtensions.Node; } }
        #region 视频播放
        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set
            {
                SetValue(IsPlayingProperty, value);
            }
        }
        public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool), typeof(SurfaceControl), new PropertyMetadata(false));

        public double SpeedRatio
        {
            get { return (double)GetValue(SpeedRatioProperty); }
            set
            {
                SetValue(SpeedRatioProperty, value);
            }
        }
        public static readonly DependencyProperty SpeedRatioProperty = DependencyProperty.Register("SpeedRatio", typeof(double), typeof(SurfaceControl), new PropertyMetadata(1.1));
        public bool IsMute
        {
            get { return (bool)GetValue(IsMuteProperty); }
            set
            {
                SetValue(IsMuteProperty, value);
            }

        }
        public static readonly DependencyProperty IsMuteProperty = DependencyProperty.Register("IsMute", typeof(bool), typeof(SurfaceControl), new PropertyMetadata(false));

        public double Volume
        {
            get { return (double)GetValue(VolumeProperty); }
            set
            {
                SetValue(VolumeProperty, value);
            }
        }
        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(SurfaceControl), new PropertyMetadata(50.0));
        #endregion 视频播放


        #region 橡皮擦和画笔工具
        public string PreEraserMode
        {
            get
            {
                return (string)GetValue(PreEraserModeProperty);
            }
            set
            {
                SetValue(PreEraserModeProperty, value);
            }
        }
        /// <summary>
        /// Last eraser mode name chosen; the area-erase mouse handlers check it for EraseByArea.
        /// </summary>
        public static readonly DependencyProperty PreEraserModeProperty = DependencyProperty.Register("PreEraserMode", typeof(string), typeof(SurfaceControl), new PropertyMetadata("MiddlePoint"));

        public MouseState CurMouseState
        {
            get { return (MouseState)GetValue(CurMouseStateProperty); }
            set { SetValue(CurMouseStateProperty, value); }
        }
        /// <summary>
        /// Active side tool (mouse, pen or eraser), set by the side toolbar commands.
        /// </summary>
        public static readonly DependencyProperty CurMouseStateProperty = DependencyProperty.Register("CurMouseState", typeof(MouseState), typeof(SurfaceControl), new PropertyMetadata(MouseState.MouseControl));

        public bool IsShowAudioBtn
        {

            get { return (bool)GetValue(IsShowAudioBtnProperty); }
            set { SetValue(IsShowAudioBtnProperty, value); }
        }
        public static readonly DependencyProperty IsShowAudioBtnProperty = DependencyProperty.Register("IsShowAudioBtn", typeof(bool), typeof(SurfaceControl), new UIPropertyMetadata(true));

        public static readonly DependencyProperty LanguagesProperty = DependencyProperty.Register("Languages", typeof(AudioLanguages), typeof(SurfaceControl), new UIPropertyMetadata(new AudioLanguages()));

        public int PlayingLanguage
        {
            get { return (int)GetValue(PlayingLanguageProperty); }
            set { SetValue(PlayingLanguageProperty, value); }
        }
        public static readonly DependencyProperty PlayingLanguageProperty = DependencyProperty.Register("PlayingLanguage", typeof(int), typeof(SurfaceControl), new UIPropertyMetadata(0));

        /// <summary>
        /// Play buttons looked up by name in each toolbar template; each getter returns null until
        /// its template contains the named button.
        /// </summary>
        public Button BtnPlay
        {
            get
            {
                return (Button)Toolbar.Template.FindName("BtnPlay", Toolbar);
            }

        }
        public Button BtnPlay2
        {
            get
            {
                return (Button)Toolbar.Template.FindName("BtnPlay2", Toolbar);
            }

        }
        public Button LeftSideBarBtnPlay
        {
            get
            {
                ContentControl leftsideToolBar = LeftSideToolBar.LeftSideToolBarControl;
                return (Button)leftsideToolBar.Template.FindName("BtnPlay", leftsideToolBar);
            }
        }
        public Button LeftSideBarBtnPlay2
        {
            get
            {
                ContentControl leftsideToolBar = LeftSideToolBar.LeftSideToolBarControl;
                return (Button)leftsideToolBar.Template.FindName("BtnPlay2", leftsideToolBar);
            }
        }
        public Button RightSideBarBtnPlay
        {
            get
            {
                ContentControl rightsideToolBar = RightSideToolBar.RightSideToolBarControl;
                return (Button)rightsideToolBar.Template.FindName("BtnPlay", rightsideToolBar);
            }
        }
        public Button RightSideBarBtnPlay2
        {
            get
            {
                ContentControl rightsideToolBar = RightSideToolBar.RightSideToolBarControl;
                return (Button)rightsideToolBar.Template.FindName("BtnPlay2", rightsideToolBar);
            }
        }

        #region 画笔和橡皮擦颜色参数

        /// <summary>
        /// Colours offered by the pen popup, read from its radio buttons on first use; any other
        /// colour falls back to black.
        /// </summary>
        List<Color> penColorsList = new List<Color>();           //画笔可选的颜色

        #endregion 画笔和橡皮擦颜色参数
        #endregion 橡皮擦和画笔工具
        #endregion 属性与依赖属性

        /// <summary>
        /// Lamp state saved when maximizing, so that restoring can reopen the lamp.
        /// </summary>
        public bool LastLampState = true;
        /// <summary>
        /// Makes SurfaceLoaded force the rectangle shape only on the first load, so later loads in
        /// Prepare status keep the current shape.
        /// </summary>
        private bool isFirstLoadSurface = true;
        /// <summary>
        /// Starts with the rectangle preview, binds the commands and wires the mouse handlers. The
        /// area-erase handlers sit on MaximizeInkState, which takes hits only in EraseByArea mode.
        /// Button releases over either side toolbar or their show buttons also finish an area
        /// erase.
        /// </summary>
        public SurfaceControl()
        {

            this.InitializeComponent();
            PrepareArea = PrepareAreaRectangle;
            sizeRate = 1.0;
            BindingCommand();
            Toolbar.PreviewMouseLeftButtonDown += ToolbarPreviewMouseLeftButtonDown;
            Toolbar.PreviewMouseMove += ToolbarPreviewMouseMove;
            Toolbar.PreviewMouseLeftButtonUp += ToolbarPreviewMouseLeftButtonUp;

            MaximizeInkState.MouseLeftButtonDown += MaximizeInk_MouseLeftButtonDown;
            MaximizeInkState.MouseLeftButtonUp += MaximizeInk_MouseLeftButtonUp;
            MaximizeInkState.MouseMove += MaximizeInk_MouseMove;
            MaximizeInkState.PreviewMouseLeftButtonDown += MaximizeInk_PreviewMouseLeftButtonDown;
            MaximizeInk.PreviewMouseLeftButtonDown += MaximizeInk_PreviewMouseLeftButtonDown;
            Ink.PreviewMouseLeftButtonDown += Ink_PreviewMouseLeftButtonDown;
            LeftSideToolBar.PreviewMouseLeftButtonUp += LeftSideToolBar_PreviewMouseLeftButtonUp;
            RightSideToolBar.PreviewMouseLeftButtonUp += LeftSideToolBar_PreviewMouseLeftButtonUp;
            ShowLeftSideToolBar.PreviewMouseLeftButtonUp += LeftSideToolBar_PreviewMouseLeftButtonUp;
            ShowRightSideToolBar.PreviewMouseLeftButtonUp += LeftSideToolBar_PreviewMouseLeftButtonUp;
        }

        #region 加载
        /// <summary>
        /// Runs on each Loaded event. ApplyTemplate comes first because later steps look up
        /// template parts. BeginShow leads to the Prepare crosshair; a surface shown directly gets
        /// its stored shape and area, and a maximized one is zoomed at once and marked so the
        /// maximize toggle closes it. The toolbar margin is then recorded as the reset value, and
        /// pen and eraser settings are applied.
        /// </summary>
        private void SurfaceLoaded(object sender, RoutedEventArgs e)
        {
            this.ApplyTemplate();
            if (isFirstLoadSurface)
            {
                FocusAreaShape = FocusAreaShape.Rectangle;
                this.isFirstLoadSurface = false;
            }
            if (Status == SurfaceStatus.Prepare)
            {
                PrepareFocus();
            }
            else
            {
                this.FocusAreaShape = initShape;
                SetFocusArea(initArea);
                if (Status == SurfaceStatus.Maximize)
                {
                    isMaximizeDirectly = true;
                    MaximizeFocusArea();
                    FocusAreaClip();
                }
            }
            initToolBarMargin = Toolbar.Margin;
            SetPenAndEraserAttributes();
            isPenUsed = false;
        }

        #endregion



        #region 聚焦浮层

        #region 聚焦浮层的事件

        private void FocusAreaSizeChanged(object sender, SizeChangedEventArgs e)
        {
            FocusAreaClip();
        }

        private void SurfaceCanvasRootSizeChanged(object sender, SizeChangedEventArgs e)
        {
            FocusAreaClip();
        }

        /// <summary>
        /// A release more than 8 units from the press marks the gesture as a toolbar drag, so
        /// command handlers bound to toolbar buttons ignore this release.
        /// </summary>
        private void ToolbarPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            upPoint = e.GetPosition(this);
            double length = Point.Subtract(downPoint, upPoint).Length;
            if (length > 8)
            {
                isDragedToolbar = true;
            }
            isDragingToolbar = false;
        }

        /// <summary>
        /// Moves the toolbar by the pointer's change in toolbar coordinates. The toolbar moves with
        /// the pointer, so the pointer stays near prePoint in toolbar coordinates and prePoint is
        /// not updated. Changes of 8 units or less are ignored.
        /// </summary>
        private void ToolbarPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && isDragingToolbar)
            {
                nextPoint = e.GetPosition(Toolbar);
                double length = Point.Subtract(prePoint, nextPoint).Length;
                if (length > 8)
                {
                    toolbarMargin.Left += nextPoint.X - prePoint.X;
                    toolbarMargin.Top += nextPoint.Y - prePoint.Y;
                    Toolbar.Margin = toolbarMargin;
                }
            }
        }

        /// <summary>
        /// Resets the drag flag, records the press in control and toolbar coordinates, and
        /// snapshots the margin. While the volume popup is visible, a press vertically within its
        /// height, widened by 11 units above and below, does not start a drag. This lets the user
        /// work the volume control without moving the toolbar.
        /// </summary>
        private void ToolbarPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDragedToolbar = false;
            downPoint = e.GetPosition(this);

            // 工具条x, y
            prePoint = e.GetPosition(Toolbar);
            toolbarMargin = Toolbar.Margin;

            // 保留声音条在最顶上时，其空白部分不被移动拖动该工具条

            ContentControl VolumeControl = (ContentControl)Toolbar.Template.FindName("VolumeControl", Toolbar);
            Point volumePoint = new Point(0,0);
            if (VolumeControl.Visibility == Visibility.Visible)
            {

                volumePoint = e.GetPosition(VolumeControl);
                if (volumePoint.Y > VolumeControl.ActualHeight + 11 || volumePoint.Y < -11)
                {
                    isDragingToolbar = true;
                }
            }
            else {
                isDragingToolbar = true;
            }
            
        }

        #endregion 聚焦浮层的事件

        #region 公共方法

        #region 显示代码

        /// <summary>
        /// 供教师资源库调用显示聚焦浮层
        /// </summary>
        /// <param name="targetPanel">放置的目标Panel</param>
        /// <param name="focusTarget">聚焦目标控件</param>
        public void BeginShow(Panel targetPanel, FrameworkElement focusTarget)
        {
            if (targetPanel == null)
            {
                throw new NullReferenceException("targetPanel can't be null");
            }
            if (focusTarget == null)
            {
                throw new NullReferenceException("focusTarget can't be null");
            }

            this.Status = SurfaceStatus.Prepare;
            InitSurfaceControl(targetPanel, focusTarget);
        }

        /// <summary>
        /// Shows the region at once: SurfaceLoaded picks up the Focus status and the stored area
        /// and shape. The area is the focus area in panel coordinates, and SetFocusArea adds the
        /// toolbar bands around it.
        /// </summary>
        public void ShowDirectly(Panel targetPanel, FrameworkElement focusTarget, Rect area, FocusAreaShape shape = FocusAreaShape.Rectangle)
        {
            if (targetPanel == null)
            {
                throw new NullReferenceException("targetPanel can't be null");
            }
            if (focusTarget == null)
            {
                throw new NullReferenceException("focusTarget can't be null");
            }
            Status = SurfaceStatus.Focus;
            this.initShape = shape;
            this.initArea = area;
            InitSurfaceControl(targetPanel, focusTarget);
        }

        /// <summary>
        /// 初始化显示代码
        /// </summary>
        /// <param name="targetPanel">放置的目标Panel</param>
        /// <param name="focusTarget">聚焦目标控件</param>
        private void InitSurfaceControl(Panel targetPanel, FrameworkElement focusTarget)
        {
            if (this.IsDescendantOf(targetPanel))
            {
                CloseSurface();
            }
            else
            {
                if (targetPanel is Grid)
                {
                    // Adding the control to a loaded tree raises Loaded, where SurfaceLoaded reads
                    // the Status the caller set.
                    targetPanel.Children.Add(this);
                    int colSpan = ((Grid)targetPanel).ColumnDefinitions.Count;
                    if (colSpan > 0)
                    {
                        Grid.SetColumnSpan(this, colSpan);
                    }
                    int rowSpan = ((Grid)targetPanel).RowDefinitions.Count;
                    if (rowSpan > 0)
                    {
                        Grid.SetRowSpan(this, rowSpan);
                    }

                    target = focusTarget;
                    this.panel = targetPanel;
                }


                Point point = focusTarget.TranslatePoint(new Point(), targetPanel);
                realFoucsOffset.Y = point.Y - focusTarget.Margin.Top;
            }
        }

        /// <summary>
        /// Uses a minimum-size area at the panel origin.
        /// </summary>
        public void ShowDirectly(Panel targetPanel, FrameworkElement focusTarget, FocusAreaShape shape)
        {
            Rect area = new Rect(new Size(FocusGridMinWidth, FocusGridMinHeight));
            ShowDirectly(targetPanel, focusTarget, area, shape);
        }



        /// <summary>
        /// The two-argument form uses the ellipse shape.
        /// </summary>
        public void ShowDirectly(Panel targetPanel, FrameworkElement focusTarget)
        {
            ShowDirectly(targetPanel, focusTarget, FocusAreaShape.Ellipse);
        }

        #endregion 显示代码

        #region 显示遮盖
        /// <summary>
        /// 供教师资源库调用显示遮罩
        /// </summary>
        public void ShowMask()
        {
            // Dispatcher.Invoke lets the host call this from a non-UI thread. Disabling FocusPanel
            // also blocks ScreenShotExecute until HideMask runs.
            Dispatcher.Invoke((Action)(() =>
            {
                FocusPanel.IsEnabled = false;
                LeftSideToolBar.IsEnabled = false;
                RightSideToolBar.IsEnabled = false;
                Mask.Visibility = Visibility.Visible;
            }));

        }

        /// <summary>
        /// 供教师资源库调用隐藏遮罩
        /// </summary>
        public void HideMask()
        {
            Dispatcher.Invoke((Action)(() =>
            {
                FocusPanel.IsEnabled = true;
                LeftSideToolBar.IsEnabled = true;
                RightSideToolBar.IsEnabled = true;
                Mask.Visibility = Visibility.Hidden;
            }));
        }
        #endregion 显示遮盖

        #region 关闭聚焦浮层

        /// <summary>
        /// 关闭聚焦浮层
        /// </summary>
        public void CloseSurface()
        {
          
            // Resets everything a new show needs: toolbar margin, maximized layout and its
            // strokes, cursor, place in the panel, volume popup, offset, focus strokes, preview
            // shape with the lamp on, and zoom 1. It then raises SurfaceColsed. The toolbar
            // template must contain VolumeControl.
            Toolbar.Margin = initToolBarMargin;
            CloseSideToolBar();
            this.Cursor = Cursors.Arrow;
            if (panel != null)
            {
                panel.Children.Remove(this);
            }
            FrameworkElement VolumeControl = (FrameworkElement)Toolbar.Template.FindName("VolumeControl", Toolbar);
            VolumeControl.Visibility = Visibility.Hidden;

            realFoucsOffset.X = 0;
            realFoucsOffset.Y = 0;
            Ink.Strokes.Clear();
            ResetPrepareArea();
            focusAreaMagnifyRate = 1.0;
            if (SurfaceColsed != null)
            {
                SurfaceColsed(this, new EventArgs());
            }
        }

        /// <summary>
        /// Prepares a drag of the focus area: it records the press point and the largest top-left
        /// that keeps FocusArea on the canvas, and closes the popups.
        /// </summary>
        private void FocusAreaMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            srcDragPoint = e.GetPosition(SurfaceCanvasRoot);
            focusAreaDragMaxLeft = SurfaceCanvasRoot.ActualWidth - FocusArea.ActualWidth;
            focusAreaDragMaxTop = SurfaceCanvasRoot.ActualHeight - FocusArea.ActualHeight;
            HideMiddleVolumeControl();
            HideOtherTool("");
        }

        /// <summary>
        /// After a drag, returns the toolbar to its initial margin if its button panel has left the
        /// curtain horizontally or at the bottom. It also does so if the panel's top is above 50
        /// while the volume popup is open, or above 0 otherwise.
        /// </summary>
        private void FocusAreaMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isDraging = false;

            //工具栏超出可见范围时恢复初始位置
            Point loc = ((Grid)Toolbar.Template.FindName("ToolBtnPanel", Toolbar)).TranslatePoint(new Point(0, 0), Curtain);
            FrameworkElement VolumeControl = (FrameworkElement)Toolbar.Template.FindName("VolumeControl", Toolbar);

            if (loc.X < 0
                || (loc.X > Curtain.ActualWidth - ToolbarWidth)
                || loc.Y > Curtain.ActualHeight - ToolbarHeight
                || (VolumeControl.Visibility == Visibility.Visible && loc.Y < 50)
                || (VolumeControl.Visibility == Visibility.Hidden && loc.Y < 0)
                )
            {
                Toolbar.Margin = initToolBarMargin;
            }
        }

        private void FocusAreaMouseLeave(object sender, MouseEventArgs e)
        {
            isDraging = false;
        }

        /// <summary>
        /// Drags the focus panel in Focus status. Dragging starts only once the pointer is more
        /// than 15 units from the press; after that each step must exceed 4 units, and srcDragPoint
        /// follows the pointer. The new top-left is FocusArea's current top-left clamped into [3,
        /// max] on each axis plus the pointer delta, less ToolbarHeight for the band above.
        /// Example: area at (200,100) with delta (20,-10) puts the panel at (220,47).
        /// </summary>
        private void FocusAreaMouseMove(object sender, MouseEventArgs e)
        {

            if (e.LeftButton == MouseButtonState.Pressed && Status == SurfaceStatus.Focus)
            {
                Toolbar.Margin = initToolBarMargin;
                Point currSrcDragPoint = e.GetPosition(SurfaceCanvasRoot);
                double length = Point.Subtract(srcDragPoint, currSrcDragPoint).Length;
                if (length > 15)
                {
                    isDraging = true;
                }

                if (isDraging && length > 4)
                {
                    double xOffset = currSrcDragPoint.X - srcDragPoint.X;
                    double yOffset = currSrcDragPoint.Y - srcDragPoint.Y;
                    srcDragPoint = currSrcDragPoint;
                    Rect currRect = GetFocusPanelRect();
                    Point focusAreaGridTopLeftPoint = FocusArea.TranslatePoint(new Point(0, 0), SurfaceCanvasRoot);
                    double left = Math.Max(focusAreaGridTopLeftPoint.X, focusAreaDragMinLeft);
                    double top = Math.Max(focusAreaGridTopLeftPoint.Y, focusAreaDragMinTop);

                    double right = Math.Min(focusAreaGridTopLeftPoint.X, focusAreaDragMaxLeft);
                    double down = Math.Min(focusAreaGridTopLeftPoint.Y, focusAreaDragMaxTop);

                    double xMin = 0, yMin = 0;
                    if (focusAreaGridTopLeftPoint.X >= focusAreaDragMaxLeft
                        && focusAreaGridTopLeftPoint.Y >= focusAreaDragMaxTop)
                    {
                        xMin = right;
                        yMin = down;
                    }
                    else
                    {
                        if (focusAreaGridTopLeftPoint.Y >= focusAreaDragMaxTop)
                        {
                            xMin = left;
                            yMin = down;
                        }
                        else
                        {
                            if (focusAreaGridTopLeftPoint.X >= focusAreaDragMaxLeft)
                            {
                                xMin = right;
                                yMin = top;
                            }
                            else
                            {
                                xMin = left;
                                yMin = top;
                            }
                        }
                    }
                    xMin += xOffset;
                    yMin += yOffset;
                    yMin -= ToolbarHeight;

                    Rect newRect = new Rect(xMin, yMin, currRect.Width, currRect.Height);
                    ChangeFocusAreaByDrag(realFoucsOffset, currRect, newRect);
                }
            }
        }

        #endregion 关闭聚焦浮层

        #region 最大化聚焦浮层使用的事件

        /// <summary>
        /// Pressing either ink layer closes the side popups.
        /// </summary>
        private void MaximizeInk_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HideOtherTool("");
        }



        private void HideMiddleVolumeControl()
        {
            FrameworkElement VolumeControl = (FrameworkElement)Toolbar.Template.FindName("VolumeControl", Toolbar);
            if (VolumeControl != null)
            {
                VolumeControl.Visibility = Visibility.Hidden;
            }
        }

        private void Ink_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            HideMiddleVolumeControl();
        }

        /// <summary>
        /// Finishes an area erase when the button is released over a side toolbar or a show button.
        /// </summary>
        private void LeftSideToolBar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MaximizeInk_MouseLeftButtonUp(sender, e);
        }

        #endregion 最大化聚焦浮层使用的事件


        #endregion 公共方法

        #region 辅助方法

        /// <summary>
        /// 让聚焦浮层准备聚焦
        /// </summary>
        private void PrepareFocus()
        {
            Canvas.SetLeft(Tip, (ActualWidth - Tip.ActualWidth) / 2 + FOCUS_GRID_MIN_WIDTH);
            Canvas.SetTop(Tip, (ActualHeight - Tip.ActualHeight) / 2 + FOCUS_GRID_MIN_WIDTH);
            Canvas.SetLeft(CursorImage, (ActualWidth - Tip.ActualWidth) / 2 - 8);
            Canvas.SetTop(CursorImage, (ActualHeight - Tip.ActualHeight) / 2);

            Canvas.SetTop(XLine, (ActualWidth - Tip.ActualWidth) / 2 - 8);
            Canvas.SetLeft(YLine, (ActualHeight - Tip.ActualHeight) / 2 - 1);

            Status = SurfaceStatus.Prepare;
            LineStatus = SurfaceLineStatus.Prepare;
            Curtain.Clip = null;
            Cursor = Cursors.None;
            SetCursorPos((int)ActualWidth / 2, (int)ActualHeight / 2);
        }

       

        /// <summary>
        /// In Prepare status a press starts the rubber-band selection at that curtain point.
        /// </summary>
        private void CurtainMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HideOtherTool("");
            if (Status == SurfaceStatus.Prepare)
            {
                isDraging = true;
                srcDragPoint = e.GetPosition(Curtain);
            }
        }

        /// <summary>
        /// Moves the crosshair lines, tip and cursor image with the pointer. While dragging, the
        /// preview's top-left is the smaller of the press and pointer coordinates, and its size is
        /// the distance divided by sizeRate, cut so it stays inside the host panel. Example: press
        /// (100,100) and pointer (300,180) with the ellipse give 250x100 at (100,100).
        /// </summary>
        private void CurtainMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                LineStatus = SurfaceLineStatus.Hidden;
            }
            if (Status == SurfaceStatus.Prepare)
            {
                Point point = e.GetPosition(Curtain);

                Canvas.SetTop(XLine, point.Y);
                Canvas.SetLeft(YLine, point.X - 1);
                Canvas.SetLeft(Tip, point.X + FOCUS_GRID_MIN_WIDTH);
                Canvas.SetTop(Tip, point.Y + FOCUS_GRID_MIN_WIDTH);
                Canvas.SetLeft(CursorImage, point.X - 8);
                Canvas.SetTop(CursorImage, point.Y);

                if (isDraging)
                {
                    Canvas.SetLeft(PrepareArea, Math.Min(srcDragPoint.X, point.X));
                    Canvas.SetTop(PrepareArea, Math.Min(srcDragPoint.Y, point.Y));

                    double w = Math.Abs(point.X - srcDragPoint.X) / sizeRate;
                    if (Math.Min(srcDragPoint.X, point.X) + w > panel.ActualWidth)
                    {
                        w = panel.ActualWidth - Math.Min(srcDragPoint.X, point.X);
                    }

                    PrepareArea.Width = w;

                    double h = Math.Abs(point.Y - srcDragPoint.Y) / sizeRate;
                    if (Math.Min(srcDragPoint.Y, point.Y) + h > panel.ActualHeight)
                    {
                        h = panel.ActualHeight - Math.Min(srcDragPoint.Y, point.Y);
                    }
                    PrepareArea.Height = h;
                }
            }
        }

        private void CurtainMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StartFocus();
        }
        /// <summary>
        /// Public so the host can end a selection when the button is released outside this control.
        /// </summary>
        public void MouseUpOutSide(object sender, MouseButtonEventArgs e)
        {
            StartFocus();
        }
        private void CurtainMouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Turns the preview shape into the focus area. NaN coordinates, left by ResetPrepareArea,
        /// mean no drag has happened, so the call does nothing and the surface stays in Prepare.
        /// The preview is reset before SetFocusArea applies the rectangle.
        /// </summary>
        private void StartFocus()
        {
            if (Status == SurfaceStatus.Prepare)
            {
                isDraging = false;
                double left = Canvas.GetLeft(PrepareArea);
                double top = Canvas.GetTop(PrepareArea);
                if (Double.IsNaN(left) || Double.IsNaN(top))
                {
                    return;//用户没有按下之前就双击了，等到用户按下并移动鼠标以后会恢复正常
                }
                Status = SurfaceStatus.Focus;
                this.Cursor = Cursors.Arrow;
                Point loc = new Point(left, top);
                Size size = new Size(PrepareArea.Width, PrepareArea.Height);
                Rect area = new Rect(loc, size);
                ResetPrepareArea();
                SetFocusArea(area);
            }
        }

        /// <summary>
        /// Rejects NaN or infinite coordinates and infinite sizes. The width is floored at the
        /// minimum, and the panel height is the area height plus both bands, so 100 gives 186; an
        /// area height under 20 is replaced by 20. The panel top sits one band above the area, and
        /// the clip is then rebuilt.
        /// </summary>
        private void SetFocusArea(Rect area)
        {
            if (Double.IsNaN(area.X) || Double.IsInfinity(area.X) ||
                Double.IsNaN(area.Y) || Double.IsInfinity(area.Y) ||
                Double.IsInfinity(area.Width) || Double.IsInfinity(area.Height))
            {
                return;
            }

            double width = area.Width < FocusGridMinWidth ? FocusGridMinWidth : area.Width;
            double height = area.Height < FOCUS_GRID_MIN_WIDTH ? FOCUS_GRID_MIN_WIDTH + (ToolbarHeight * 2) : area.Height + (ToolbarHeight * 2);
            Size size = new Size(width, height);

            Point loc = new Point(area.X, area.Y - ToolbarHeight);
            SetFocusPanelRect(new Rect(loc, size));

            FocusAreaClip();




        }

        /// <summary>
        /// The focus area size is the panel less its two bands, with a negative height becoming 1.
        /// A 186-high panel gives 100, and a 50-high panel gives 1.
        /// </summary>
        private Size GetFocusAreaSize()
        {
            double width = FocusPanel.Width;
            double height = FocusPanel.Height - 2 * ToolbarHeight < 0 ? 1 : FocusPanel.Height - 2 * ToolbarHeight;
            return new Size(width, height);
        }

        /// <summary>
        /// Position comes from the Canvas attached properties and size from Width and Height, so
        /// the panel needs explicit values; an unset Canvas position reads as NaN.
        /// </summary>
        private Rect GetFocusPanelRect()
        {
            double left = Canvas.GetLeft(FocusPanel);
            double top = Canvas.GetTop(FocusPanel);
            double width = FocusPanel.Width;
            double height = FocusPanel.Height;
            Rect loc = new Rect(left, top, width, height);

            return loc;
        }

        private Point GetFocusPanelCenter()
        {
            Rect area = GetFocusPanelRect();
            Point point = new Point(area.Left + area.Width / 2, area.Top + area.Height / 2);
            return point;
        }

        private void SetFocusPanelRect(Rect rect)
        {
            SetFocusPanelLocation(rect.Location);
            SetFocusPanelSize(rect.Size);
        }

        private void SetFocusPanelLocation(Point location)
        {
            Canvas.SetLeft(FocusPanel, location.X);
            Canvas.SetTop(FocusPanel, location.Y);
        }

        private void SetFocusPanelSize(Size size)
        {
            FocusPanel.Width = size.Width;
            FocusPanel.Height = size.Height;
        }

        /// <summary>
        /// Shifts the panel without resizing it; maximizing uses this to centre the panel.
        /// </summary>
        private void MoveFocusPanelLocation(Vector offset)
        {
            Point point = GetFocusPanelRect().Location;
            Point newLocation = new Point(point.X + offset.X, point.Y + offset.Y);
            SetFocusPanelLocation(newLocation);
        }

        /// <summary>
        /// The NaN position marks the preview as unused for StartFocus. The lamp is turned back on
        /// with the half-transparent curtain.
        /// </summary>
        private void ResetPrepareArea()
        {
            Canvas.SetLeft(PrepareArea, Double.NaN);
            Canvas.SetTop(PrepareArea, Double.NaN);
            PrepareArea.Height = 0;
            PrepareArea.Width = 0;
            LampState = true;
            CurtainFill = new SolidColorBrush(Color.FromArgb(0x7F, 0x00, 0x00, 0x00));
        }
        #endregion 辅助方法

        #endregion 聚焦浮层



        /// <summary>
        /// Win32 call that moves the system cursor to screen coordinates; PrepareFocus does not
        /// read its boolean result.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SetCursorPos")]
        private static extern bool SetCursorPos(int x, int y);
    }


}
