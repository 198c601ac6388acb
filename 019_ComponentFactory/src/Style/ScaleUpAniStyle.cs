/*
 * Action style named "scale_up" that shrinks the sender's Height to zero over 200 ms. As with the
 * other action styles, handlers come in through clone. The begin handler is called synchronously
 * before the storyboard starts, and the end handler is chained after the empty AnimEnd.
 */
namespace ComponentFactory.Style
{
    using ComponentBase;
    using ComponentInterface;
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media.Animation;

    public class ScaleUpAniStyle : IBaseActionStyle
    {
        /// <summary>
        /// 动画开始前调用事件
        /// </summary>
        private RoutedEventHandler actionBegin;
        /// <summary>
        /// 动画结束后调用事件
        /// </summary>
        private RoutedEventHandler actionEnd;
        /// <summary>
        /// These custom accessors keep the field current under concurrent subscription by using a
        /// compare-and-swap loop instead of a lock; the loop ends once no other writer has replaced
        /// the field between the read and the swap.
        /// </summary>
        protected event RoutedEventHandler mActionBegin
        {
            add
            {
                RoutedEventHandler handler = actionBegin;
                RoutedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    RoutedEventHandler handler3 = (RoutedEventHandler) Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<RoutedEventHandler>(ref actionBegin, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                RoutedEventHandler handler = actionBegin;
                RoutedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    RoutedEventHandler handler3 = (RoutedEventHandler) Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<RoutedEventHandler>(ref actionBegin, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Does the same as mActionBegin, for the end handler.
        /// </summary>
        protected event RoutedEventHandler mActionEnd
        {
            add
            {
                RoutedEventHandler handler = actionEnd;
                RoutedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    RoutedEventHandler handler3 = (RoutedEventHandler) Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<RoutedEventHandler>(ref actionEnd, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                RoutedEventHandler handler = actionEnd;
                RoutedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    RoutedEventHandler handler3 = (RoutedEventHandler) Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<RoutedEventHandler>(ref actionEnd, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        public string Style
        {
            get
            {
                return "scale_up";
            }
        }

        /// <summary>
        /// Unlike the fade and zoom styles, there is no CanMaxView check, so no BaseControl is
        /// skipped.
        /// </summary>
        public void Execute(object sender, EventInfo evt)
        {
            string targetName = "Height";
            FrameworkElement target = sender as FrameworkElement;
            RoutedEventHandler end = new RoutedEventHandler(this.AnimEnd);
            if (actionEnd != null)
            {
                // Combining builds a new delegate, so actionEnd itself is left unchanged and
                // AnimEnd always runs first.
                end += actionEnd;
            }
            // From is the current Height, so an element 300 high animates from 300 to 0; a Height
            // that was never set is NaN.
            Storyboard sb = AnimationHelper.SizePropertyAnimation(target, null, targetName, target.Height, 0.0, TimeSpan.FromMilliseconds(200.0), end);
            // With Stop, the animation releases Height once it ends, so the element returns to its
            // local value (300 in the example) instead of staying at 0.
            sb.FillBehavior = FillBehavior.Stop;
            if (actionBegin != null)
            {
                actionBegin(sender, null);
            }
            sb.Begin();
        }

        public IBaseActionStyle clone(RoutedEventHandler begin, RoutedEventHandler end)
        {
            return new ScaleUpAniStyle { actionBegin = begin, actionEnd = end };
        }

        private void AnimEnd(object sender, EventArgs e)
        {
        }
    }
}
