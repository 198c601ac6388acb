using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace AdvancedSurfaceTool
{
    /// <summary>
    /// A toolbar of the maximized surface. Its look is the template named by the resource key,
    /// found in SurfaceToolBars.xaml through SurfaceControl's resources; it fades in and out.
    /// </summary>
    public class SideToolBar : UserControl
    {
        protected SideToolBar(string templateKey, bool onRight)
        {
            ContentControl bar = new ContentControl();
            bar.SetResourceReference(ContentControl.TemplateProperty, templateKey);
            Content = bar;
            if (onRight)
            {
                Canvas.SetRight(this, 0);
            }
            Canvas.SetTop(this, 80);
        }

        protected ContentControl Bar
        {
            get { return (ContentControl)Content; }
        }

        public void BeginShow()
        {
            BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(200)));
        }

        public void BeginHide()
        {
            DoubleAnimation fade = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(200));
            fade.Completed += (s, e) => { Visibility = Visibility.Hidden; };
            BeginAnimation(OpacityProperty, fade);
        }
    }

    public class MaximizeLeftSideToolBar : SideToolBar
    {
        public MaximizeLeftSideToolBar() : base("LeftSideToolBarTemplate", false) { }

        public ContentControl LeftSideToolBarControl
        {
            get { return Bar; }
        }
    }

    public class MaximizeRightSideToolBar : SideToolBar
    {
        public MaximizeRightSideToolBar() : base("RightSideToolBarTemplate", true) { }

        public ContentControl RightSideToolBarControl
        {
            get { return Bar; }
        }
    }

    public class ShowLeftSideToolBar : SideToolBar
    {
        public ShowLeftSideToolBar() : base("ShowSideToolBarTemplate", false) { }
    }

    public class ShowRightSideToolBar : SideToolBar
    {
        public ShowRightSideToolBar() : base("ShowSideToolBarTemplate", true) { }
    }

    /// <summary>
    /// The cover shown over the focus area while a screenshot is taken.
    /// </summary>
    public class Mask : UserControl
    {
        public Mask()
        {
            Width = 160;
            Height = 160;
            Background = new SolidColorBrush(Color.FromArgb(0x7F, 0x00, 0x00, 0x00));
            IsHitTestVisible = false;
        }
    }
}
