/*
 * A draggable WPF thumb resizes the FrameworkElement held in its DataContext, which it expects to
 * sit on a Canvas. Its own HorizontalAlignment and VerticalAlignment pick which edge a drag moves:
 * Left and Top handles change the element's Canvas position as well as its size, while Right and
 * Bottom handles change only the size. Each DragDelta first checks the element's distance to the
 * Canvas edges, then adjusts height and width, and raises Resizing. DragCompleted raises Resizing
 * once more. ResizeMinWidth and ResizeMinHeight both default to 1 and set the lower size limits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AdvancedSurfaceTool
{
    /// <summary>
    /// 自定義檢視元件 - 變更區域尺寸之拖曳元件
    /// </summary>
    public class ResizeThumb : Thumb
    {
        #region Dependency Property Definitions

        /// <summary>
        /// Default 1; the drag handler only accepts a new width greater than this value.
        /// </summary>
        public static DependencyProperty ResizeMinWidthProperty;
        /// <summary>
        /// Default 1; the drag handler only accepts a height greater than this value plus 75, so
        /// with the default a height must exceed 76.
        /// </summary>
        public static DependencyProperty ResizeMinHeightProperty;

        #endregion Dependency Property Definitions

        #region Static Constructor

        static ResizeThumb()
        {
            ResizeMinWidthProperty = DependencyProperty.Register("ResizeMinWidth", typeof(double), typeof(ResizeThumb), new PropertyMetadata(1d));
            ResizeMinHeightProperty = DependencyProperty.Register("ResizeMinHeight", typeof(double), typeof(ResizeThumb), new PropertyMetadata(1d));
        }

        #endregion Static Constructor

        #region Constructors

        public ResizeThumb()
        {
            // Marks mouse moves over the thumb as handled so they stop bubbling to ancestor
            // elements.
            this.MouseMove += (s, e) =>
            {
                e.Handled = true;
            };
            this.DragDelta += new DragDeltaEventHandler(ResizeThumbDragDelta);
            this.DragCompleted += new DragCompletedEventHandler(ResizeThumbDragDeltaCompleted);
        }

        #endregion Constructors

        #region Event Handling

        /// <summary>
        /// Raised after each processed drag step and again when the drag finishes, with the drag
        /// event's sender and null arguments.
        /// </summary>
        public event RoutedEventHandler Resizing;

        #endregion Event Handling

        #region Public Properties

        public double ResizeMinWidth
        {
            get { return (double)GetValue(ResizeMinWidthProperty); }
            set { SetValue(ResizeMinWidthProperty, value); }
        }

        public double ResizeMinHeight
        {
            get { return (double)GetValue(ResizeMinHeightProperty); }
            set { SetValue(ResizeMinHeightProperty, value); }
        }

        #endregion Public Properties

        #region Event Handlers

        /// <summary>
        /// 拖曳大小元件指定後，並且已經有任何位移的動作時，
        /// 執行對指定資料內容的寬度與高度的調整.
        /// </summary>
        void ResizeThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            // When DataContext is not a FrameworkElement, no sizing happens, but Resizing still
            // fires.
            FrameworkElement resizeControl = this.DataContext as FrameworkElement;
            if (resizeControl != null)
            {
                double deltaVertical, deltaHorizontal, height, width;

                // 取得與邊界的距離
                double rightsideDistance = ((resizeControl.Parent as Canvas).ActualWidth - Canvas.GetLeft(resizeControl) - resizeControl.ActualWidth);
                // Both distances read the element's Parent as a Canvas; a negative value means the
                // element already extends past that Canvas edge.
                double underSideDistance = ((resizeControl.Parent as Canvas).ActualHeight - Canvas.GetTop(resizeControl) - resizeControl.ActualHeight);

                // 不能在邊界外面
                if (HorizontalAlignment == System.Windows.HorizontalAlignment.Right
                        && rightsideDistance <= 0 && e.HorizontalChange > 0)
                {
                    // These early returns also skip the Resizing event and leave e.Handled unset
                    // for that step.
                    return;
                }

                if (HorizontalAlignment == System.Windows.HorizontalAlignment.Left
                    && Canvas.GetLeft(resizeControl) <= 0 && e.HorizontalChange < 0)
                {
                    return;
                }
                if (VerticalAlignment == System.Windows.VerticalAlignment.Top
                     && Canvas.GetTop(resizeControl) <= -37 && e.VerticalChange < 0)
                {
                    // The top edge may reach -37 before upward drags are refused; likewise the
                    // bottom edge may overshoot the Canvas bottom by 37.
                    return;
                }

                if (VerticalAlignment == System.Windows.VerticalAlignment.Bottom
                    && underSideDistance <= -37 && e.VerticalChange > 0)
                {
                    return;
                }


                // 異動垂直位置與高度
                switch (VerticalAlignment)
                {
                    case VerticalAlignment.Bottom:
                        // A downward drag gives a negative delta, so the height grows; Min caps
                        // shrinking at ActualHeight minus MinHeight. Example: ActualHeight 200,
                        // MinHeight 0, Height 200, dragging 10 down gives delta -10 and height
                        // 210.
                        deltaVertical = Math.Min(-e.VerticalChange, resizeControl.ActualHeight - resizeControl.MinHeight);

                        height = resizeControl.Height - deltaVertical;

                        // A change that would leave the height at or below ResizeMinHeight + 75 is
                        // dropped entirely rather than clamped.
                        if (height > (ResizeMinHeight + 75.0))
                        {
                            resizeControl.Height = height;
                        }
                        break;

                    case VerticalAlignment.Top:
                        // A top handle dragged down shrinks the height and moves Top by the same
                        // delta, keeping the bottom edge in place.
                        deltaVertical = Math.Min(e.VerticalChange, resizeControl.ActualHeight - resizeControl.MinHeight);
                        height = resizeControl.Height - deltaVertical;

                        if (height > (ResizeMinHeight + 75.0))
                        {
                            resizeControl.Height = height;
                            Canvas.SetTop(resizeControl, Canvas.GetTop(resizeControl) + deltaVertical);
                        }
                        break;
                }

                // 異動水平位置和寬度
                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:

                        // Mirrors the top handle: dragging right by 20 on a 300-wide element with
                        // MinWidth 0 gives width 280 and Left moved by 20, keeping the right edge
                        // fixed.
                        deltaHorizontal = Math.Min(e.HorizontalChange, resizeControl.ActualWidth - resizeControl.MinWidth);

                        width = resizeControl.Width - deltaHorizontal;

                        if (width > ResizeMinWidth)
                        {
                            Canvas.SetLeft(resizeControl, Canvas.GetLeft(resizeControl) + deltaHorizontal);
                            resizeControl.Width = width;
                        }
                        break;

                    case HorizontalAlignment.Right:

                        // Negates the change like the bottom handle, so dragging right widens the
                        // element and Left is never touched.
                        deltaHorizontal = Math.Min(-e.HorizontalChange, resizeControl.ActualWidth - resizeControl.MinWidth);
                        width = resizeControl.Width - deltaHorizontal;

                        if (width > ResizeMinWidth)
                        {
                            resizeControl.Width = width;
                        }
                        break;
                }
            }

            // 1.實作事件的觸發
            if (Resizing != null)
            {
                // Fires after every processed step, even when no size change passed the limits.
                this.Resizing(sender, null);
            }

            // Marking the drag handled keeps this DragDelta from reaching other handlers up the
            // element tree.
            e.Handled = true;
        }

        void ResizeThumbDragDeltaCompleted(object sender, DragCompletedEventArgs e)
        {
            // 2.實作事件的觸發
            if (Resizing != null)
            {
                // Gives listeners a final notification after the last drag step.
                this.Resizing(sender, null);
            }
        }

        #endregion Event Handlers
    }
}
