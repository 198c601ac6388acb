/*
 * Routed-event argument that carries the point where a click landed, together with the routed
 * event and source passed to the base class.
 */
using System;
using System.Windows;

namespace AdvancedSurfaceTool
{
    /// <summary>
    /// 點選畫布事件之參數容器
    /// </summary>
    public class FocusClickEventArgs : RoutedEventArgs
    {
        public FocusClickEventArgs(Point p, RoutedEvent routedEvent, Object source)
            : base(routedEvent, source)
        {
            this.ClickPoint = p;
        }

        public Point ClickPoint
        {
            get;
            set;
        }
    }
}
