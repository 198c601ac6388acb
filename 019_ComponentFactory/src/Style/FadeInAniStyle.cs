/*
 * Action style "fadein_anim". It runs a 500 ms fade-in storyboard on the sender and, when that
 * ends for a control that is not a pop control, animates its opacity from 0 to 1 over 800 ms.
 * clone makes a new instance that carries begin and end handlers. The begin handler fires just
 * before the storyboard starts, and the end handler is chained after AnimEnd.
 */
using System;
using System.Linq;
using ComponentInterface;
using ComponentBase;
using System.Windows;
using System.Windows.Media.Animation;

namespace ComponentFactory.Style
{
    public class FadeInAniStyle : IBaseActionStyle
    {
        protected event RoutedEventHandler mActionBegin;
        protected event RoutedEventHandler mActionEnd;

        public string Style
        {
            get { return "fadein_anim"; }
        }

        public void Execute(object sender, EventInfo evt)
        {
            // Controls that report they cannot be shown at maximum size are left unanimated.
            if (sender is BaseControl
               && !((BaseControl)sender).CanMaxView())
            {
                return;
            }

            FrameworkElement ctrl = sender as FrameworkElement;
            IBaseControl bs = sender as IBaseControl;
            // The sender must be an IBaseControl whose first parameter is a Rect, or the cast
            // throws.
            Rect rect = (Rect)bs.GetParam(0);

            RoutedEventHandler evtEnterEnd = new RoutedEventHandler(AnimEnd);
            if (null != mActionEnd)
            {
                evtEnterEnd += mActionEnd;
            }
            Storyboard sto = AnimationHelper.GetFadeInAnimation(ctrl, TimeSpan.FromMilliseconds(500), evtEnterEnd); 
            // With FillBehavior.Stop, the animated values are released when the storyboard
            // finishes.
            sto.FillBehavior = FillBehavior.Stop;
            if (null != mActionBegin)
            {
                mActionBegin(sender, null);
            }
            sto.Begin();
        }
        public IBaseActionStyle clone(RoutedEventHandler begin, RoutedEventHandler end)
        {
            return new FadeInAniStyle() { mActionBegin = begin, mActionEnd = end };
        }


        private void AnimEnd(object sender, EventArgs e)
        {
            if (sender is BaseControl
                && !((BaseControl)sender).GetControlInfo().IsPopControl)
            {
                // FadeOut is given a start of 0 and an end of 1, so it raises the opacity to fully
                // visible.
                FadeOut(sender as FrameworkElement, 0, 1d, TimeSpan.FromMilliseconds(800));
            }                     
        }

        private void FadeOut(FrameworkElement target,double from,double to, Duration duration)
        {
            Storyboard storyBoard = new Storyboard();

            DoubleAnimation animation = new DoubleAnimation();
            animation.From = from;
            animation.To = to;
            animation.Duration = duration;
            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
            storyBoard.Children.Add(animation);
            storyBoard.Begin();
        }
    }
}
