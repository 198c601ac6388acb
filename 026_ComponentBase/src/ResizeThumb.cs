/*
 * Resizes the control held in a thumb's DataContext on its parent Canvas, with the thumb's
 * VerticalAlignment and HorizontalAlignment choosing which edges move. DragStarted caches the
 * control, canvas, RenderTransformOrigin and rotation angle in radians, and shows a SizeAdorner.
 * Each DragDelta shifts Canvas Left/Top and changes Width/Height, correcting for rotation and
 * keeping a minimum size and the canvas edges. DragCompleted stores the truncated bounds in the
 * BaseControl info, raises DataChangedEvent and removes the adorner. The file also holds a
 * bool-to-Visibility converter and an adorner that hosts a ResizeRotateChrome for the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace ComponentBase
{
    /// <summary>
    /// 重设控件大小的拖拽区域
    /// </summary>
    public class ResizeThumb : Thumb
    {
        #region 最小拖动区
        //组件最小距离边框左侧30 上侧50
        private const double MIN_LEFT = 30.0;
        private const double MIN_TOP = 50.0;
        //组件最小宽度120 高度 90
        private const double MIN_WIDTH = 120.0;
        /// <summary>
        /// Shrinking is capped per delta against the current ActualHeight and ActualWidth so the
        /// result is not below MIN_HEIGHT or MIN_WIDTH; growing has no cap here.
        /// </summary>
        private const double MIN_HEIGHT = 90.0;
        #endregion

        //旋转角度
        RotateTransform rotateTransform;
        //当前的旋转角度
        double angle;

        /// <summary>
        /// These fields are filled in DragStarted, read by DragDelta and DragCompleted, and keep
        /// their values between drags.
        /// </summary>
        Adorner adorner;
        Point transformOrigin;
        ContentControl designerItem;
        Canvas canvas;

        public ResizeThumb()
        {
            DragStarted += new DragStartedEventHandler(this.ResizeThumb_DragStarted);
            DragDelta += new DragDeltaEventHandler(this.ResizeThumb_DragDelta);
            DragCompleted += new DragCompletedEventHandler(this.ResizeThumb_DragCompleted);

        }

        void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // If the DataContext is not a ContentControl or its parent is not a Canvas, the
            // origin, angle and adorner are left as they were.
            this.designerItem = this.DataContext as ContentControl;

            if (this.designerItem != null)
            {
                this.canvas = VisualTreeHelper.GetParent(this.designerItem) as Canvas;
                if (this.canvas != null)
                {
                    transformOrigin = this.designerItem.RenderTransformOrigin;

                    this.rotateTransform = this.designerItem.RenderTransform as RotateTransform;
                    if (this.rotateTransform != null)
                    {
                        // Degrees become radians for Math.Sin and Math.Cos, so 30° gives about
                        // 0.5236; without a RotateTransform the angle is 0.
                        angle = rotateTransform.Angle * Math.PI / 180.0;
                    }
                    else
                    {
                        angle = 0.0d;
                    }

                    // The adorner is shown only when an adorner layer exists above the canvas;
                    // resizing still works without it.
                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this.canvas);
                    if (adornerLayer != null)
                    {
                        this.adorner = new SizeAdorner(this.designerItem);
                        adornerLayer.Add(this.adorner);
                    }
                }
            }
        }

        void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            //父容器在此课不能为空
            Canvas canvas = this.designerItem != null ? VisualTreeHelper.GetParent(this.designerItem) as Canvas : null;

            if (this.designerItem != null && canvas != null)
            {
                // An auto Height is NaN, and NaN minus anything stays NaN, so the rendered size is
                // written in first to make the arithmetic below work.
                if (double.IsNaN(this.designerItem.Height))
                {
                    this.designerItem.Height = this.designerItem.ActualHeight;
                }

                if (double.IsNaN(this.designerItem.Width))
                {
                    this.designerItem.Width = this.designerItem.ActualWidth;
                }

                double tmp;
                double v;
                // Only Top and Bottom alignments change the height; Center or Stretch leave it
                // alone, and the horizontal switch below works the same way for width.
                switch (this.VerticalAlignment)
                {
                    case System.Windows.VerticalAlignment.Bottom:
                        // tmp is the shrink amount. Dragging the bottom edge up by 100 gives 100,
                        // but with ActualHeight 150 the cap of 150 − 90 = 60 wins, leaving a
                        // height of 90. The Top/Left shifts are rotation corrections and are zero
                        // at angle 0, where only the height changes.
                        tmp = Math.Min(-e.VerticalChange, this.designerItem.ActualHeight - MIN_HEIGHT);
                        Canvas.SetTop(this.designerItem, Canvas.GetTop(this.designerItem) + transformOrigin.Y * tmp * (1 - Math.Cos(-angle)));
                        Canvas.SetLeft(this.designerItem, Canvas.GetLeft(this.designerItem) - tmp * transformOrigin.Y * Math.Sin(-angle));
                        double _height = designerItem.Height - tmp;
                        // Keeps the bottom edge inside the canvas: with Top 400, Height 150,
                        // canvas 500 and tmp −80, the new height would be 230, but 400 + 230 >
                        // 500, so Height becomes 100.
                        if (Canvas.GetTop(designerItem) + _height > canvas.ActualHeight)
                        {
                            designerItem.Height = canvas.ActualHeight - Canvas.GetTop(designerItem);
                        }
                        else
                        {
                            this.designerItem.Height -= tmp;

                        }

                        break;
                    case System.Windows.VerticalAlignment.Top:
                        // For the top edge, tmp is positive when dragging down; at angle 0 the top
                        // moves by tmp and the height loses tmp, so the bottom edge stays put.
                        tmp = Math.Min(e.VerticalChange, this.designerItem.ActualHeight - MIN_HEIGHT);
                        Canvas.SetLeft(this.designerItem, Canvas.GetLeft(this.designerItem) + tmp * Math.Sin(-angle) - transformOrigin.Y * tmp * Math.Sin(-angle));
                        v = Canvas.GetTop(this.designerItem) + tmp * Math.Cos(-angle) + transformOrigin.Y * tmp * (1 - Math.Cos(-angle));
                        // When the new top would be at or above the canvas top, the control is
                        // pinned at 0 and grows by its old top, keeping the bottom edge; an old
                        // top of 20 adds 20 to the height.
                        if (v > 0)
                        {
                            Canvas.SetTop(this.designerItem, Canvas.GetTop(this.designerItem) + tmp * Math.Cos(-angle) + transformOrigin.Y * tmp * (1 - Math.Cos(-angle)));
                            this.designerItem.Height -= tmp;

                        }
                        else
                        {
                            double _np = Canvas.GetTop(designerItem);
                            Canvas.SetTop(designerItem, 0);
                            designerItem.Height += _np;
                        }
                        break;
                }

                switch (this.HorizontalAlignment)
                {
                    case System.Windows.HorizontalAlignment.Left:
                        // Mirrors the Top case for the left edge, using the angle without negation
                        // and transformOrigin.X.
                        tmp = Math.Min(e.HorizontalChange, this.designerItem.ActualWidth - MIN_WIDTH);
                        Canvas.SetTop(this.designerItem, Canvas.GetTop(this.designerItem) + tmp * Math.Sin(angle) - transformOrigin.X * tmp * Math.Sin(angle));
                        double _v = Canvas.GetLeft(this.designerItem) + tmp * Math.Cos(angle) + transformOrigin.X * tmp * (1 - Math.Cos(angle));
                        if (_v > 0)
                        {
                            Canvas.SetLeft(this.designerItem, Canvas.GetLeft(this.designerItem) + tmp * Math.Cos(angle) + transformOrigin.X * tmp * (1 - Math.Cos(angle)));
                            this.designerItem.Width -= tmp;
                        }
                        else
                        {
                            // Pinned at Left 0 and widened by the old Left, so the right edge
                            // holds.
                            double _n = Canvas.GetLeft(designerItem);

                            Canvas.SetLeft(designerItem, 0);
                            designerItem.Width += _n;
                        }
                        break;
                    case System.Windows.HorizontalAlignment.Right:
                        // For the right edge, tmp is positive when dragging left, and the new
                        // width is cut back so the right edge stops at the canvas width, as the
                        // bottom case does for height.
                        tmp = Math.Min(-e.HorizontalChange, this.designerItem.ActualWidth - MIN_WIDTH);

                        Canvas.SetTop(this.designerItem, Canvas.GetTop(this.designerItem) - transformOrigin.X * tmp * Math.Sin(angle));
                        Canvas.SetLeft(this.designerItem, Canvas.GetLeft(this.designerItem) + tmp * transformOrigin.X * (1 - Math.Cos(angle)));
                        double _width = designerItem.Width - tmp;
                        if (Canvas.GetLeft(designerItem) + _width > canvas.ActualWidth)
                        {
                            designerItem.Width = canvas.ActualWidth - Canvas.GetLeft(designerItem);
                        }
                        else { designerItem.Width = _width; }
                        break;
                }




            }
            // Marking the delta handled stops DragDelta from reaching ancestor elements, even when
            // no control was resized.
            e.Handled = true;
        }

        /// <summary>
        /// 判断缩放到左下角
        /// </summary>
        /// <param name="e"></param>
        /// <param name="left"></param>
        /// <param name="bottom"></param>
        /// <returns></returns>
        bool LBThumb(DragDeltaEventArgs e, double left, double bottom)
        {
            // Returns false only for a bottom-left thumb whose left or bottom value is at or below
            // 0 while the drag moves left or down; any other thumb or drag gets true. LTThumb,
            // RTThumb and RBThumb apply the same test to their own corner and outward directions.
            if (this.VerticalAlignment == System.Windows.VerticalAlignment.Bottom && this.HorizontalAlignment == System.Windows.HorizontalAlignment.Left)
            {
                if (left <= 0 || bottom <= 0)
                {
                    if (e.HorizontalChange < 0 || e.VerticalChange > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 判断缩放到左上角
        /// </summary>
        /// <param name="e"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <returns></returns>
        bool LTThumb(DragDeltaEventArgs e, double left, double top)
        {
            if (this.VerticalAlignment == System.Windows.VerticalAlignment.Top && this.HorizontalAlignment == System.Windows.HorizontalAlignment.Left)
            {
                if (left <= 0 || top <= 0)
                {
                    if (e.HorizontalChange < 0 || e.VerticalChange < 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 判断缩放到右上角
        /// </summary>
        /// <param name="e"></param>
        /// <param name="right"></param>
        /// <param name="top"></param>
        bool RTThumb(DragDeltaEventArgs e, double right, double top)
        {
            if (this.VerticalAlignment == System.Windows.VerticalAlignment.Top && this.HorizontalAlignment == System.Windows.HorizontalAlignment.Right)
            {
                if (right <= 0 || top <= 0)
                {
                    if (e.HorizontalChange > 0 || e.VerticalChange < 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 判断缩放到右下角
        /// </summary>
        /// <param name="e"></param>
        /// <param name="right"></param>
        /// <param name="bottom"></param>
        /// <returns></returns>
        bool RBThumb(DragDeltaEventArgs e, double right, double bottom)
        {
            if (this.VerticalAlignment == System.Windows.VerticalAlignment.Bottom && this.HorizontalAlignment == System.Windows.HorizontalAlignment.Right)
            {
                if (right <= 0 || bottom <= 0)
                {
                    if (e.HorizontalChange > 0 || e.VerticalChange > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }


        void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (this.designerItem != null)
            {
                // Assumes the item is a BaseControl; position and size are truncated to whole
                // units before going into Bound, so a Width of 120.7 becomes 120.
                BaseControl _dependencyObject = this.designerItem as BaseControl;
                _dependencyObject.GetControlInfo().Bound = new Rect((int)Canvas.GetLeft(this.designerItem), (int)Canvas.GetTop(this.designerItem), (int)this.designerItem.Width, (int)this.designerItem.Height);
                RaiseEvent(new RoutedEventArgs(BaseControl.DataChangedEvent,
                this.designerItem));
            }

            if (this.adorner != null)
            {
                // The layer is taken from the canvas cached at DragStarted, and the field is
                // cleared so the next drag creates a fresh adorner.
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this.canvas);
                if (adornerLayer != null)
                {
                    adornerLayer.Remove(this.adorner);
                }
                this.adorner = null;
            }
        }
    }

    public class BoolToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // true gives Visible; false or null gives Hidden, which keeps the element's layout
            // space, unlike Collapsed; a non-bool value fails the cast.
            return (bool?)value == true ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is unsupported, so only one-way bindings can use this converter.
            throw new NotSupportedException();
        }
    }



    /// <summary>
    /// Hosts one ResizeRotateChrome over the adorned item through a VisualCollection;
    /// VisualChildrenCount and GetVisualChild expose it to WPF, and ArrangeOverride gives it the
    /// full adorned size.
    /// </summary>
    public class ResizeRotateAdorner : Adorner
    {
        VisualCollection visuals;
        ResizeRotateChrome chrome;

        protected override int VisualChildrenCount
        {
            get { return this.visuals.Count; }
        }

        public ResizeRotateAdorner(ContentControl designerItem)
            : base(designerItem)
        {
            this.SnapsToDevicePixels = true;

            chrome = new ResizeRotateChrome();
            // The chrome's DataContext is the item, so bindings inside the chrome resolve against
            // it.
            chrome.DataContext = designerItem;

            this.visuals = new VisualCollection(this);
            this.visuals.Add(chrome);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            chrome.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.visuals[index];
        }

    }
}
