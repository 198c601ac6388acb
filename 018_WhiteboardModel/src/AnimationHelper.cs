/*
 * Builds and starts WPF animations on FrameworkElement targets: opacity, any double property named
 * by a string, width and height, Canvas.Left/Top, scale-based show and hide effects, and toolbar
 * toggles that grow or shrink one dimension. Most overloads fill in defaults such as 500 ms, one
 * iteration, no reverse and HoldEnd, then forward to a fuller method. That method creates a
 * Storyboard, binds each DoubleAnimation to its target and property path, hooks the optional
 * completion handler and calls Begin. Show and hide effects instead put a fresh ScaleTransform
 * centred on the element and animate its ScaleX and ScaleY directly. A static flag shared by two
 * toggle methods makes calls that arrive while their size animation runs do nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using Logger;
using System.Windows.Media;

namespace WhiteboardModel
{
    #region 结构
    /// <summary>
    /// MulitAni参数
    /// </summary>
    public struct MulitAniParam
    {
        /// <summary>
        /// Element that MultiAnimation binds this entry's DoubleAnimation to through
        /// Storyboard.SetTarget.
        /// </summary>
        private FrameworkElement _target;
        public FrameworkElement Target
        {
            get { return _target; }
            set { _target = value; }
        }

        /// <summary>
        /// MultiAnimation wraps this name in parentheses to build the PropertyPath, so "Width"
        /// becomes "(Width)".
        /// </summary>
        private String _propertyName;
        public String PropertyName
        {
            get { return _propertyName; }
            set { _propertyName = value; }
        }

        /// <summary>
        /// Start and end values for this one target; every entry in a MultiAnimation list shares
        /// the duration passed to that method.
        /// </summary>
        private double _from;
        public double From
        {
            get { return _from; }
            set { _from = value; }
        }

        private double _to;
        public double To
        {
            get { return _to; }
            set { _to = value; }
        }

        public MulitAniParam(FrameworkElement target, String properyName, double from, double to)
        {
            _target = target;
            _propertyName = properyName;
            _from = from;
            _to = to;
        }

    }

    /// <summary>
    /// 位置动画参数
    /// </summary>
    public struct CanvasPositonAinimationParam
    {
        /// <summary>
        /// Element whose attached Canvas.Left and Canvas.Top are animated; those values position it
        /// only when its parent is a Canvas.
        /// </summary>
        private FrameworkElement _target;
        public FrameworkElement Target
        {
            get { return _target; }
            set { _target = value; }
        }

        /// <summary>
        /// Start position; a coordinate that is equal in From and To gets no animation child at
        /// all.
        /// </summary>
        private CanvasPosition _from;
        public CanvasPosition From
        {
            get { return _from; }
            set { _from = value; }
        }

        private CanvasPosition _to;
        public CanvasPosition To
        {
            get { return _to; }
            set { _to = value; }
        }

        public CanvasPositonAinimationParam(FrameworkElement target, CanvasPosition from, CanvasPosition to)
        {
            _target = target;
            _from = from;
            _to = to;
        }
    }

    /// <summary>
    /// Left/Top pair in canvas coordinates, used as both the start and the end of the position
    /// animations.
    /// </summary>
    public struct CanvasPosition
    {
        private double _left;
        /// <summary>
        /// left
        /// </summary>
        public double Left
        {
            get { return _left; }
            set { _left = value; }
        }

        private double _top;
        /// <summary>
        /// top
        /// </summary>
        public double Top
        {
            get { return _top; }
            set { _top = value; }
        }

        public CanvasPosition(double left, double top)
        {
            _left = left;
            _top = top;
        }
    }
    #endregion
    public static class AnimationHelper
    {
        /// <summary>
        /// Shared by AniToggleToolbarForFullScreenBar and the three-argument AniToggleToolbar. It
        /// is set to true just before their 200 ms size animation starts and cleared in that
        /// animation's completion callback, so a toggle arriving in between is ignored. Because it
        /// is static, a toggle running on one toolbar also blocks toggles of any other toolbar
        /// through these two methods.
        /// </summary>
        private static bool isAning = false;
        /// <summary>
        /// 创建动画
        /// </summary>
        /// <param name="target"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="duration"></param>
        /// <param name="completed"></param>
        public static void OpacityAnimation(this FrameworkElement target,
         double from,
         double to,
         Duration duration,
         bool autoReverse,
         RepeatBehavior repeatBehavior,
         EventHandler completed)
        {
            // Full form that the shorter opacity overloads forward to. A new Storyboard is made
            // per call and the animation is attached through the Storyboard target properties, so
            // Completed is raised on the storyboard once its only child has finished all repeats
            // and the reverse pass.
            Storyboard storyboard = new Storyboard();

            DoubleAnimation opacityAnimation = new DoubleAnimation()
            {
                From = from,
                To = to,
                Duration = duration,
                RepeatBehavior = repeatBehavior,
                AutoReverse = autoReverse
            };
            Storyboard.SetTarget(opacityAnimation, target);
            // Parenthesised property path for the Opacity dependency property of the target.
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("(Opacity)"));

            storyboard.Children.Add(opacityAnimation);

            // The handler is attached before Begin so it is in place when the timeline completes.
            if (completed != null)
            {
                storyboard.Completed += completed;
            }

            storyboard.Begin();
        }
        /// <summary>
        /// 创建动画
        /// </summary>
        /// <param name="target"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public static void OpacityAnimation(this FrameworkElement target, double from, double to)
        {
            // TimeSpan converts implicitly to Duration, so this picks the overload that takes a
            // Duration and an optional handler; for example, from 1 to 0 fades out over 500 ms
            // with no callback.
            OpacityAnimation(target, from, to, TimeSpan.FromMilliseconds(500), null);
        }

        /// <summary>
        /// 创建动画
        /// </summary>
        /// <param name="target"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public static void OpacityAnimation(this FrameworkElement target,
                                            double from,
                                            double to,
                                            Duration duration,
                                            EventHandler completed = null)
        {
            // RepeatBehavior(1) is one iteration; with AutoReverse false the value runs once
            // from→to, and since FillBehavior keeps its default HoldEnd, the end value stays after
            // completion.
            OpacityAnimation(target, from, to,
                    duration,
                    false,
                    new System.Windows.Media.Animation.RepeatBehavior(1),
                    completed);
        }


        /// <summary>
        /// 创建动画
        /// </summary>
        /// <param name="target"></param>
        /// <param name="propertyName"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="duration"></param>
        /// <param name="completed"></param>
        public static void SizePropertyAnimation(this FrameworkElement target,
         String propertyName,
         double from,
         double to,
         Duration duration,
         Boolean autoReverse,
         RepeatBehavior repeatBehavior,
         FillBehavior fillBehavior,
         EventHandler completed = null)
        {
            // Any exception while building or starting the storyboard is logged and swallowed, so
            // callers see no error and cannot count on the completed handler running.
            try
            {
                Storyboard storyboard = new Storyboard();

                // Despite its variable name, this animates whichever property propertyName names.
                // FillBehavior decides whether the end value is held (HoldEnd) or the property
                // goes back to its base value when the animation ends (Stop).
                DoubleAnimation opacityAnimation = new DoubleAnimation()
                {
                    From = from,
                    To = to,
                    Duration = duration,
                    RepeatBehavior = repeatBehavior,
                    AutoReverse = autoReverse,
                    FillBehavior = fillBehavior
                };
                Storyboard.SetTarget(opacityAnimation, target);
                // For example, "Height" gives the path "(Height)".
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("(" + propertyName + ")"));

                if (completed != null)
                {
                    storyboard.Completed += completed;
                }


                storyboard.Children.Add(opacityAnimation);

                storyboard.Begin();
            }
            catch (Exception ex)
            {
                Log.Error("SizePropertyAnimation error:[{0}].", ex.Message);
            }
        }

        /// <summary>
        /// 创建动画
        /// </summary>
        /// <param name="target"></param>
        /// <param name="propertyName"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public static void SizePropertyAnimation(this FrameworkElement target, string propertyName, double from, double to)
        {
            // Defaults to 500 ms, then goes through the Duration overload to one iteration,
            // HoldEnd and no handler.
            SizePropertyAnimation(target, propertyName, from, to, TimeSpan.FromMilliseconds(500));
        }

        /// <summary>
        /// 创建动画
        /// </summary>
        /// <param name="target"></param>
        /// <param name="propertyName"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public static void SizePropertyAnimation(this FrameworkElement target, string propertyName, double from, double to, Duration duration)
        {
            // One iteration, no reverse and HoldEnd, so the property keeps the value `to` after
            // the animation.
            SizePropertyAnimation(target, propertyName, from, to, duration, false, new RepeatBehavior(1), FillBehavior.HoldEnd, null);
        }

        /// <summary>
        /// 创建动画
        /// </summary>
        /// <param name="target"></param>
        /// <param name="propertyName"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public static void SizePropertyAnimation(this FrameworkElement target, string propertyName, double from, double to, Duration duration, EventHandler callback)
        {
            // Same defaults as the overload above, plus a completion handler; the toggles use this
            // form when growing a toolbar.
            SizePropertyAnimation(target, propertyName, from, to, duration, false, new RepeatBehavior(1), FillBehavior.HoldEnd, callback);
        }

        /// <summary>
        /// 创建动画
        /// </summary>
        /// <param name="target"></param>
        /// <param name="propertyName"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public static void SizePropertyAnimation(this FrameworkElement target, string propertyName, double from, double to, Duration duration, FillBehavior fillBehavior, EventHandler callback)
        {
            // The caller chooses FillBehavior; the toggles pass Stop when shrinking a toolbar and
            // then hide it in the callback.
            SizePropertyAnimation(target, propertyName, from, to, duration, false, new RepeatBehavior(1), fillBehavior, callback);
        }
        /// <summary>
        /// 创建动画
        /// </summary>
        /// <param name="target"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="duration"></param>
        public static void SizeAnimation(this FrameworkElement target,
         Size from,
         Size to,
         TimeSpan duration)
        {
            // Width and Height run as two children of one storyboard with the same duration, so
            // both reach their targets together; the default HoldEnd keeps the final size.
            Storyboard storyboard = new Storyboard();

            //宽度
            DoubleAnimation widthAnimation = new DoubleAnimation()
            {
                From = from.Width,
                To = to.Width,
                Duration = duration
            };
            Storyboard.SetTarget(widthAnimation, target);
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath("(Width)"));
            storyboard.Children.Add(widthAnimation);


            //高度
            DoubleAnimation heightAnimation = new DoubleAnimation()
            {
                From = from.Height,
                To = to.Height,
                Duration = duration
            };
            Storyboard.SetTarget(heightAnimation, target);
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath("(Height)"));
            storyboard.Children.Add(heightAnimation);

            storyboard.Begin();
        }

        /// <summary>
        /// from and to are scale factors applied to the Width and Height properties, not to the
        /// laid-out size: with Width 200 and Height 100, from 0.5 to 1 animates 100x50 up to
        /// 200x100 over 500 ms.
        /// </summary>
        public static void SizeAnimation(this FrameworkElement target, double from, double to)
        {
            Size fromSize = new Size(target.Width * from, target.Height * from);
            Size toSize = new Size(target.Width * to, target.Height * to);
            SizeAnimation(target, fromSize, toSize, TimeSpan.FromMilliseconds(500));
        }

        public static void DisplayAnimation(this FrameworkElement element)
        {
            // An element that is already visible is left untouched, so repeated calls do not
            // restart the scale-in.
            if (element.Visibility == Visibility.Visible) return;

            // Replaces any existing RenderTransform and scales about the midpoint. A 300x200
            // element scales about (150,100). As in the toggles below, the laid-out size is used,
            // and Width or Height while it is 0 (before layout or while collapsed).
            element.RenderTransform = new ScaleTransform(1.0, 1.0, (element.ActualWidth == 0 ? element.Width : element.ActualWidth) / 2.0, (element.ActualHeight == 0 ? element.Height : element.ActualHeight) / 2.0);
            // Visibility is set before the animation starts so the growth from scale 0 is seen; a
            // parent that is a FrameworkElement is shown too, since a hidden parent would keep the
            // child hidden.
            element.Visibility = Visibility.Visible;

            if (element.Parent is FrameworkElement)
            {
                (element.Parent as FrameworkElement).Visibility = Visibility.Visible;
            }

            // AccelerationRatio 0.6 makes the first 60% of the 300 ms (180 ms) speed up and the
            // rest run at constant speed. FillBehavior.Stop drops the animated value at the end,
            // leaving the transform's own scale of 1.0, which equals the end value, so there is no
            // jump.
            DoubleAnimation scaleYAnimation = new DoubleAnimation()
            {
                AccelerationRatio = 0.6,
                From = 0,
                To = 1,
                FillBehavior = FillBehavior.Stop,
                Duration = TimeSpan.FromMilliseconds(300)
            };

            DoubleAnimation scaleXAnimation = new DoubleAnimation()
            {
                AccelerationRatio = 0.6,
                From = 0,
                To = 1,
                FillBehavior = FillBehavior.Stop,
                Duration = TimeSpan.FromMilliseconds(300)
            };

            //添加动画
            element.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleYAnimation);
            // BeginAnimation is called on the transform itself, without a Storyboard, so this
            // method offers no completion callback; both axes start one after the other in the
            // same call.
            element.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleXAnimation);
        }

        public static void HideAnimation(this FrameworkElement element)
        {
            // Unlike DisplayAnimation there is no visibility check: the transform is replaced and
            // the shrink runs whatever the current state, always ending with the element Hidden.
            element.RenderTransform = new ScaleTransform(1.0, 1.0, (element.ActualWidth == 0 ? element.Width : element.ActualWidth) / 2.0, (element.ActualHeight == 0 ? element.Height : element.ActualHeight) / 2.0);

            DoubleAnimation scaleYAnimation = new DoubleAnimation()
            {
                AccelerationRatio = 0.6,
                From = 1,
                To = 0,
                FillBehavior = FillBehavior.Stop,
                Duration = TimeSpan.FromMilliseconds(300)
            };

            DoubleAnimation scaleXAnimation = new DoubleAnimation()
            {
                AccelerationRatio = 0.6,
                From = 1,
                To = 0,
                FillBehavior = FillBehavior.Stop,
                Duration = TimeSpan.FromMilliseconds(300)
            };
            // Only the Y animation's Completed is handled; both axes share the 300 ms duration, so
            // they end together. With Stop the scale returns to 1 at the end, and setting Hidden
            // here keeps the element from showing again at full size; Hidden still reserves its
            // layout space, unlike Collapsed.
            scaleYAnimation.Completed += (a, b) =>
            {
                element.Visibility = Visibility.Hidden;
            };
            element.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleYAnimation);
            element.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleXAnimation);
        }

        /// <summary>
        /// 位置动画
        /// </summary>
        public static void CanvasPositonAinimation(this FrameworkElement target, CanvasPosition from, CanvasPosition to, TimeSpan duration)
        {
            // The storyboard only gets children for coordinates that change: from (10,20) to
            // (10,80) animates just Canvas.Top from 20 to 80, and the default HoldEnd keeps the
            // end position.
            Storyboard storyboard = new Storyboard();

            // Exact double comparison: any difference, however small, adds a Left animation.
            if (from.Left != to.Left)
            {
                DoubleAnimation leftAnimation = new DoubleAnimation()
                {
                    From = from.Left,
                    To = to.Left,
                    Duration = duration
                };
                Storyboard.SetTarget(leftAnimation, target);
                Storyboard.SetTargetProperty(leftAnimation, new PropertyPath("(Canvas.Left)"));
                storyboard.Children.Add(leftAnimation);
            }

            if (from.Top != to.Top)
            {
                DoubleAnimation topAnimation = new DoubleAnimation()
                {
                    From = from.Top,
                    To = to.Top,
                    Duration = duration
                };
                Storyboard.SetTarget(topAnimation, target);
                Storyboard.SetTargetProperty(topAnimation, new PropertyPath("(Canvas.Top)"));
                storyboard.Children.Add(topAnimation);
            }

            storyboard.Begin();
        }

        /// <summary>
        /// 位置动画
        /// </summary>
        public static void CanvasPositonAinimation(this FrameworkElement target, CanvasPosition from, CanvasPosition to, TimeSpan duration, FillBehavior behavior, EventHandler callback)
        {
            // Same as the overload above, but both children use the given FillBehavior and an
            // optional handler runs when the storyboard completes. With Stop, Canvas.Left/Top fall
            // back to their base values after the move, so keeping the new position needs the base
            // values set, for example in the callback.
            Storyboard storyboard = new Storyboard();
            if (from.Left != to.Left)
            {
                DoubleAnimation leftAnimation = new DoubleAnimation()
                {
                    From = from.Left,
                    To = to.Left,
                    Duration = duration,
                    FillBehavior = behavior
                };
                Storyboard.SetTarget(leftAnimation, target);
                Storyboard.SetTargetProperty(leftAnimation, new PropertyPath("(Canvas.Left)"));
                storyboard.Children.Add(leftAnimation);
            }

            if (from.Top != to.Top)
            {
                DoubleAnimation topAnimation = new DoubleAnimation()
                {
                    From = from.Top,
                    To = to.Top,
                    Duration = duration,
                    FillBehavior = behavior
                };
                Storyboard.SetTarget(topAnimation, target);
                Storyboard.SetTargetProperty(topAnimation, new PropertyPath("(Canvas.Top)"));
                storyboard.Children.Add(topAnimation);
            }

            if (callback != null)
            {
                storyboard.Completed += callback;
            }

            storyboard.Begin();
        }
        ///<summary>
        /// 位置动画
        /// </summary>
        public static void CanvasPositonAinimation(List<CanvasPositonAinimationParam> aniParams, TimeSpan duration, FillBehavior behavior, EventHandler callback)
        {
            // All targets share one storyboard and one duration, so they move in step, and the
            // callback runs once after the last child ends, not once per target.
            Storyboard storyboard = new Storyboard();

            foreach (var param in aniParams)
            {
                // A target whose Left is unchanged adds no Left child; a target with neither
                // coordinate changed adds nothing.
                if (param.From.Left != param.To.Left)
                {
                    DoubleAnimation leftAnimation = new DoubleAnimation()
                    {
                        From = param.From.Left,
                        To = param.To.Left,
                        Duration = duration,
                        FillBehavior = behavior
                    };
                    Storyboard.SetTarget(leftAnimation, param.Target);
                    Storyboard.SetTargetProperty(leftAnimation, new PropertyPath("(Canvas.Left)"));
                    storyboard.Children.Add(leftAnimation);
                }

                if (param.From.Top != param.To.Top)
                {
                    DoubleAnimation topAnimation = new DoubleAnimation()
                    {
                        From = param.From.Top,
                        To = param.To.Top,
                        Duration = duration,
                        FillBehavior = behavior
                    };
                    Storyboard.SetTarget(topAnimation, param.Target);
                    Storyboard.SetTargetProperty(topAnimation, new PropertyPath("(Canvas.Top)"));
                    storyboard.Children.Add(topAnimation);
                }
            }

            if (callback != null)
            {
                storyboard.Completed += callback;
            }

            storyboard.Begin();
        }

        /// <summary>
        /// 位置动画
        /// </summary>
        public static void CanvasPositonAinimation(List<CanvasPositonAinimationParam> aniParams, TimeSpan duration, EventHandler callback)
        {
            // Same as the list overload above, but FillBehavior is always Stop, so each element
            // returns to its base Canvas.Left/Top when the animation ends.
            Storyboard storyboard = new Storyboard();

            foreach (var param in aniParams)
            {
                if (param.From.Left != param.To.Left)
                {
                    DoubleAnimation leftAnimation = new DoubleAnimation()
                    {
                        From = param.From.Left,
                        To = param.To.Left,
                        Duration = duration,
                        FillBehavior = FillBehavior.Stop
                    };
                    Storyboard.SetTarget(leftAnimation, param.Target);
                    Storyboard.SetTargetProperty(leftAnimation, new PropertyPath("(Canvas.Left)"));
                    storyboard.Children.Add(leftAnimation);
                }

                if (param.From.Top != param.To.Top)
                {
                    DoubleAnimation topAnimation = new DoubleAnimation()
                    {
                        From = param.From.Top,
                        To = param.To.Top,
                        Duration = duration,
                        FillBehavior = FillBehavior.Stop
                    };
                    Storyboard.SetTarget(topAnimation, param.Target);
                    Storyboard.SetTargetProperty(topAnimation, new PropertyPath("(Canvas.Top)"));
                    storyboard.Children.Add(topAnimation);
                }
            }

            storyboard.Completed += callback;

            storyboard.Begin();
        }

        /// <summary>
        /// 组合动画
        /// </summary>
        public static void MultiAnimation(List<MulitAniParam> aniParams, TimeSpan duration, EventHandler callback = null)
        {
            // One DoubleAnimation per entry, each with its own target, property and range but the
            // shared duration; the default HoldEnd keeps each end value, and the callback runs
            // once for the whole storyboard.
            Storyboard storyboard = new Storyboard();

            foreach (var param in aniParams)
            {
                DoubleAnimation ani = new DoubleAnimation()
                {
                    From = param.From,
                    To = param.To,
                    Duration = duration
                };
                Storyboard.SetTarget(ani, param.Target);
                // For example, a PropertyName of "Opacity" gives the path "(Opacity)".
                Storyboard.SetTargetProperty(ani, new PropertyPath("(" + param.PropertyName + ")"));
                storyboard.Children.Add(ani);
            }

            if (callback != null)
            {
                storyboard.Completed += callback;
            }

            storyboard.Begin();
        }
        /// <summary>
        /// Show-only: a toolbar that is already visible is left as is, so this never hides. It runs
        /// the same 300 ms scale-in as DisplayAnimation, except that the parent is made visible
        /// before the transform is replaced.
        /// </summary>
        public static void AniToggleToolbarWidthAndHeight(FrameworkElement toolbar)
        {
            if (toolbar.Visibility != Visibility.Visible)
            {
                // The `as` cast yields null for a parent that is not a FrameworkElement, so only
                // such parents are made visible.
                if (toolbar.Parent != null && toolbar.Parent as FrameworkElement != null)
                    (toolbar.Parent as FrameworkElement).Visibility = Visibility.Visible;

                toolbar.RenderTransform = new ScaleTransform(1.0, 1.0, (toolbar.ActualWidth == 0 ? toolbar.Width : toolbar.ActualWidth) / 2.0, (toolbar.ActualHeight == 0 ? toolbar.Height : toolbar.ActualHeight) / 2.0);

                toolbar.Visibility = Visibility.Visible;

                DoubleAnimation scaleYAnimation = new DoubleAnimation()
                {
                    AccelerationRatio = 0.6,
                    From = 0,
                    To = 1,
                    FillBehavior = FillBehavior.Stop,
                    Duration = TimeSpan.FromMilliseconds(300)
                };

                DoubleAnimation scaleXAnimation = new DoubleAnimation()
                {
                    AccelerationRatio = 0.6,
                    From = 0,
                    To = 1,
                    FillBehavior = FillBehavior.Stop,
                    Duration = TimeSpan.FromMilliseconds(300)
                };

                //添加动画
                toolbar.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleYAnimation);
                toolbar.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleXAnimation);
            }
        }
        /// <summary>
        /// 从文档区教师全屏现实工具条专门处理
        /// </summary>
        /// <param name="toolbar"></param>
        public static void AniToggleToolbarForFullScreenBar(FrameworkElement toolbar, ToolbarToggleMode mode)
        {
            // Width mode animates "Width" up to the laid-out width, any other mode animates
            // "Height". For example, while ActualWidth is 0 and Width is 120, size is 120 and the
            // grow runs 0→120 over 200 ms.
            string animationPropertyName = "Width";
            double size = 0;

            if (ToolbarToggleMode.Width == mode)
            {
                animationPropertyName = "Width";
                size = toolbar.ActualWidth == 0 ? toolbar.Width : toolbar.ActualWidth;
            }
            else
            {
                animationPropertyName = "Height";
                size = toolbar.ActualHeight == 0 ? toolbar.Height : toolbar.ActualHeight;
            }
            // While a toggle animation from this method or the three-argument AniToggleToolbar is
            // running, the call does nothing.
            if (!isAning)
            {
                if (toolbar.Visibility != Visibility.Visible)
                {
                    if (toolbar.Parent != null && toolbar.Parent as FrameworkElement != null)
                        (toolbar.Parent as FrameworkElement).Visibility = Visibility.Visible;
                    // The toolbar is made visible before growing so the change from 0 is seen; the
                    // grow holds its end value and the callback clears the flag.
                    toolbar.Visibility = Visibility.Visible;
                    isAning =true;
                    toolbar.SizePropertyAnimation(animationPropertyName, 0, size, TimeSpan.FromMilliseconds(200),
                      delegate { isAning = false; });
                }
                else
                {
                    // The shrink uses Stop, so when it ends the property goes back to its base
                    // value; the same callback hides the toolbar, so that reset is not seen, and
                    // the flag is cleared.
                    isAning = true;
                    toolbar.SizePropertyAnimation(animationPropertyName, size, 0, TimeSpan.FromMilliseconds(200), FillBehavior.Stop,
                      delegate { toolbar.Visibility = Visibility.Hidden; isAning = false; });
                }
            }
        }

        /// <summary>
        /// Same toggle as AniToggleToolbarForFullScreenBar but without the isAning guard, so every
        /// call acts at once, even while an earlier toggle is still animating.
        /// </summary>
        public static void AniToggleToolbar(FrameworkElement toolbar, ToolbarToggleMode mode)
        {
            string animationPropertyName = "Width";
            double size = 0;

            if (ToolbarToggleMode.Width == mode)
            {
                animationPropertyName = "Width";
                size = toolbar.ActualWidth == 0 ? toolbar.Width : toolbar.ActualWidth;
            }
            else
            {
                animationPropertyName = "Height";
                size = toolbar.ActualHeight == 0 ? toolbar.Height : toolbar.ActualHeight;
            }
            if (toolbar.Visibility != Visibility.Visible)
            {
                if (toolbar.Parent != null && toolbar.Parent as FrameworkElement != null)
                    (toolbar.Parent as FrameworkElement).Visibility = Visibility.Visible;
                toolbar.Visibility = Visibility.Visible;
                // The completion handler is empty, so nothing runs when the grow ends.
                toolbar.SizePropertyAnimation(animationPropertyName, 0, size, TimeSpan.FromMilliseconds(200), delegate { });
            }
            else 
            {
                toolbar.SizePropertyAnimation(animationPropertyName, size, 0, TimeSpan.FromMilliseconds(200), FillBehavior.Stop,
                  delegate { toolbar.Visibility = Visibility.Hidden; });
            }
        }
        public static void AniToggleToolbar(FrameworkElement toolbar, ToolbarToggleMode mode, bool isVoice)
        {
            // Does nothing unless isVoice is true.
            if (!isVoice) return;
            string animationPropertyName = mode == ToolbarToggleMode.Width ? "Width" : "Height";
            // As in the overloads above, Width or Height is used while the actual size is 0 (before
            // layout or while collapsed). The parent is not made visible here.
            double size = mode == ToolbarToggleMode.Width ? (toolbar.ActualWidth == 0 ? toolbar.Width : toolbar.ActualWidth) : (toolbar.ActualHeight == 0 ? toolbar.Height : toolbar.ActualHeight);
            // Uses the same static flag as AniToggleToolbarForFullScreenBar, so a toggle running
            // in either method blocks both.
            if (!isAning)
            {
                if (toolbar.Visibility != Visibility.Visible)
                {
                    toolbar.Visibility = Visibility.Visible;
                    isAning = true;
                    toolbar.SizePropertyAnimation(animationPropertyName, 0, size, TimeSpan.FromMilliseconds(200), delegate { isAning = false; });
                }
                else
                {
                    isAning = true;
                    toolbar.SizePropertyAnimation(animationPropertyName, size, 0, TimeSpan.FromMilliseconds(200), FillBehavior.Stop, delegate { toolbar.Visibility = Visibility.Hidden; isAning = false; });
                }
            }
        }

       
    }
}
