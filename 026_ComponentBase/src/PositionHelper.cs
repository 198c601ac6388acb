using System;
using System.Windows;
using System.Windows.Controls;
using ComponentInterface;

namespace ComponentBase
{
    /// <summary>
    /// Places widgets on their canvas and finds where a widget sits in the mask panel
    /// (GlobalVariables.GetPanel()), the layer that cards open on.
    /// </summary>
    public static class PositionHelper
    {
        public static void SetPosition(FrameworkElement element, double x, double y)
        {
            Canvas.SetLeft(element, x);
            Canvas.SetTop(element, y);
        }

        /// <summary>
        /// Sets position and size; a model element (isModel) keeps its own size.
        /// </summary>
        public static void SetBound(FrameworkElement element, Rect bound, bool isModel)
        {
            SetPosition(element, bound.X, bound.Y);
            if (!isModel)
            {
                element.Width = bound.Width;
                element.Height = bound.Height;
            }
        }

        /// <summary>
        /// The element's rectangle in the mask panel; the info's Bound when the element is not
        /// shown under the mask panel's window.
        /// </summary>
        public static Rect GetRectInMask(object element, GroupUIInfo info)
        {
            FrameworkElement fe = element as FrameworkElement;
            Panel mask = GlobalVariables.GetPanel();
            if (fe == null || mask == null)
            {
                return info.Bound;
            }
            try
            {
                Point p = fe.TranslatePoint(new Point(0, 0), mask);
                return new Rect(p, new Size(fe.ActualWidth, fe.ActualHeight));
            }
            catch (InvalidOperationException)
            {
                return info.Bound;
            }
        }
    }
}
