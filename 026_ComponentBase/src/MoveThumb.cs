/*
 * Drags the control held in the thumb's DataContext around its parent Canvas. Each DragDelta
 * rotates the drag vector by the control's RotateTransform. If the move would carry the control
 * more than its own size past a canvas edge, it starts a WPF drag-and-drop under the
 * "BASE_CONTROL" format; otherwise it sets Canvas Left/Top to a position clamped inside margins.
 * Mouse capture raises BaseControl.ClickedEvent, and drag completion copies the new position into
 * the control's info Bound before raising DataChangedEvent. The isCross field is shared between
 * DragDelta and the QueryContinueDrag handlers it attaches.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Media;
using System.Windows.Media;

namespace ComponentBase
{
    public class MoveThumb : Thumb
    {
        /// <summary>
        /// 左边界最小距离
        /// </summary>
        private const double MIN_LEFT = 25.0;

        /// <summary>
        /// 顶边界最小距离
        /// </summary>
        private const double MIN_TOP = 25.0;

        /// <summary>
        /// 构造方法
        /// </summary>
        public MoveThumb()
        {
            DragDelta += new DragDeltaEventHandler(this.MoveThumb_DragDelta);
            this.DragStarted += MoveThumb_DragStarted;
            this.DragCompleted += MoveThumb_DragCompleted;
            this.GotMouseCapture += MoveThumb_GotMouseCapture;
        }

        void MoveThumb_DragStarted(object sender, DragStartedEventArgs e)
        {


            // Assumes the DataContext is a BaseControl; any other value leaves null here and the
            // ToString call fails.
            Console.WriteLine("MoveThumb_DragStarted!!!!!：{0}", (this.DataContext as BaseControl).ToString());
        }

        void MoveThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The Width and Height of Bound are kept; only the position is replaced, truncated to
            // whole units, so a Left of 37.8 becomes 37.
            BaseControl _dependencyObject = this.DataContext as BaseControl;

            //解决拖动后位置拉到最大
            _dependencyObject.GetControlInfo().Bound = new Rect(
                (int)Canvas.GetLeft(_dependencyObject),
                (int)Canvas.GetTop(_dependencyObject),
                (int)_dependencyObject.GetControlInfo().Bound.Width,
                (int)_dependencyObject.GetControlInfo().Bound.Height);

            // Raised on the thumb itself, with the control set only as the event's source.
            RaiseEvent(new RoutedEventArgs(BaseControl.DataChangedEvent,
               this.DataContext as BaseControl));

        }

        /// <summary>
        /// Thumb captures the mouse on a left-button press, so ClickedEvent fires on each press,
        /// including presses that go on to become drags.
        /// </summary>
        void MoveThumb_GotMouseCapture(object sender, MouseEventArgs e)
        {
            BaseControl itemEle = this.DataContext as BaseControl;
            if (itemEle != null)
            {
                RaiseEvent(new RoutedEventArgs(BaseControl.ClickedEvent,
                itemEle));
            }
        }

        /// <summary>
        /// 鼠标拖拽事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Accepts any ContentControl, while the other handlers here expect a BaseControl.
            ContentControl designerItem = this.DataContext as ContentControl;

            if (designerItem != null)
            {
                Point dragDeltaVector = new Point(e.HorizontalChange, e.VerticalChange);

                //获取控件旋转角度
                RotateTransform _rt = designerItem.RenderTransform as RotateTransform;
                if (_rt != null)
                {
                    //如果使用逆向思维的话，则需要对动作向量也进行同等方向的旋转，让其反相对应呢～
                    dragDeltaVector = _rt.Transform(dragDeltaVector);
                }

                double _width = dragDeltaVector.X;
                double _height = dragDeltaVector.Y;

                // Border crossing is tested with the rotated delta, before any clamping.
                if (IsCrossBoder(designerItem, _width, _height))
                {
                    DataObject _dOb = new DataObject("BASE_CONTROL", designerItem);
                    // Set before the drag starts, so a handler added by an earlier drag does not
                    // cancel this one.
                    isCross = true;
                    //执行拖放操作  
                    DragDrop.DoDragDrop(designerItem, _dOb, DragDropEffects.Move);

                    designerItem.QueryContinueDrag += (object ss, QueryContinueDragEventArgs ee) =>
                    {
                        if (!isCross)
                        {
                            ee.Action = DragAction.Cancel;
                        }
                    };
                    // No position change is made for this delta once a drag-and-drop has been
                    // started.
                    return;
                }

                // Cleared on every in-bounds move, which is the state in which the attached
                // QueryContinueDrag handlers cancel.
                isCross = false;
                Canvas.SetLeft(designerItem, GetX(designerItem, dragDeltaVector.X));
                Canvas.SetTop(designerItem, GetY(designerItem, dragDeltaVector.Y));
            }

        }

        /// <summary>
        /// Set true just before a drag-and-drop starts and false on each ordinary move.
        /// </summary>
        private bool isCross = false;

        #region 边界判断

        /// <summary>
        /// 判断旋转之后四个点是否还在父容器的范围内
        /// </summary>
        /// <param name="designerItem"></param>
        /// <returns></returns>
        private bool IsCrossBoder(ContentControl designerItem, double deltaX, double deltaY)
        {
            //父容器不能为空
            Canvas _root = VisualTreeHelper.GetParent(designerItem) as Canvas;

            // Counts as crossing only when the control would lie entirely past an edge; on the
            // right, the width terms cancel and the test becomes Left + deltaX > canvas width. For
            // example, width 100, Left 10 and deltaX -115 give -105 < -100, so it crosses. The
            // parent must be a Canvas, or reading its size fails.
            double _width = designerItem.ActualWidth;
            double _height = designerItem.ActualHeight;
            bool _left = Canvas.GetLeft(designerItem) + deltaX < 0 - _width;
            bool _right = Canvas.GetLeft(designerItem) + designerItem.ActualWidth + deltaX > _root.ActualWidth + _width;
            bool _bottom = Canvas.GetTop(designerItem) + designerItem.ActualHeight + deltaY > _root.ActualHeight + _height;
            bool _top = Canvas.GetTop(designerItem) + deltaY < 0 - _height;

            return _left || _right || _bottom || _top;
        }

        /// <summary>
        /// 移动到左右边界的时候给X重新赋值
        /// </summary>
        /// <param name="designerItem"></param>
        /// <param name="deltaX"></param>
        /// <returns></returns>
        private double GetX(ContentControl designerItem, double deltaX)
        {
            // Clamps X into [MIN_LEFT, canvas width − control width − MIN_LEFT], and the right
            // test runs last, so it wins when the canvas is too narrow for both margins. For
            // example, canvas 800, width 200, Left 560 and deltaX 30 give 815 > 800, so X becomes
            // 575.
            double _pointX = Canvas.GetLeft(designerItem) + deltaX;
            Canvas _root = VisualTreeHelper.GetParent(designerItem) as Canvas;

            if (designerItem != null)
            {
                bool left = Canvas.GetLeft(designerItem) + deltaX < MIN_LEFT;
                if (left)
                {
                    _pointX = MIN_LEFT;
                }

                bool right = Canvas.GetLeft(designerItem) + designerItem.ActualWidth + deltaX + MIN_LEFT > _root.ActualWidth;
                if (right)
                {
                    _pointX = _root.ActualWidth - designerItem.ActualWidth - MIN_LEFT;
                }
            }
            return _pointX;
        }

        /// <summary>
        /// 移动到上下边界的时候给Y重新赋值
        /// </summary>
        /// <param name="designerItem"></param>
        /// <param name="deltaY"></param>
        /// <returns></returns>
        private double GetY(ContentControl designerItem, double deltaY)
        {
            // Clamps Y with a MIN_TOP margin at the top but none at the bottom, and the top test
            // runs last, so it wins on a short canvas. For example, canvas 600, height 100, Top
            // 490 and deltaY 20 give 610 > 600, so Y becomes 500.
            double pointY = Canvas.GetTop(designerItem) + deltaY;
            Canvas _root = VisualTreeHelper.GetParent(designerItem) as Canvas;

            if (designerItem != null)
            {
                bool bottom = Canvas.GetTop(designerItem) + designerItem.ActualHeight + deltaY > _root.ActualHeight;
                if (bottom)
                {
                    pointY = _root.ActualHeight - designerItem.ActualHeight;
                }

                bool top = Canvas.GetTop(designerItem) + deltaY < MIN_TOP;
                if (top)
                {
                    pointY = MIN_TOP;
                }
            }
            return pointY;
        }
        #endregion
    }
}
