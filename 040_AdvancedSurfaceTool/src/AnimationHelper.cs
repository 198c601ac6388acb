using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace AdvancedSurfaceTool
{
    public static class AnimationHelper
    {
        /// <summary>
        /// Builds a storyboard with one animation and starts it at once. The name is wrapped in
        /// parentheses, the PropertyPath form for a qualified property such as
        /// "FrameworkElement.Width".
        /// </summary>
        public static void SizePropertyAnimation(this FrameworkElement target, string propertyName, double from, double to, Duration duration, bool autoReverse, RepeatBehavior repeatBehavior, FillBehavior fillBehavior, EventHandler completed = null)
        {
            Storyboard sb = new Storyboard();
            DoubleAnimation da = new DoubleAnimation()
            {
                From = from, To = to, Duration = duration, RepeatBehavior = repeatBehavior,
                AutoReverse = autoReverse, FillBehavior = fillBehavior
            };
            Storyboard.SetTarget(da, target);
            Storyboard.SetTargetProperty(da, new PropertyPath("(" + propertyName + ")"));
            // Completed is attached before Begin, so the callback is not missed.
            if (completed != null) sb.Completed += completed;
            sb.Children.Add(da);
            sb.Begin();
        }
        public static void SizePropertyAnimation(this FrameworkElement target, string propertyName, double from, double to, Duration duration, EventHandler callback)
        {
            // Plays once, without reversing, and holds the final value.
            SizePropertyAnimation(target, propertyName, from, to, duration, false, new RepeatBehavior(1), FillBehavior.HoldEnd, callback);
        }
        public static void SizePropertyAnimation(this FrameworkElement target, string propertyName, double from, double to, Duration duration
            , FillBehavior fillBehavior, EventHandler callback)
        {
            // With FillBehavior.Stop, the property goes back to its base value when the animation
            // ends.
            SizePropertyAnimation(target, propertyName, from, to, duration, false, new RepeatBehavior(1), fillBehavior, callback);
        }
    }
}
