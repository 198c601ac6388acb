/*
 * Lays out child elements as fixed-size cells in a grid filled row by row, and shows one page of
 * them at a time. Each arrange pass works out how many cells fit and stores that as PageSize,
 * along with the child count. It then picks the index range for the current page and hands it to
 * ArrangeChild. ArrangeChild places the children in that range, collapses the rest, rebuilds
 * CurrentShowChildren and raises CurrentShowChildrenChanged. Changing PageIndex, ChildWidth,
 * ChildHeight or RemotePager triggers a new arrange pass through their metadata.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace NewResourceThumbnail
{
    public class VirtualizingPagerPanel : Panel
    {

        /// <summary>
        /// Written only by ArrangeOverride, with the number of children at the last arrange pass;
        /// its default is 0.
        /// </summary>
        public static readonly DependencyProperty ChildrenCountProperty =
          DependencyProperty.Register("ChildrenCount", typeof(int), typeof(VirtualizingPagerPanel)
            );

        /// <summary>
        /// Written only by ArrangeOverride: the number of whole cells that fit, or 0 when either
        /// cell dimension is 0.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty =
          DependencyProperty.Register("PageSize", typeof(int), typeof(VirtualizingPagerPanel)
            );

        /// <summary>
        /// Zero-based page number, used only when RemotePager is false.
        /// </summary>
        public static readonly DependencyProperty PageIndexProperty =
          DependencyProperty.Register("PageIndex", typeof(int), typeof(VirtualizingPagerPanel),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsArrange)
            );

        public static readonly DependencyProperty ChildWidthProperty =
          DependencyProperty.Register("ChildWidth", typeof(double), typeof(VirtualizingPagerPanel),
            new FrameworkPropertyMetadata(30.0, FrameworkPropertyMetadataOptions.AffectsArrange),
            new ValidateValueCallback(IsWidthHeightValid));

        public static readonly DependencyProperty ChildHeightProperty =
          DependencyProperty.Register("ChildHeight", typeof(double), typeof(VirtualizingPagerPanel),
            new FrameworkPropertyMetadata(30.0, FrameworkPropertyMetadataOptions.AffectsArrange),
            new ValidateValueCallback(IsWidthHeightValid));

        /// <summary>
        /// When true, the first PageSize children are shown and PageIndex is ignored.
        /// </summary>
        public static readonly DependencyProperty RemotePagerProperty =
         DependencyProperty.Register("RemotePager", typeof(bool), typeof(VirtualizingPagerPanel),
           new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange)
           );

        /// <summary>
        /// Rejects NaN, positive infinity and negative values; zero passes and makes
        /// ArrangeOverride show nothing.
        /// </summary>
        static bool IsWidthHeightValid(object value)
        {
            double v = (double)value;
            return !(double.IsNaN(v) || double.IsPositiveInfinity(v) || v < 0);
        }

        public int ChildrenCount
        {
            get { return (int)GetValue(ChildrenCountProperty); }
            private set { SetValue(ChildrenCountProperty, value); }
        }
        public bool RemotePager
        {
            get { return (bool)GetValue(RemotePagerProperty); }
            set { SetValue(RemotePagerProperty, value); }
        }
        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }

        public double ChildHeight
        {
            get { return (double)GetValue(ChildHeightProperty); }
            set { SetValue(ChildHeightProperty, value); }
        }

        public double ChildWidth
        {
            get { return (double)GetValue(ChildWidthProperty); }
            set { SetValue(ChildWidthProperty, value); }
        }

        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            private set { SetValue(PageSizeProperty, value); }
        }

        private List<UIElement> _currentShowChildren;
        /// <summary>
        /// Created on first access, and cleared and refilled in index order by each ArrangeChild,
        /// so it holds the children placed into cells by the last pass.
        /// </summary>
        public List<UIElement> CurrentShowChildren
        {
            get { return _currentShowChildren ?? (_currentShowChildren = new List<UIElement>()); }
        }


        /// <summary>
        /// Each child is measured against the whole available size, and the panel asks for all of
        /// it; cell sizes are applied only in arrange.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement element in Children)
            {
                element.Measure(availableSize);
            }
            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // With a zero cell dimension, no child is arranged in this pass and PageSize drops to
            // 0.
            if (ChildWidth > 0 && ChildHeight > 0)
            {
                this.ChildrenCount = this.Children.Count;
                // Truncation counts only whole cells. Example: a 200x100 panel with 30x30 cells
                // gives 6 columns and 3 rows, so PageSize is 18.
                int horizontalChildMaxCount = (int)(finalSize.Width / ChildWidth);
                int verticalChildMaxCount = (int)(finalSize.Height / ChildHeight);
                PageSize = horizontalChildMaxCount * verticalChildMaxCount;

                int startIndex;
                int endIndex;
                if (RemotePager)
                {
                    startIndex = 0;
                    endIndex = System.Math.Min(this.Children.Count, PageSize);
                }
                else
                {
                    // Continuing the example, PageIndex 2 covers children 36 up to but not
                    // including 54, or fewer if there are fewer children. If not even one cell
                    // fits, PageSize is 0, the range is empty, and ArrangeChild never divides by
                    // the zero column count.
                    startIndex = PageIndex * PageSize;
                    endIndex = System.Math.Min(this.Children.Count, startIndex + PageSize);
                }

                ArrangeChild(horizontalChildMaxCount, startIndex, endIndex);
            }
            else
            {
                PageSize = 0;
            }
            return finalSize;
        }

        private void ArrangeChild(int horizontalChildMaxCount, int startIndex, int endIndex)
        {
            CurrentShowChildren.Clear();
            for (int index = 0; index < this.Children.Count; index++)
            {
                UIElement element = Children[index];
                // The offset from startIndex is split into row and column. Example: with 6 columns
                // and startIndex 36, child 43 has offset 7, so it goes in row 1, column 1, at (30,
                // 30) for 30x30 cells.
                if (index < endIndex && index >= startIndex)
                {
                    //计算项的排列位置
                    int childRow = (index - startIndex) / (horizontalChildMaxCount);
                    int childColumn = (index - startIndex) - horizontalChildMaxCount * childRow;
                    // A child marked selected through Selector.IsSelected gets its DesiredSize
                    // from the last measure instead of the cell size, so it can extend past its
                    // cell.
                    Rect rectPosition = Selector.GetIsSelected(Children[index])
                        ? new Rect(new Point(childColumn * ChildWidth, childRow * ChildHeight), element.DesiredSize)
                        : new Rect(new Point(childColumn * ChildWidth, childRow * ChildHeight), new System.Windows.Size(ChildWidth, ChildHeight));
                    element.Arrange(rectPosition);
                    CurrentShowChildren.Add(element);
                }
                else
                {
                    // Children outside the page get a zero-size rectangle at the origin, so they
                    // stay in the panel but take no space.
                    element.Arrange(new Rect());
                }
            }
            // Raised after every arrange pass, even when the set is unchanged; handlers get a
            // read-only wrapper over the same list, which the next pass clears and refills.
            EventArgExtensions.Raise(new CurrentShowChildrenChangedEventArgs(CurrentShowChildren.AsReadOnly()), this, ref CurrentShowChildrenChanged);
        }

        public event System.EventHandler<CurrentShowChildrenChangedEventArgs> CurrentShowChildrenChanged;



    }

    /// <summary>
    /// Event data for a collection of drive descriptors; a null collection is rejected with
    /// ArgumentNullException, and the instance passed in is stored as is.
    /// </summary>
    public class DriveListChangedEventArgs : System.EventArgs
    {
        public DriveListChangedEventArgs(
            System.Collections.ObjectModel.ObservableCollection<System.IO.DriveInfo> driveList)
        {
            if (driveList == null)
            {
                throw new System.ArgumentNullException("driveList");
            }

            this.DriveList = driveList;
        }

        public System.Collections.ObjectModel.ObservableCollection<System.IO.DriveInfo> DriveList { get; private set; }
    } // End Of Class DriveListChangedEventArgs
}
