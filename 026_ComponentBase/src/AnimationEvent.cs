/*
 * Builds WPF storyboards that animate a FrameworkElement's Canvas position, size, opacity or a
 * caller-named property. Every storyboard built here has its Completed event wired to the one
 * private Story_AnimEnd handler. That handler re-raises completion as mAnimEnd with mSender as the
 * sender, so callers set mSender and subscribe to mAnimEnd before the animation ends.
 * SizePropertyAnimation_i starts its storyboard itself; the other three builders return it
 * unstarted, and the caller must call Begin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ComponentBase
{
    /// <summary>
    /// Several storyboards from one instance all report through the same mAnimEnd, so a subscriber
    /// cannot tell which of them finished.
    /// </summary>
    public class AnimationEvent
    {
        /// <summary>
        /// Raised once per completed storyboard, with mSender as the sender.
        /// </summary>
        public event RoutedEventHandler mAnimEnd;
        /// <summary>
        /// Passed as the sender of mAnimEnd; it stays null unless the caller assigns it.
        /// </summary>
        public object mSender;
        private Storyboard mStoryboard;

        /// <summary>
        /// Animates Left, Top, Width and Height together over animTime milliseconds (300 gives 0.3
        /// s). No From value is set, so each animation starts from the element's current value. The
        /// storyboard is returned without being started.
        /// </summary>
        public Storyboard GetAnimStory_i(FrameworkElement control, double toX, double toY, double toWidth, double toHeight, double animTime)
        {
            Storyboard myStoryboard = new Storyboard();

            // Canvas.Left and Canvas.Top only move the element when its parent is a Canvas.
            DoubleAnimation moveX = new DoubleAnimation { Duration = TimeSpan.FromMilliseconds(animTime), To = toX };
            Storyboard.SetTarget(moveX, control);
            Storyboard.SetTargetProperty(moveX, new PropertyPath(Canvas.LeftProperty));
            myStoryboard.Children.Add(moveX);

            DoubleAnimation moveY = new DoubleAnimation { Duration = TimeSpan.FromMilliseconds(animTime), To = toY };
            Storyboard.SetTarget(moveY, control);
            Storyboard.SetTargetProperty(moveY, new PropertyPath(Canvas.TopProperty));
            myStoryboard.Children.Add(moveY);

            DoubleAnimation SizeHeight = new DoubleAnimation();
            SizeHeight.To = toHeight;
            SizeHeight.Duration = TimeSpan.FromMilliseconds(animTime);
            Storyboard.SetTarget(SizeHeight, control);
            Storyboard.SetTargetProperty(SizeHeight, new PropertyPath(FrameworkElement.HeightProperty));

            DoubleAnimation SizeWidth = new DoubleAnimation();
            SizeWidth.To = toWidth;
            SizeWidth.Duration = TimeSpan.FromMilliseconds(animTime);
            Storyboard.SetTarget(SizeWidth, control);
            Storyboard.SetTargetProperty(SizeWidth, new PropertyPath(FrameworkElement.WidthProperty));
            myStoryboard.Children.Add(SizeHeight);
            myStoryboard.Children.Add(SizeWidth);
            // Completion is routed to Story_AnimEnd, which raises mAnimEnd.
            myStoryboard.Completed += new EventHandler(Story_AnimEnd);
            return myStoryboard;
        }


        /// <summary>
        /// Drives two elements with the same from, to, timing, repeat and fill settings. The first
        /// animation drives propertyName on target, and the second drives Canvas.Top on target2.
        /// </summary>
        public Storyboard SizePropertyAnimation_i(FrameworkElement target, FrameworkElement target2,string propertyName, double from, double to, Duration duration, bool autoReverse, RepeatBehavior repeatBehavior, FillBehavior fillBehavior)
        {
            Storyboard storyBoard = new Storyboard();
            DoubleAnimation widthAnimation = new DoubleAnimation
            {
                From = from,
                To = to,
                Duration = duration,
                RepeatBehavior = repeatBehavior,
                AutoReverse = autoReverse,
                FillBehavior = fillBehavior
            };
            DoubleAnimation heightAnimation = new DoubleAnimation
            {
                From = from,
                To = to,
                Duration = duration,
                RepeatBehavior = repeatBehavior,
                AutoReverse = autoReverse,
                FillBehavior = fillBehavior
            };
            Storyboard.SetTarget(heightAnimation, target2);
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath(Canvas.TopProperty));
            
            Storyboard.SetTarget(widthAnimation, target);
            // The name is wrapped in parentheses, so "Canvas.Left" becomes "(Canvas.Left)", the
            // owner-qualified property path syntax.
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath("(" + propertyName + ")"));
            storyBoard.Completed += new EventHandler(Story_AnimEnd);
            storyBoard.Children.Add(widthAnimation);
            storyBoard.Children.Add(heightAnimation);
            // Unlike the other builders, this storyboard is started here, before it is returned.
            storyBoard.Begin();
            return storyBoard;

        }

        /// <summary>
        /// Fades target's Opacity from the value from to the value to; the caller must start the
        /// storyboard.
        /// </summary>
        public Storyboard OpacityAnimation_i(FrameworkElement target,double from, double to, Duration duration)
        {
            Storyboard storyBoard = new Storyboard();
            DoubleAnimation opacityAnimation = new DoubleAnimation();
            opacityAnimation.From = from;
            opacityAnimation.To = to;           
            opacityAnimation.Duration = duration;           
            Storyboard.SetTarget(opacityAnimation, target);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(UIElement.OpacityProperty));
            storyBoard.Children.Add(opacityAnimation);
            storyBoard.Completed += new EventHandler(Story_AnimEnd);
            return storyBoard;
        }
       
        /// <summary>
        /// Wraps the storyboard's EventArgs as the source of a RoutedEventArgs that has no routed
        /// event, and sends it with mSender.
        /// </summary>
        private void Story_AnimEnd(Object sender, EventArgs args)
        {
            if (mAnimEnd != null)
            {
                mAnimEnd(mSender, new RoutedEventArgs(null, args));
            }
        }

        /// <summary>
        /// Animates one named property, with duration setting the animation length and time setting
        /// a start delay in milliseconds.
        /// </summary>
        public Storyboard OneSizePropertyAnimation(FrameworkElement target, string propertyName, double from, double to, Duration duration,int time, bool autoReverse, RepeatBehavior repeatBehavior, FillBehavior fillBehavior)
        {
            Storyboard storyBoard = new Storyboard();
            DoubleAnimation widthAnimation = new DoubleAnimation
            {
                From = from,
                To = to,
                Duration = duration,
                RepeatBehavior = repeatBehavior,
                AutoReverse = autoReverse,
                FillBehavior = fillBehavior
            };
            // A time of 500 delays the start by 0.5 s; zero or a negative value leaves BeginTime
            // unset, so the storyboard starts at once when begun.
            if (time > 0)
                storyBoard.BeginTime = new Nullable<TimeSpan>(new TimeSpan(0, 0, 0, 0, time)); 
            Storyboard.SetTarget(widthAnimation, target);
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath("(" + propertyName + ")"));
           storyBoard.Completed += new EventHandler(Story_AnimEnd);    
            storyBoard.Children.Add(widthAnimation);            
            // Keeps a reference to the most recently built storyboard of this kind.
            mStoryboard = storyBoard;
            return storyBoard;
        }             
    }   
}
