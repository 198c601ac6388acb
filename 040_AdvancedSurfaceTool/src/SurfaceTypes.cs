using System.Collections.Generic;
using System.Windows;

namespace AdvancedSurfaceTool
{
    /// <summary>
    /// 聚焦区域的形状
    /// </summary>
    public enum FocusAreaShape
    {
        Rectangle,
        Ellipse
    }

    /// <summary>
    /// 幕布状态：准备选区、聚焦、最大化
    /// </summary>
    public enum SurfaceStatus
    {
        Prepare,
        Focus,
        Maximize
    }

    /// <summary>
    /// 准备选区时十字辅助线的状态
    /// </summary>
    public enum SurfaceLineStatus
    {
        Prepare,
        Hidden
    }

    /// <summary>
    /// 最大化时侧边工具栏选中的工具
    /// </summary>
    public enum MouseState
    {
        MouseControl,
        PenControl,
        EraserControl
    }

    /// <summary>
    /// The languages the page's audio is read in.
    /// </summary>
    public class AudioLanguages : List<string>
    {
    }

    /// <summary>
    /// 点读卡截取事件之参数容器
    /// </summary>
    public class FocusClipStartEventArgs : System.EventArgs
    {
        public FocusClipStartEventArgs(Rect clipRect, FocusAreaShape clipShape)
        {
            this.ClipRect = clipRect;
            this.ClipShape = clipShape;
        }

        public Rect ClipRect { get; private set; }

        public FocusAreaShape ClipShape { get; private set; }
    }

    public delegate void FocusClipStartEventHandler(object sender, FocusClipStartEventArgs e);
    public delegate void FocusClickEventHandler(object sender, FocusClickEventArgs e);
    public delegate void ScreenShotStartEventHandler(object sender, ScreenShotStartEventArgs e);
    public delegate void ScreenShotCompletedEventHandler(object sender, RoutedEventArgs e);
}
