/*
 * Builds and immediately starts WPF storyboards that animate double-valued properties of
 * FrameworkElements: opacity, a named property, width and height together, Canvas.Left/Top, or an
 * arbitrary list of element-property pairs. Each method with a body creates its own Storyboard,
 * adds one animation per property that should change, binds each animation to its element with
 * Storyboard.SetTarget and a parenthesized PropertyPath, attaches an optional completion handler,
 * and calls Begin; no state is kept between calls. The short overloads only supply defaults (500
 * ms, one pass, no auto-reverse, HoldEnd) and forward to a fuller overload. The position methods
 * read their input from CanvasPositonAinimationParam and CanvasPosition, and MultiAnimation reads
 * from MulitAniParam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using ComponentInterface;

namespace EBookLib
{
    /// <summary>
    /// 动画辅助类
    /// </summary>
    public static class AnimationHelper
    {

        #region 不透明度动画
        
        /// <summary>
        /// 返回不透明度动画
        /// </summary>
        public static void OpacityAnimation(this FrameworkElement target, double from, double to, Duration duration, bool autoReverse, RepeatBehavior repeatBehavior, EventHandler completed)
        {
            // A new storyboard per call, so several opacity animations on different elements run
            // independently.
            Storyboard storyboar = new Storyboard();

            // FillBehavior.Stop means that once the animation ends, Opacity falls back to its
            // non-animated value, so a lasting change must be made by the caller, e.g. in
            // completed.
            DoubleAnimation doubleAnimation = new DoubleAnimation()
            {
                From = from,
                To = to,
                FillBehavior = FillBehavior.Stop,
                Duration = duration,
                RepeatBehavior = repeatBehavior,
                AutoReverse = autoReverse
            };

            Storyboard.SetTarget(doubleAnimation, target);
            // The parenthesized form resolves to the Opacity dependency property of target.
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(Opacity)"));

            storyboar.Children.Add(doubleAnimation);
            // The handler is attached before Begin so it is raised when the storyboard finishes;
            // with RepeatBehavior.Forever the storyboard never finishes and completed is never
            // raised.
            if (completed != null) storyboar.Completed += completed;
            storyboar.Begin();
        }

        /// <summary>
        /// Shorthand with a 500 ms duration and no handler; the TimeSpan converts implicitly to
        /// Duration and the call lands on the overload with an optional completed.
        /// </summary>
        public static void OpacityAnimation(this FrameworkElement target,double from,double to)
        {
            OpacityAnimation(target, from, to, TimeSpan.FromMilliseconds(500), null);
        }

         /// <summary>
        /// 返回不透明度动画
        /// </summary>
        public static void OpacityAnimation(this FrameworkElement target, double from, double to, Duration duration, EventHandler completed = null)
        {
            // One pass without auto-reverse, e.g. 0 to 1 over 500 ms, after which Opacity reverts
            // because of the Stop fill behavior.
            OpacityAnimation(target, from, to, duration, false, new RepeatBehavior(1), completed);
        }

        #endregion

        #region 宽度和高度等属性动画
        /// <summary>
        /// 属性动画
        /// </summary>
        public static void SizePropertyAnimation(this FrameworkElement target, string propertyName, double from, double to, Duration duration, bool autoReverse, RepeatBehavior repeatBehavior, FillBehavior fillBehavior, EventHandler completed = null)
        {
            // Unlike OpacityAnimation, the caller chooses the fill behavior, so the animated value
            // can be held at the end or dropped.
            Storyboard storyboar = new Storyboard();

            DoubleAnimation doubleAnimation = new DoubleAnimation()
            {
                From = from,
                To = to,
                Duration = duration,
                RepeatBehavior = repeatBehavior,
                AutoReverse = autoReverse,
                FillBehavior = fillBehavior
            };

            Storyboard.SetTarget(doubleAnimation, target);
            // The name is wrapped in parentheses, e.g. "Height" becomes "(Height)"; it must name a
            // double-valued dependency property reachable from target for the DoubleAnimation to
            // apply.
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(" + propertyName + ")"));

            // Attaching the handler before or after adding the child makes no difference, as long
            // as it happens before Begin.
            if (completed != null) storyboar.Completed += completed;

            storyboar.Children.Add(doubleAnimation);
            storyboar.Begin();
        }

         /// <summary>
        /// 属性动画
        /// </summary>
        public static void SizePropertyAnimation(this FrameworkElement target, string propertyName, double from, double to)
        {
            // Defaults to 500 ms and is forwarded through the Duration overload, which adds
            // HoldEnd.
            SizePropertyAnimation(target, propertyName, from, to, TimeSpan.FromMilliseconds(500));
        }

        /// <summary>
        /// 属性动画
        /// </summary>
        public static void SizePropertyAnimation(this FrameworkElement target, string propertyName, double from, double to, Duration duration)
        {
            // HoldEnd keeps the property at to after the animation; while the storyboard holds it,
            // the animated value takes precedence over locally set values.
            SizePropertyAnimation(target, propertyName, from, to, duration, false, new RepeatBehavior(1), FillBehavior.HoldEnd);
        }

        /// <summary>
        /// 属性动画
        /// </summary>
        public static void SizePropertyAnimation(this FrameworkElement target, string propertyName, double from, double to, Duration duration, EventHandler callback)
        {
            // Same defaults as the Duration overload, plus a completion callback.
            SizePropertyAnimation(target, propertyName, from, to, duration, false, new RepeatBehavior(1), FillBehavior.HoldEnd, callback);

        }

        /// <summary>
        /// 属性动画
        /// </summary>
        public static void SizePropertyAnimation(this FrameworkElement target, string propertyName, double from, double to, Duration duration, FillBehavior fillBehavior, EventHandler callback)
        {
            // One pass, no auto-reverse; only the fill behavior and callback come from the caller.
            SizePropertyAnimation(target, propertyName, from, to, duration, false, new RepeatBehavior(1), fillBehavior, callback);

        }

        #endregion

        #region 大小动画

        /// <summary>
        /// Width and Height are animated side by side with the same duration in one storyboard, so
        /// both reach their end at the same moment; the default fill (HoldEnd) keeps the final size
        /// and there is no completion hook.
        /// </summary>
        public static void SizeAnimation(this FrameworkElement target, Size from, Size to, TimeSpan duration)
        {
            Storyboard storyboar = new Storyboard();
            //宽
            DoubleAnimation doubleWAnimation = new DoubleAnimation()
            {
                From = from.Width,
                To = to.Width,
                Duration = duration
            };
            Storyboard.SetTarget(doubleWAnimation, target);
            Storyboard.SetTargetProperty(doubleWAnimation, new PropertyPath("(Width)"));
            storyboar.Children.Add(doubleWAnimation);
            //高
            DoubleAnimation doubleHAnimation = new DoubleAnimation()
            {
                From = from.Height,
                To = to.Height,
                Duration = duration
            };
            Storyboard.SetTarget(doubleHAnimation, target);
            Storyboard.SetTargetProperty(doubleHAnimation, new PropertyPath("(Height)"));
            storyboar.Children.Add(doubleHAnimation);

            storyboar.Begin();
        }

        /// <summary>
        /// from and to are scale factors of the current size: a 200×100 element with from 1 and to
        /// 1.5 is animated from 200×100 to 300×150 over 500 ms.
        /// </summary>
        public static void SizeAnimation(this FrameworkElement target, double from, double to)
        {
            // Width and Height are multiplied as read, so they need explicit values; an unset
            // (NaN) size yields NaN sizes.
            Size fromSize = new Size(target.Width * from, target.Height * from);
            Size toSize = new Size(target.Width * to, target.Height * to);
            SizeAnimation(target, fromSize, toSize, TimeSpan.FromMilliseconds(500));
        }
        #endregion 大小动画

        #region 位置动画

        /// <summary>
        /// 画布坐标动画
        /// </summary>
        public static void CanvasPositonAinimation(this FrameworkElement target, CanvasPosition from, CanvasPosition to, TimeSpan duration)
        {
            // Only axes whose value changes get an animation; if both Left and Top are equal, the
            // storyboard starts with no children and moves nothing.
            Storyboard storyboar = new Storyboard();

            //left偏移量
            if (from.Left != to.Left)
            {
                DoubleAnimation offsetXLeftDoubleAnimation = new DoubleAnimation()
                {
                    From = from.Left,
                    To = to.Left,
                    Duration = duration
                };
                Storyboard.SetTarget(offsetXLeftDoubleAnimation, target);
                // Canvas.Left is an attached property, so the movement is visible only when target
                // sits inside a Canvas; the default fill holds the end position.
                Storyboard.SetTargetProperty(offsetXLeftDoubleAnimation, new PropertyPath("(Canvas.Left)"));
                storyboar.Children.Add(offsetXLeftDoubleAnimation);
            }

            //top偏移量
            if (from.Top != to.Top)
            {
                DoubleAnimation offsetTopDoubleAnimation = new DoubleAnimation()
                {
                    From = from.Top,
                    To = to.Top,
                    Duration = duration
                };
                Storyboard.SetTarget(offsetTopDoubleAnimation, target);
                Storyboard.SetTargetProperty(offsetTopDoubleAnimation, new PropertyPath("(Canvas.Top)"));
                storyboar.Children.Add(offsetTopDoubleAnimation);
            }

            storyboar.Begin();
        }


        /// <summary>
        /// Same as the overload above, but the fill behavior applies to both axes and a callback
        /// can be attached; with FillBehavior.Stop the element jumps back to its earlier position
        /// at the end unless the callback sets it.
        /// </summary>
        public static void CanvasPositonAinimation(this FrameworkElement target, CanvasPosition from, CanvasPosition to, TimeSpan duration, FillBehavior behavior, EventHandler callback)
        {
            Storyboard storyboar = new Storyboard();

            //left位置
            if (from.Left != to.Left)
            {
                DoubleAnimation offsetXLeftDoubleAnimation = new DoubleAnimation()
                {
                    From = from.Left,
                    To = to.Left,
                    Duration = duration,
                    FillBehavior = behavior
                };
                Storyboard.SetTarget(offsetXLeftDoubleAnimation, target);
                Storyboard.SetTargetProperty(offsetXLeftDoubleAnimation, new PropertyPath("(Canvas.Left)"));
                storyboar.Children.Add(offsetXLeftDoubleAnimation);
            }

            //top位置
            if (from.Top != to.Top)
            {
                DoubleAnimation offsetTopDoubleAnimation = new DoubleAnimation()
                {
                    From = from.Top,
                    To = to.Top,
                    Duration = duration,
                    FillBehavior = behavior
                };
                Storyboard.SetTarget(offsetTopDoubleAnimation, target);
                Storyboard.SetTargetProperty(offsetTopDoubleAnimation, new PropertyPath("(Canvas.Top)"));
                storyboar.Children.Add(offsetTopDoubleAnimation);
            }

            // One handler for the whole storyboard, raised after all of its axis animations have
            // finished, since they share one duration.
            if (callback != null) 
                storyboar.Completed += callback;

            storyboar.Begin();
        }
        

        /// <summary>
        /// 画布坐标动画,使用画布坐标方式
        /// </summary>
        public static void CanvasPositonEasingAinimation(List<CanvasPositonAinimationParam> aniParams, TimeSpan duration, FillBehavior behavior, EventHandler callback)
        {
            // A single storyboard moves every element in aniParams together: Left follows an eased
            // key-frame curve, while Top moves linearly over the same duration.
            Storyboard storyboar = new Storyboard();

            foreach (CanvasPositonAinimationParam aniParam in aniParams)
            {

                //left偏移量
                if (aniParam.From.Left != aniParam.To.Left)
                {

                    // Key frames are ordered by their KeyTime, not by the order they are added, so
                    // adding the end frame before the start frame still plays start to end.
                    DoubleAnimationUsingKeyFrames offsetXLeftDoubleAnimation = new DoubleAnimationUsingKeyFrames();

                    offsetXLeftDoubleAnimation.FillBehavior = behavior;

                    // The end frame at duration reaches To.Left through a CircleEase EaseOut
                    // curve: fast at first, slowing as it nears the target.
                    EasingDoubleKeyFrame Easing_1 = new EasingDoubleKeyFrame();
                    Easing_1.KeyTime = duration;
                    Easing_1.Value = aniParam.To.Left;

                    // This frame at time zero pins the start to From.Left; without it the first
                    // segment would begin from the element's current value.
                    EasingDoubleKeyFrame Linear = new EasingDoubleKeyFrame();
                    Linear.KeyTime = TimeSpan.Zero;
                    Linear.Value = aniParam.From.Left;

                    // The easing belongs to the frame whose segment it shapes, i.e. the move into
                    // To.Left.
                    CircleEase circleEase = new CircleEase();
                    circleEase.EasingMode = EasingMode.EaseOut;
                    Easing_1.EasingFunction = circleEase;

                    offsetXLeftDoubleAnimation.KeyFrames.Add(Easing_1);
                    offsetXLeftDoubleAnimation.KeyFrames.Add(Linear);

                    // Each parameter supplies its own element, so one storyboard can drive many
                    // elements in step.
                    Storyboard.SetTarget(offsetXLeftDoubleAnimation, aniParam.Target);
                    Storyboard.SetTargetProperty(offsetXLeftDoubleAnimation, new PropertyPath("(Canvas.Left)"));
                    storyboar.Children.Add(offsetXLeftDoubleAnimation);

                }

                //top偏移量
                if (aniParam.From.Top != aniParam.To.Top)
                {
                    // The vertical move uses a plain linear animation, so only the horizontal
                    // motion is eased.
                    DoubleAnimation offsetTopDoubleAnimation = new DoubleAnimation()
                    {
                        From = aniParam.From.Top,
                        To = aniParam.To.Top,
                        Duration = duration,
                        FillBehavior = behavior
                    };
                    Storyboard.SetTarget(offsetTopDoubleAnimation, aniParam.Target);
                    Storyboard.SetTargetProperty(offsetTopDoubleAnimation, new PropertyPath("(Canvas.Top)"));
                    storyboar.Children.Add(offsetTopDoubleAnimation);
                }
            }

            // Raised once for the whole group, not once per element.
            if (null != callback)
                storyboar.Completed += callback;

            storyboar.Begin();
        }



        /// <summary>
        /// Linear counterpart of the eased list method: both axes use DoubleAnimation with the
        /// caller's fill behavior.
        /// </summary>
        public static void CanvasPositonAinimation(List<CanvasPositonAinimationParam> aniParams, TimeSpan duration, FillBehavior behavior, EventHandler callback)
        {
            Storyboard storyboar = new Storyboard();

            foreach (CanvasPositonAinimationParam aniParam in aniParams)
            {
                //left位置
                if (aniParam.From.Left != aniParam.To.Left)
                {
                    DoubleAnimation offsetXLeftDoubleAnimation = new DoubleAnimation()
                    {
                        From = aniParam.From.Left,
                        To = aniParam.To.Left,
                        Duration = duration,
                        FillBehavior = behavior
                    };
                    Storyboard.SetTarget(offsetXLeftDoubleAnimation, aniParam.Target);
                    Storyboard.SetTargetProperty(offsetXLeftDoubleAnimation, new PropertyPath("(Canvas.Left)"));
                    storyboar.Children.Add(offsetXLeftDoubleAnimation);
                }

                //top位置
                if (aniParam.From.Top != aniParam.To.Top)
                {
                    DoubleAnimation offsetTopDoubleAnimation = new DoubleAnimation()
                    {
                        From = aniParam.From.Top,
                        To = aniParam.To.Top,
                        Duration = duration,
                        FillBehavior = behavior
                    };
                    Storyboard.SetTarget(offsetTopDoubleAnimation, aniParam.Target);
                    Storyboard.SetTargetProperty(offsetTopDoubleAnimation, new PropertyPath("(Canvas.Top)"));
                    storyboar.Children.Add(offsetTopDoubleAnimation);
                }
            }

            if (null != callback)
                storyboar.Completed += callback;

            storyboar.Begin();
        }
        

        /// <summary>
        /// Only the horizontal coordinate is animated; differences in Top are ignored entirely.
        /// </summary>
        public static void CanvasPositonAinimationUseThumbnailList(List<CanvasPositonAinimationParam> aniParams, TimeSpan duration, FillBehavior behavior, EventHandler callback)
        {
            Storyboard storyboar = new Storyboard();

            foreach (CanvasPositonAinimationParam aniParam in aniParams)
            {
                //left位置
                if (aniParam.From.Left != aniParam.To.Left)
                {
                    // AccelerationRatio .1 and DecelerationRatio .9 add up to 1: over 1000 ms the
                    // element speeds up for the first 100 ms and slows down for the remaining 900
                    // ms, with no constant-speed phase.
                    DoubleAnimation offsetXLeftDoubleAnimation = new DoubleAnimation()
                    {
                        From = aniParam.From.Left,
                        To = aniParam.To.Left,
                        Duration = duration,
                        FillBehavior = behavior,
                        AccelerationRatio = .1,
                        DecelerationRatio = .9,                        
                    };
                    Storyboard.SetTarget(offsetXLeftDoubleAnimation, aniParam.Target);
                    Storyboard.SetTargetProperty(offsetXLeftDoubleAnimation, new PropertyPath("(Canvas.Left)"));
                    storyboar.Children.Add(offsetXLeftDoubleAnimation);
                }
            }

            if (null != callback)
                storyboar.Completed += callback;

            storyboar.Begin();
        }
        
        /// <summary>
        /// Both axes move along a CircleEase EaseOut key-frame curve with FillBehavior.Stop; the
        /// final positions are written as local values when the storyboard completes, and then the
        /// optional callback runs.
        /// </summary>
        public static void FirstAndLastPageAinimation(List<CanvasPositonAinimationParam> aniParams, TimeSpan duration, Action callback = null)
        {
            Storyboard storyboar = new Storyboard();

            foreach (CanvasPositonAinimationParam aniParam in aniParams)
            {
                if (aniParam.From.Top != aniParam.To.Top)
                {
                    DoubleAnimationUsingKeyFrames lrAniTop = new DoubleAnimationUsingKeyFrames();
                    // Stop drops the animated value at the end; the Completed handler below writes
                    // the final position so the element does not jump back.
                    lrAniTop.FillBehavior = FillBehavior.Stop;
                    
                    EasingDoubleKeyFrame Easing_1 = new EasingDoubleKeyFrame();
                    Easing_1.KeyTime = duration;
                    Easing_1.Value = aniParam.To.Top;

                    // Start frame at zero anchors the move at From.Top, as in the eased Left
                    // animation above.
                    EasingDoubleKeyFrame Linear = new EasingDoubleKeyFrame();
                    Linear.KeyTime = TimeSpan.Zero;
                    Linear.Value = aniParam.From.Top;

                    CircleEase circleEase = new CircleEase();
                    circleEase.EasingMode = EasingMode.EaseOut;
                    Easing_1.EasingFunction = circleEase;

                    lrAniTop.KeyFrames.Add(Easing_1);
                    lrAniTop.KeyFrames.Add(Linear);

                    Storyboard.SetTarget(lrAniTop, aniParam.Target);
                    Storyboard.SetTargetProperty(lrAniTop, new PropertyPath("(Canvas.Top)"));
                    storyboar.Children.Add(lrAniTop);
                }

                if (aniParam.From.Left != aniParam.To.Left)
                {
                    // Same construction for the horizontal axis, run in parallel with the Top
                    // animation.
                    DoubleAnimationUsingKeyFrames lrAniLeft = new DoubleAnimationUsingKeyFrames();
                    lrAniLeft.FillBehavior = FillBehavior.Stop;

                    EasingDoubleKeyFrame Easing_1 = new EasingDoubleKeyFrame();
                    Easing_1.KeyTime = duration;
                    Easing_1.Value = aniParam.To.Left;

                    EasingDoubleKeyFrame Linear = new EasingDoubleKeyFrame();
                    Linear.KeyTime = TimeSpan.Zero;
                    Linear.Value = aniParam.From.Left;

                   
                    CircleEase circleEase = new CircleEase();
                    circleEase.EasingMode = EasingMode.EaseOut;
                    Easing_1.EasingFunction = circleEase;

                    lrAniLeft.KeyFrames.Add(Easing_1);
                    lrAniLeft.KeyFrames.Add(Linear);

                    Storyboard.SetTarget(lrAniLeft, aniParam.Target);
                    Storyboard.SetTargetProperty(lrAniLeft, new PropertyPath("(Canvas.Left)"));
                    storyboar.Children.Add(lrAniLeft);
                }
            }

            // The delegate captures the aniParams list itself, so it is read again at completion
            // time; both coordinates of every parameter are written, including axes that were not
            // animated, where To equals From.
            storyboar.Completed += delegate
            {
                foreach (CanvasPositonAinimationParam aniParam in aniParams)
                {
                    // Writing the local Canvas values after the Stop animations end makes the end
                    // position permanent.
                    Canvas.SetLeft(aniParam.Target, aniParam.To.Left);
                    Canvas.SetTop(aniParam.Target, aniParam.To.Top);
                }
                if (null != callback)
                {
                    // The callback runs only after every element has been placed, so it sees final
                    // positions.
                    callback();
                }
            };

            storyboar.Begin();
        }
        
        /// <summary>
        /// Linear variant of FirstAndLastPageAinimation: Stop fill during the move, then the end
        /// positions are written as local values and the callback runs.
        /// </summary>
        public static void CanvasPositonAinimation(List<CanvasPositonAinimationParam> aniParams, TimeSpan duration, Action callback = null)
        {
            Storyboard storyboar = new Storyboard();

            foreach (CanvasPositonAinimationParam aniParam in aniParams)
            {
                if (aniParam.From.Left != aniParam.To.Left)
                {
                    DoubleAnimation lrAniLeft = new DoubleAnimation()
                    {
                        From = aniParam.From.Left,
                        To = aniParam.To.Left,
                        Duration = duration,
                        FillBehavior = FillBehavior.Stop
                    };
                    Storyboard.SetTarget(lrAniLeft, aniParam.Target);
                    Storyboard.SetTargetProperty(lrAniLeft, new PropertyPath("(Canvas.Left)"));
                    storyboar.Children.Add(lrAniLeft);
                }

                if (aniParam.From.Top != aniParam.To.Top)
                {
                    DoubleAnimation lrAniTop = new DoubleAnimation()
                    {
                        From = aniParam.From.Top,
                        To = aniParam.To.Top,
                        Duration = duration,
                        FillBehavior = FillBehavior.Stop
                    };
                    Storyboard.SetTarget(lrAniTop, aniParam.Target);
                    Storyboard.SetTargetProperty(lrAniTop, new PropertyPath("(Canvas.Top)"));
                    storyboar.Children.Add(lrAniTop);
                }
            }

            storyboar.Completed += delegate
            {
                foreach (CanvasPositonAinimationParam aniParam in aniParams)
                {
                    Canvas.SetLeft(aniParam.Target, aniParam.To.Left);
                    Canvas.SetTop(aniParam.Target, aniParam.To.Top);
                }
                if (null != callback)
                {
                    callback();
                }
            };

            storyboar.Begin();
        }
        #endregion

        #region 并发动画

        /// <summary>
        /// Animates any number of element-property pairs together; unlike the position methods
        /// there is no From/To equality check, so a pair with equal values still adds an animation,
        /// and the default fill holds the end values.
        /// </summary>
        public static void MultiAnimation(List<MulitAniParam> aniParams, TimeSpan duration, EventHandler callback = null)
        {
            Storyboard storyboar = new Storyboard();

            foreach (MulitAniParam o in aniParams)
            {
                DoubleAnimation aniTemp = new DoubleAnimation()
                {
                    From = o.From,
                    To = o.To,
                    Duration = duration
                };
                Storyboard.SetTarget(aniTemp, o.Target);
                // The property name is wrapped in parentheses as in SizePropertyAnimation, e.g.
                // "Opacity" becomes "(Opacity)".
                Storyboard.SetTargetProperty(aniTemp, new PropertyPath("(" + o.PropertyName + ")"));
                storyboar.Children.Add(aniTemp);
            }

            // Raised once, after every animation in the list has finished.
            if (null != callback)
                storyboar.Completed += callback;

            storyboar.Begin();
        }

        #endregion

    }

    /// <summary>
    /// 并发动画参数
    /// </summary>
    public struct MulitAniParam
    {
        private FrameworkElement _target;
        /// <summary>
        /// 目标
        /// </summary>
        public FrameworkElement Target
        {
            get { return _target; }
            set { _target = value; }
        }
        /// <summary>
        /// Plain property name without parentheses; MultiAnimation adds them when building the
        /// path.
        /// </summary>
        private string _propertyName;

        public string PropertyName
        {
            get { return _propertyName; }
            set { _propertyName = value; }
        }

        private double _from;
        /// <summary>
        /// 起始值
        /// </summary>
        public double From
        {
            get { return _from; }
            set { _from = value; }
        }
        private double _to;
        /// <summary>
        /// 结束值
        /// </summary>
        public double To
        {
            get { return _to; }
            set { _to = value; }
        }

        /// <summary>
        /// A default-constructed struct leaves Target and PropertyName null and both values at 0.
        /// </summary>
        public MulitAniParam(FrameworkElement target, string properyName, double @from, double to)
        {
            _target = target;
            _propertyName = properyName;
            _from = from;
            _to = to;
        }
    }


    /// <summary>
    /// 画布坐标续动参数
    /// </summary>
    public struct CanvasPositonAinimationParam
    {
        /// <summary>
        /// The element whose Canvas.Left and Canvas.Top are animated.
        /// </summary>
        private FrameworkElement _target;

        public FrameworkElement Target
        {
            get { return _target; }
            set { _target = value; }
        }

        /// <summary>
        /// Start position; each axis is compared with To to decide whether that axis gets an
        /// animation.
        /// </summary>
        private CanvasPosition _from;

        public CanvasPosition From
        {
            get { return _from; }
            set { _from = value; }
        }

        /// <summary>
        /// End position; the list methods that take an Action also write it as the element's final
        /// local position.
        /// </summary>
        private CanvasPosition _to;

        public CanvasPosition To
        {
            get { return _to; }
            set { _to = value; }
        }

        public CanvasPositonAinimationParam(FrameworkElement target, CanvasPosition @from, CanvasPosition to)
        {
            _target = target;
            _from = from;
            _to = to;
        }
    }

    /// <summary>
    /// 画布坐标结构体
    /// </summary>
    public struct CanvasPosition
    {
        /// <summary>
        /// Value type: copies handed to parameter structs do not change when the original is
        /// modified.
        /// </summary>
        private double _left;

        public double Left
        {
            get { return _left; }
            set { _left = value; }
        }

        private double _top;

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
}
