/*
 * Shows a templated button labelled with a control's title; clicking it makes the owning
 * HotspotSplitPopMenu create a pop-up view for the group, fits that view to the group's rectangle
 * when the returned style is zoomin_anim, and then hides the menu.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ComponentInterface;
using System.Windows.Controls.Primitives;
using ComponentBase;

namespace EBookLib
{
    /// <summary>
    /// 热字分屏查看浮动按钮
    /// </summary>
    public class HotspotPopButton : ContentControl
    {
        private GroupUIInfo _mInfo;
        private ControlInfo mCtrl;
        private HotspotSplitPopMenu mMenu;

        public HotspotPopButton(HotspotSplitPopMenu menu, GroupUIInfo group, ControlInfo info)
        {
            mMenu = menu;
            _mInfo = group;
            mCtrl = info;
            this.Loaded += new RoutedEventHandler(HotspotPopButton_Loaded);
        }

        void HotspotPopButton_Loaded(object sender, RoutedEventArgs e)
        {
            // The named template part exists only after the template is applied, so it is looked
            // up on Loaded; the template must contain a Button named myButton.
            Button btn = this.Template.FindName("myButton", this) as Button;
            btn.Click += new RoutedEventHandler(btn_Click);
            // Sizes are divided by the global proportions: a proportion of 2 turns a 40 px height
            // into 20 px.
            btn.MinWidth /= GlobalVariables.WidthProportion;
            btn.Height /= GlobalVariables.HeightProportion;
            btn.FontSize /= GlobalVariables.WidthProportion;
            btn.Content = mCtrl.Title;
        }

        void btn_Click(object sender, RoutedEventArgs e)
        {

            IBaseActionStyle style = null;
            // CreatePopView returns the view and reports its action style through the ref
            // argument.
            IBaseControl control = mMenu.CreatePopView(_mInfo, ref style);
            Rect rect = PositionHelper.GetRectInMask(this, _mInfo);
            // The style name is matched case-insensitively under the current culture.
            if (style != null && style.Style.Equals("zoomin_anim", StringComparison.CurrentCultureIgnoreCase))
            {
                control.SetParam(0, rect);
                //根据rect的大小来重新定义控件的大小布局。
                PositionHelper.SetBound(control as FrameworkElement, rect, false);
            }
            // The menu is hidden whether or not the view was resized.
            mMenu.Hide();
        }
    }
}
