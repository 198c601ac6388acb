/*
 * Action style named "zoomin_anim" that grows the sender to cover the whole global panel and, for
 * other sender types, fades the panel background from transparent to black behind it. Handlers
 * arrive through clone. The begin handler runs before the storyboard starts, and the end handler
 * is passed to the animation helper. GalleryControlContainer checks for this style name after
 * opening a full-screen view.
 */
namespace ComponentFactory.Style
{
    using ComponentBase;
    using ComponentInterface;
    using MediaPortControl;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public class VideoControlStyle : IBaseActionStyle
    {
        private RoutedEventHandler actionBegin;
        private RoutedEventHandler actionEnd;

        /// <summary>
        /// Subscriptions are merged in a compare-exchange loop: the combined delegate is stored
        /// only if the field still holds the value that was read; otherwise the loop reads again
        /// and retries.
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
        /// The end handler uses the same loop.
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
                return "zoomin_anim";
            }
        }

        public void Execute(object sender, EventInfo evt)
        {
            // A BaseControl that reports it cannot maximise returns before anything is animated or
            // any handler runs.
            if ((sender is BaseControl) && !((BaseControl) sender).CanMaxView())
            {
                return;
            }
            Panel target = GlobalVariables.GetPanel();
            FrameworkElement sourceElement = sender as FrameworkElement;
            // The target rectangle is the panel's origin with its actual width and height, read at
            // the moment Execute runs.
            Storyboard sb = AnimationHelper.GetAnimStory(sourceElement, 0.0, 0.0, target.ActualWidth, target.ActualHeight, GlobalVariables.AnimDurTime, this.actionEnd);
            Type type = sender.GetType();
            // The test compares exact runtime types, so subclasses of the two excluded containers
            // still get the black backdrop.
            if ((type != typeof(MediaPageControlContainer)) && (type != typeof(AdvancedCardControlContainer)))
            {
                // The backdrop animation is set to 1.25 times AnimDurTime, a quarter longer than
                // the zoom.
                AnimationHelper.AttachAnimation(sb, GlobalVariables.GetPanel(), GlobalVariables.PanelBackColorPath, AnimationHelper.GetBackgroundColorAnimation(Colors.Transparent, Colors.Black, GlobalVariables.AnimDurTime * 1.25));
            }
            if (this.actionBegin != null)
            {
                this.actionBegin(sender, null);
            }
            sb.Begin();
        }

        public IBaseActionStyle clone(RoutedEventHandler begin, RoutedEventHandler end)
        {
            // Returns a fresh instance holding only the given handlers; the instance clone is
            // called on keeps its own.
            return new VideoControlStyle { actionBegin = begin, actionEnd = end };
        }
    }
}
