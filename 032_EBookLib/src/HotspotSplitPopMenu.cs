/*
 * Popup control for a hotspot. Once it is loaded and templated, it scales its template parts by
 * GlobalVariables' proportions, adds a HotspotPopButton and an empty HotspotSplitView for each
 * control entry that has a group, then clamps itself inside the book page. Call SetPosition before
 * the control loads, since the clamping reads its Canvas coordinates; an unset Left or Top is NaN,
 * which fails every comparison and leaves the position unchanged. Buttons call back to the page
 * through CreatePopView, and Hide only raises mHideEvent for the owner to act on.
 */
using ComponentBase;
using ComponentInterface;
using System.Windows;
using System.Windows.Controls;

namespace EBookLib
{
    /// <summary>
    /// 封装热点弹出视图，支持分束，嵌套
    /// </summary>
    public class HotspotSplitPopMenu : ContentControl
    {
        private HotsoptInfo mHotsoptInfo;
        private BookPageControl mBookPage;
        public event RoutedEventHandler mHideEvent;

        public HotspotSplitPopMenu(BookPageControl bookPage, HotsoptInfo info)
        {
            mHotsoptInfo = info;
            mBookPage = bookPage;
            Loaded += HotspotSplitPopMenu_Loaded;
        }

        void HotspotSplitPopMenu_Loaded(object sender, RoutedEventArgs e)
        {
            if (mHotsoptInfo == null)
            {
                return;
            }
            // Z-index 1001 places the popup above canvas siblings with a lower Z-index.
            Canvas.SetZIndex(this, 1001);
            var panel = Template.FindName("myPanel", this) as Panel;
            var myGrid = Template.FindName("myGrid", this) as Grid;
            var myArrow = Template.FindName("myArrow", this) as Grid;
            // Template sizes are divided by the proportions, e.g. a height of 60 with
            // HeightProportion 2 becomes 30.
            myGrid.Height /= GlobalVariables.HeightProportion;
            myArrow.Height /= GlobalVariables.HeightProportion;
            myArrow.Width /= GlobalVariables.WidthProportion;
            var margin = myArrow.Margin;
            margin.Left /= GlobalVariables.WidthProportion;
            margin.Bottom /= GlobalVariables.HeightProportion;
            myArrow.Margin = margin;
            foreach (var info in mHotsoptInfo.ControlInfos)
            {
                // Entries with no group info get no button or view.
                var group = mHotsoptInfo.GetGroupInfo(info.Id);
                if (group == null)
                    continue;
                ContentControl btn = CreateButton(group, info);
                HotspotSplitView view = new HotspotSplitView();
                panel.Children.Add(btn);
                panel.Children.Add(view);
            }
            FixCtrlPosition(myGrid);
        }

        public void SetPosition(double x, double y)
        {
            // The offsets are 50 and 45 units divided by the proportions, e.g. WidthProportion 2
            // shifts the popup left by 25.
            Canvas.SetLeft(this, x - 50.0 / GlobalVariables.WidthProportion);
            Canvas.SetTop(this, y - 45.0 / GlobalVariables.HeightProportion);
        }

        private ContentControl CreateButton(GroupUIInfo group, ControlInfo info)
        {
            var btn = new HotspotPopButton(this, group, info);
            return btn;
        }

        public void Hide()
        {
            if (mHideEvent != null)
            {
                mHideEvent(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// 根据布局分组信息创建弹出视图
        /// </summary>
        /// <param name="info"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public ComponentInterface.IBaseControl CreatePopView(GroupUIInfo info, ref ComponentInterface.IBaseActionStyle action)
        {
            return mBookPage.CreatePopView(info, ref action);
        }

        /// <summary>
        /// 使弹出视图适应页面，避免越界
        /// </summary>
        /// <param name="mainCtrl"></param>
        private void FixCtrlPosition(FrameworkElement mainCtrl)
        {
            //如果弹出视图超出左边，则视图位置调整为紧贴左边
            if (Canvas.GetLeft(this) < 0)
            {
                Canvas.SetLeft(this, 0);
            }
            else
            {
                //计算视图中控件占用的宽度
                double ctrlWidth = mHotsoptInfo.ControlInfos.Count * mainCtrl.ActualWidth / GlobalVariables.WidthProportion;
                //当左偏移量之和超出右边，则视图位置调整为紧贴右边
                if (ctrlWidth + Canvas.GetLeft(this) > mBookPage.Width)
                {
                    Canvas.SetLeft(this, mBookPage.Width - ctrlWidth);
                }
            }
            //如果弹出视图超出顶部，则视图位置调整为紧贴顶部
            if (Canvas.GetTop(this) < 0)
            {
                Canvas.SetTop(this, 0);
            }
        }
    }
}
