/*
 * Animates a FrameworkElement's Height with a 200 ms storyboard under the style name scale_down,
 * raising a shared panel to the mask z-index as it starts. Begin and end handlers are attached
 * only through clone.
 */
using System;
using System.Windows;
using ComponentInterface;
using ComponentBase;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace ComponentFactory.Style
{
    /// <summary>
    /// 此类用于视频弹出视频时候缩放时候动画
    /// </summary>
    public class ScaleDownAniStyle : IBaseActionStyle
    {

        protected event RoutedEventHandler mActionBegin;

        protected event RoutedEventHandler mActionEnd;

        public string Style
        {
            get { return "scale_down"; }
        }

        public void Execute(object sender, EventInfo evt)
        {
            string attribute = "Height";
            FrameworkElement sender_ = sender as FrameworkElement;
            // AnimationHelper receives 0, the element's current Height and mActionEnd. The sender
            // must be a FrameworkElement, since a failed cast makes sender_.Height throw.
            Storyboard sb = AnimationHelper.SizePropertyAnimation(sender_,
                null, attribute, 0, sender_.Height, TimeSpan.FromMilliseconds(200), mActionEnd);

            // The begin handler runs and the global panel is raised to MaskZIndex before the
            // storyboard starts.
            if (mActionBegin != null) mActionBegin(sender, null);
            Panel.SetZIndex(GlobalVariables.GetPanel(), GlobalVariables.MaskZIndex);
            sb.Begin();
        }

        public IBaseActionStyle clone(RoutedEventHandler begin, RoutedEventHandler end)
        {
            // Returns a new instance carrying the given handlers, so this instance keeps its own.
            return new ScaleDownAniStyle() { mActionBegin = begin, mActionEnd = end };
        }

    }
}
