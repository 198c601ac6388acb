using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ComponentBase
{
    /// <summary>
    /// Storyboards for the enlarge and restore styles, built by AnimationEvent. The animated
    /// control is the sender that the end handler receives. The caller begins them.
    /// </summary>
    public static class AnimationHelper
    {
        private static AnimationEvent NewEvent(FrameworkElement control, RoutedEventHandler end)
        {
            AnimationEvent animEvent = new AnimationEvent();
            animEvent.mSender = control;
            if (end != null)
            {
                animEvent.mAnimEnd += end;
            }
            return animEvent;
        }

        /// <summary>
        /// Moves and sizes the control (in a Canvas) to the rectangle over animTime ms.
        /// </summary>
        public static Storyboard GetAnimStory(FrameworkElement control, double toX, double toY, double toWidth, double toHeight, double animTime, RoutedEventHandler end)
        {
            return NewEvent(control, end).GetAnimStory_i(control, toX, toY, toWidth, toHeight, animTime);
        }

        /// <summary>
        /// Animates propertyName of target, and Canvas.Top of target2 when one is given, from
        /// from to to.
        /// </summary>
        public static Storyboard SizePropertyAnimation(FrameworkElement target, FrameworkElement target2, string propertyName, double from, double to, Duration duration, RoutedEventHandler end)
        {
            Storyboard sb = NewEvent(target, end).OneSizePropertyAnimation(target, propertyName, from, to, duration, 0, false, new RepeatBehavior(1), FillBehavior.HoldEnd);
            if (target2 != null)
            {
                AttachAnimation(sb, target2, "(Canvas.Top)", new DoubleAnimation(from, to, duration));
            }
            return sb;
        }

        public static Storyboard GetFadeInAnimation(FrameworkElement control, TimeSpan duration, RoutedEventHandler end)
        {
            return NewEvent(control, end).OpacityAnimation_i(control, 0, 1, duration);
        }

        public static Storyboard GetFadeOutAnimation(FrameworkElement control, TimeSpan duration, RoutedEventHandler end)
        {
            return NewEvent(control, end).OpacityAnimation_i(control, 1, 0, duration);
        }

        public static ColorAnimation GetBackgroundColorAnimation(Color from, Color to, double animTime)
        {
            return new ColorAnimation(from, to, TimeSpan.FromMilliseconds(animTime));
        }

        /// <summary>
        /// Adds the animation of target's property at propertyPath to the storyboard.
        /// </summary>
        public static void AttachAnimation(Storyboard sb, DependencyObject target, string propertyPath, Timeline animation)
        {
            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(propertyPath));
            sb.Children.Add(animation);
        }
    }
}
