using System.Windows;
using System.Windows.Input;

namespace Utils
{
    /// <summary>
    /// Starts a drag of DragDropDatas from the element when the left button moves it beyond the
    /// system drag distance; nothing is dragged while DragDropDatas is null.
    /// </summary>
    public class CustomDragDropHelper
    {
        private readonly FrameworkElement element;
        private Point? startPoint;

        public object DragDropDatas { get; set; }

        public CustomDragDropHelper(FrameworkElement element)
        {
            this.element = element;
            element.PreviewMouseLeftButtonDown += (s, e) => startPoint = e.GetPosition(element);
            element.PreviewMouseLeftButtonUp += (s, e) => startPoint = null;
            element.PreviewMouseMove += Element_PreviewMouseMove;
        }

        private void Element_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (startPoint == null || e.LeftButton != MouseButtonState.Pressed || DragDropDatas == null)
                return;
            Vector moved = e.GetPosition(element) - startPoint.Value;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            startPoint = null;
            DragDrop.DoDragDrop(element, DragDropDatas, DragDropEffects.Copy | DragDropEffects.Move);
        }
    }
}
