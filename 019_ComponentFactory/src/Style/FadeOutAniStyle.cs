/*
 * Full-screen action style named "fadeout_anim": Execute stretches the sender to fill the global
 * panel from its top-left corner and fades it out over 500 ms. A template instance becomes a
 * working one through clone, which stores the begin and end handlers. The begin handler runs just
 * before the storyboard starts, and the end handler is passed to the animation helper.
 */
namespace ComponentFactory.Style
{
    using ComponentBase;
    using ComponentInterface;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    public class FadeOutAniStyle : IBaseActionStyle
    {
        private RoutedEventHandler actionBegin;
        private RoutedEventHandler actionEnd;

        /// <summary>
        /// The add and remove accessors update the field without a lock. They combine or remove the
        /// delegate, swap the result in only if the field still holds the value they read, and
        /// retry if another thread changed it in the meantime.
        /// </summary>
        protected event RoutedEventHandler mActionBegin
        {
            add
            {
                RoutedEventHandler handler = this.actionBegin;
                RoutedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    RoutedEventHandler handler3 = (RoutedEventHandler) Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<RoutedEventHandler>(ref this.actionBegin, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                RoutedEventHandler handler = this.actionBegin;
                RoutedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    RoutedEventHandler handler3 = (RoutedEventHandler) Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<RoutedEventHandler>(ref this.actionBegin, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Uses the same lock-free pattern as mActionBegin, applied to the end handler.
        /// </summary>
        protected event RoutedEventHandler mActionEnd
        {
            add
            {
                RoutedEventHandler handler = this.actionEnd;
                RoutedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    RoutedEventHandler handler3 = (RoutedEventHandler) Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<RoutedEventHandler>(ref this.actionEnd, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                RoutedEventHandler handler = this.actionEnd;
                RoutedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    RoutedEventHandler handler3 = (RoutedEventHandler) Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<RoutedEventHandler>(ref this.actionEnd, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        public string Style
        {
            get
            {
                return "fadeout_anim";
            }
        }

        public void Execute(object sender, EventInfo evt)
        {
            // A BaseControl that cannot be maximised gets no animation and neither handler fires;
            // any other sender goes on.
            if ((sender is BaseControl) && !((BaseControl) sender).CanMaxView())
            {
                return;
            }
            Panel panel = GlobalVariables.GetPanel();
            FrameworkElement element = sender as FrameworkElement;
            element.Height = panel.ActualHeight;
            element.Width = panel.ActualWidth;
            // Canvas.Top and Canvas.Left take effect only when the element's parent is a Canvas;
            // together with the new size they make the element cover the panel from its origin.
            Canvas.SetTop(element, 0.0);
            Canvas.SetLeft(element, 0.0);
            Storyboard sb = AnimationHelper.GetFadeOutAnimation(element, TimeSpan.FromMilliseconds(500.0), this.actionEnd);
            if (this.actionBegin != null)
            {
                // The begin handler receives null event args.
                this.actionBegin(sender, null);
            }
            sb.Begin();
        }

        public IBaseActionStyle clone(RoutedEventHandler begin, RoutedEventHandler end)
        {
            // Each clone is a new instance, so handlers given to one clone are not shared with the
            // template or with other clones.
            return new FadeOutAniStyle { actionBegin = begin, actionEnd = end };
        }
    }
}
