using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ComponentBase
{
    /// <summary>
    /// The resize frame of an item: its template (Themes/Generic.xaml) holds the ResizeThumbs, whose
    /// DataContext is the adorned item.
    /// </summary>
    public class ResizeRotateChrome : Control
    {
        static ResizeRotateChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizeRotateChrome), new FrameworkPropertyMetadata(typeof(ResizeRotateChrome)));
        }
    }

    /// <summary>
    /// Shows the item's size ("width x height") while a ResizeThumb drags.
    /// </summary>
    public class SizeAdorner : Adorner
    {
        public SizeAdorner(ContentControl designerItem)
            : base(designerItem)
        {
            this.SnapsToDevicePixels = true;
            this.IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Size size = this.AdornedElement.RenderSize;
            FormattedText text = new FormattedText(string.Format("{0} x {1}", (int)size.Width, (int)size.Height),
                CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Black);
            drawingContext.DrawText(text, new Point((size.Width - text.Width) / 2, size.Height + 2));
        }
    }
}
