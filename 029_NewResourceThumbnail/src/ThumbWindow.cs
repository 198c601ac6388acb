/*
 * A borderless, transparent, topmost window that shows a faded live copy of a dragged element. The
 * constructor only stores the element. The caller then calls SetNormalEffects for a single
 * thumbnail or SetOverlappingEffects for a stack of cards, and either one builds a Grid and sets
 * it as Content. Both read the element's current ActualWidth and ActualHeight, so the element must
 * already be laid out to get a non-zero size.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;


namespace NewResourceThumbnail
{
    public class ThumbWindow : Window
    {
        /// <summary>
        /// Step between stacked cards, giving offsets of 0, 4 and 8 units.
        /// </summary>
        const double THUMBMARGINSPAN = 4; //重叠图片的偏移量
        const double THUMBOPACITY = 0.7; //图片的透明度

        public ThumbWindow(Visual dragElement)
        {
            this.WindowStyle = WindowStyle.None;
            this.AllowsTransparency = true;
            this.AllowDrop = false;
            this.Background = null;
            // Takes no part in hit testing and accepts no drops.
            this.IsHitTestVisible = false;
            // The window takes the size of the grid set as its Content.
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.Topmost = true; //窗口在最上面显示
            this.ShowInTaskbar = false;

            _dragElement = dragElement;
        }

        Visual _dragElement; //这个窗体所属的VISUAL对象，即被拖拽的VISUAL对象
        /// <summary>
        /// With a null element the rectangle is returned empty and unsized; otherwise the element
        /// must be a FrameworkElement for the cast to succeed.
        /// </summary>
        private Rectangle CreateDragElemThumb()
        {
            Rectangle rect = new Rectangle();
            if (_dragElement != null)
            {
                rect.Width = ((FrameworkElement)_dragElement).ActualWidth;
                rect.Height = ((FrameworkElement)_dragElement).ActualHeight;
                VisualBrush brush = new VisualBrush(_dragElement);
                brush.Stretch = Stretch.None;
                // VisualBrush renders the element live; Stretch.None keeps it at natural size
                // instead of scaling it into the rectangle.
                rect.Fill = brush; //设置为visualbrush的目的是让rect的内容永远与物体保持一致，这样就能看到被拖动的物体了
                rect.Opacity = THUMBOPACITY;
            }
            return rect;
        }

        private Border CreateBorder()
        {
            // Requires a non-null FrameworkElement. It builds a plain card the size of the
            // element, with a 1-unit gray edge, radius 3 corners and a white fill.
            Border border = new Border()
            {
                Width = ((FrameworkElement)_dragElement).ActualWidth,
                Height = ((FrameworkElement)_dragElement).ActualHeight,
                BorderThickness = new Thickness(1, 1, 1, 1),
                BorderBrush = new SolidColorBrush(Colors.Gray),
                CornerRadius = new CornerRadius(3),
                Background = new SolidColorBrush(Colors.White)
            };
            return border;
        }

        public void SetNormalEffects() 
        {
            //如果这是个正常的拖拽（即传入的数据只有一个元素），生成一个跟被拖拽元素一模一样的rectangle元素
            Grid grid = new Grid();//这是添加rect的grid
            Rectangle dragElemThumb = CreateDragElemThumb();
            // Gets z-index 1, since the grid is still empty.
            Panel.SetZIndex(dragElemThumb, grid.Children.Count + 1);
            grid.Children.Add(dragElemThumb);

            this.Content = grid; //显示在拖动的界面上
        
        }

        public void SetOverlappingEffects() 
        {
            //如果这是个特殊的拖拽（即传入的数据有多个元素），生成一个跟被拖拽元素一模一样的rectangle元素
            Grid grid = new Grid();
            Rectangle dragElemThumb = CreateDragElemThumb();

            Border border_top = CreateBorder();
            Border border_middle = CreateBorder();
            Border border_bottom = CreateBorder();
            // set border margins

            border_middle.Margin = new Thickness(THUMBMARGINSPAN, THUMBMARGINSPAN, 0, 0);
            // With offsets of 0, 4 and 8, a 100 by 60 element yields a grid about 108 by 68.
            border_bottom.Margin = new Thickness(THUMBMARGINSPAN * 2, THUMBMARGINSPAN * 2, 0, 0);

            // set border z-indexes
            Panel.SetZIndex(border_top, 1);
            Panel.SetZIndex(border_middle, 2);
            // A higher z-index draws on top, so the card offset furthest sits in front.
            Panel.SetZIndex(border_bottom, 3);

            // add borders to grid
            grid.Children.Add(border_top);
            grid.Children.Add(border_middle);
            grid.Children.Add(border_bottom);
            // add element to grid
            Panel.SetZIndex(dragElemThumb, grid.Children.Count + 1);
            // Uses the same margin as border_bottom, so the thumbnail lies exactly on the front
            // card; its z-index of 4 puts it above all three.
            dragElemThumb.Margin = new Thickness(THUMBMARGINSPAN * 2, THUMBMARGINSPAN * 2, 0, 0);
            grid.Children.Add(dragElemThumb);

            this.Content = grid;
        }
    }
}
