/*
 * Action style "zoomout_anim". It animates the sender to the rectangle from GetParam(0) over
 * GlobalVariables.AnimDurTime, firing the begin handler before it starts and passing the end
 * handler to the storyboard. For controls other than media page and advanced card containers, it
 * also fades the global panel's background from black to transparent in half that time.
 */
using ComponentInterface;
using ComponentBase;
using System.Windows;
using System.Windows.Media.Animation;

namespace ComponentFactory.Style
{
    public class VideoControlMinStyle : IBaseActionStyle
    {
        protected event RoutedEventHandler mActionBegin;
        protected event RoutedEventHandler mActionEnd;

        public string Style
        {
            get { return "zoomout_anim"; }
        }

        public void Execute(object sender, EventInfo evt)
        {
            // Controls that report they cannot be shown at maximum size are left unanimated.
            if (sender is BaseControl && !((BaseControl)sender).CanMaxView())
            {
                return;
            }
            FrameworkElement ctrl = sender as FrameworkElement;
            IBaseControl bs = sender as IBaseControl;
            Rect rect = (Rect)bs.GetParam(0);
            Storyboard sto = AnimationHelper.GetAnimStory(ctrl,rect.X,rect.Y,rect.Width,rect.Height, GlobalVariables.AnimDurTime, mActionEnd);
            // Both kinds of container are left out of the background fade, so the panel behind
            // them keeps its background during the zoom.
            if (!(sender is MediaPortControl.MediaPageControlContainer)
                && !(sender is AdvancedCardControlContainer))            
            {
                AnimationHelper.AttachAnimation(
                    sto, 
                    GlobalVariables.GetPanel(), 
                    GlobalVariables.PanelBackColorPath,
                    AnimationHelper.GetBackgroundColorAnimation(System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Transparent, GlobalVariables.AnimDurTime / 2));
            }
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
            return new VideoControlMinStyle(){ mActionBegin = begin, mActionEnd = end };
        }
    }
}
