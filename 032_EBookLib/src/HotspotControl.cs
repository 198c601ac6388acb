/*
 * Builds and manages the hotspots of one BookPageControl. On load it registers routed handlers on
 * the page, defers InitHotspots to create Hotspot objects from the page's PageInfo, and places
 * their area shapes and images on the page and their text controls in an inner panel. It also
 * starts a 500 ms timer that ticks each hotspot and hides the menus of the others. Clicking a
 * hotspot resets every other hotspot in the static Hotspot.AllHotspots list, which all such
 * controls share, to Normal. Unload undoes all of this and clears that shared list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Shapes;
using System.Windows.Input;

using EBookLib;
using Model;
using ComponentInterface;

namespace EBookLib
{
    /// <summary>
    /// 该类包含了对热区的全部操作。
    /// </summary>
    public class HotspotControl : StackPanel
    {
        #region Fields

        /// <summary>
        /// Host page that receives the area shapes, images and routed handlers, and that supplies
        /// this control's size and PageInfo.
        /// </summary>
        private BookPageControl mBookPage;

        /// <summary>
        /// Holds the hotspots' text controls inside a margin; it is added to this control on load
        /// and removed on unload.
        /// </summary>
        private StackPanel mInnerPanel;

        /// <summary>
        /// A new timer is created on each load; it is stopped and set to null on unload.
        /// </summary>
        private DispatcherTimer mDispatcherTimer;

        #endregion // Fields.

        #region Constructors and Destructors.

        public HotspotControl(BookPageControl bookPage)
        {
            this.mBookPage = bookPage;

            // The size is copied once, so later resizes of the page are not followed.
            this.Width = mBookPage.Width;
            this.Height = mBookPage.Height;

            this.Background = new SolidColorBrush(Colors.White);

            this.Hotspots = new List<Hotspot>();

            this.mInnerPanel = new StackPanel() { Margin = new Thickness(60, 30, 50, 20) };

            this.Loaded += HotspotControl_Loaded;
            this.Unloaded += HotspotControl_Unloaded;

            // Handlers are registered here and again on every load. RemoveHandler matches a new
            // delegate with the same target and method, so the remove-then-add in Loaded keeps a
            // single copy of each handler.
            mBookPage.AddHandler(Hotspot.HotspotClickedEvent, new HotspotClickedHandler(this.HotspotControl_Clicked));
            mBookPage.AddHandler(Hotspot.HotspotMaximizeEvent, new HotspotMaximizeHandler(HotspotControl_Maximize));
            mBookPage.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.HotspotControl_MouseDown));
        }

        #endregion // Constructors and Destructors

        #region Event Handlers.

        private void HotspotControl_Loaded(object sender, RoutedEventArgs e)
        {
            mBookPage.RemoveHandler(Hotspot.HotspotClickedEvent, new HotspotClickedHandler(this.HotspotControl_Clicked));
            mBookPage.RemoveHandler(Hotspot.HotspotMaximizeEvent, new HotspotMaximizeHandler(HotspotControl_Maximize));
            mBookPage.RemoveHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.HotspotControl_MouseDown));
            mBookPage.AddHandler(Hotspot.HotspotClickedEvent, new HotspotClickedHandler(this.HotspotControl_Clicked));
            mBookPage.AddHandler(Hotspot.HotspotMaximizeEvent, new HotspotMaximizeHandler(HotspotControl_Maximize));
            mBookPage.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.HotspotControl_MouseDown));

            // The hotspots are built later at Background priority, so the inner panel below is
            // attached before it has any text controls.
            this.InitHotspots();

            this.Children.Add(this.mInnerPanel);

            this.mDispatcherTimer = new DispatcherTimer();
            mDispatcherTimer.Tick += HotspotControl_Tick;
            mDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            mDispatcherTimer.Start();
        }

        private void HotspotControl_Unloaded(object sender, RoutedEventArgs e)
        {
            mBookPage.RemoveHandler(Hotspot.HotspotMaximizeEvent, new HotspotMaximizeHandler(HotspotControl_Maximize));
            mBookPage.RemoveHandler(Hotspot.HotspotClickedEvent, new HotspotClickedHandler(HotspotControl_Clicked));
            mBookPage.RemoveHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.HotspotControl_MouseDown));

            // For each hotspot, this unsubscribes its menu event, removes its visuals from the
            // page and the inner panel, and drops it from the shared static list.
            foreach (Hotspot hotspot in Hotspots)
            {
                hotspot.OnHideAllPopMenu -= OnHideAllPopMenu;

                if (hotspot.AreaShape != null)
                {
                    this.mBookPage.Children.Remove(hotspot.AreaShape);
                }

                if (hotspot.Image != null)
                {
                    this.mBookPage.Children.Remove(hotspot.Image);
                }

                if (hotspot.TextControl != null)
                {
                    this.mInnerPanel.Children.Remove(hotspot.TextControl);
                }

                Hotspot.AllHotspots.Remove(hotspot);
            }

            this.Hotspots.Clear();
            // Clears the shared static list entirely, not only this control's entries.
            Hotspot.AllHotspots.Clear();

            this.Children.Remove(this.mInnerPanel);

            if (this.mDispatcherTimer != null)
            {
                this.mDispatcherTimer.Tick -= new EventHandler(HotspotControl_Tick);
                this.mDispatcherTimer.Stop();

                this.mDispatcherTimer = null;
            }
        }

        /// <summary>
        /// 设置当前热区状态.
        /// </summary>
        public void HotspotControl_Tick(object sender, EventArgs e)
        {
            // Every hotspot is ticked, because the loop does not break. The last one whose
            // OnTickEvent returns true wins; for example, if items 1 and 3 return true, item 3
            // keeps its menu and all others are hidden.
            Hotspot hotspot = null;

            foreach (var item in this.Hotspots)
            {
                if (item.OnTickEvent())
                {
                    hotspot = item;
                }
            }

            if (hotspot != null)
            {
                //关闭菜单
                foreach (Hotspot item in Hotspots)
                {
                    if (!item.Equals(hotspot))
                    {
                        item.HideMenu();
                    }
                }
            }
        }
        #endregion // Event Handlers.

        #region Properties.

        /// <summary>
        /// 返回该控件当前页的所有热区
        /// </summary>
        public List<Hotspot> Hotspots{get;private set;}

        #endregion // Properties.

        #region Public Methods.

        public void InitHotspots()
        {
            // Runs after higher-priority dispatcher work. Once Hotspots has any entries, later
            // calls return early and do nothing.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Hotspots.Count > 0
                    || this.mBookPage.PageInfo == null
                    || this.mInnerPanel == null)
                {
                    return;
                }

                Hotspot hotsopt;

                foreach (var hotspotInfo in mBookPage.PageInfo.Hotsopts)
                {
                    hotsopt = new Hotspot(hotspotInfo);

                    hotsopt.OnHideAllPopMenu += OnHideAllPopMenu;
                    
                    Hotspots.Add(hotsopt);
                }


                foreach (var hotstop in Hotspots)
                {
                    // Tags each area shape with its hotspot's AudioID through
                    // BookPageControl.SetAudio.
                    BookPageControl.SetAudio(hotstop.AreaShape, hotstop.AudioID);

                    this.mBookPage.Children.Add(hotstop.AreaShape);

                    if (hotstop.Image != null)
                    {
                        this.mBookPage.Children.Add(hotstop.Image);
                    }

                    if (hotstop.TextControl != null)
                    {
                        this.mInnerPanel.Children.Add(hotstop.TextControl);
                    }

                    // A hotspot whose AudioID matches the static CurrentHotspot takes over its
                    // audio path and state, so the rebuilt page shows the same state that
                    // CurrentHotspot records.
                    if (Hotspot.CurrentHotspot != null && hotstop.AudioID == Hotspot.CurrentHotspot.AudioID)
                    {
                        hotstop.HotspotAudioPath = Hotspot.CurrentHotspot.HotspotAudioPath;

                        hotstop.State = Hotspot.CurrentHotspot.State;
                    }
                }

                // The hotspots are published to the static list only after setup, which lets the
                // click handler reach them from any control.
                Hotspot.AllHotspots.AddRange(this.Hotspots);

            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Hides every menu, including the menu of the hotspot that raised the event.
        /// </summary>
        private void OnHideAllPopMenu(object sender, RoutedEventArgs e)
        {
            foreach (Hotspot item in Hotspots)
            {
                item.HideMenu();
            }
        }

        /// <summary>
        /// 将被点击热区以外的所有热区状态设为Normal.
        /// </summary>
        private void HotspotControl_Clicked(object sender, HotspotClickedEventArgs e)
        {
            // Assumes the event came from a Hotspot; any other OriginalSource makes this cast
            // throw.
            Hotspot hotspot = (Hotspot)e.OriginalSource;

            // Because this iterates the shared static list, hotspots belonging to other
            // HotspotControls are also reset.
            foreach (Hotspot item in Hotspot.AllHotspots)
            {
                if (hotspot != item)
                {
                    item.State = HotspotState.Normal;
                }
            }
        }

        public Hotspot FetchHotspotAt(Point point)
        {
            List<Hotspot> result = new List<Hotspot>();
            // Hit-tests from this control at the point. The callback collects each hotspot whose
            // AreaShape is the visual hit and returns Continue, so every layer under the point is
            // examined.
            VisualTreeHelper.HitTest(this, null, resultCallback =>
            {
                result.AddRange(
                    Hotspots.Where(spot => spot.AreaShape == resultCallback.VisualHit as Shape)
                    );

                return HitTestResultBehavior.Continue;
            }, new PointHitTestParameters(point));

            // The highest ZIndex comes first; for example, shapes with ZIndex 1 and 3 under the
            // point give the one with 3. The result is null when nothing is hit.
            result = result.OrderByDescending(s => Panel.GetZIndex(s.AreaShape)).ToList();

            return result.FirstOrDefault();
        }

        #endregion // Public Methods

        #region Private Methods.

        private void HotspotControl_Maximize(object sender, HotspotMaximizeEventArgs e)
        {
            // Bounds is the axis-aligned rectangle around the shape's geometry, and the event args
            // pass it back to the raiser.
            Geometry shapeGeometry = Utils.GeometryHelper.GetShapeGeometry(e.AreaShape);
            e.SetHotspotRect(shapeGeometry.Bounds);
        }

        /// <summary>
        /// 按下的元素是播放按钮时，阻断事件继续向上传递
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HotspotControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // An element whose Tag reads "BtnPlay" marks the event handled, which stops it from
            // bubbling above the page.
            FrameworkElement frameworkElement = e.OriginalSource as FrameworkElement;
            if (frameworkElement != null && frameworkElement.Tag != null)
            {
                if (frameworkElement.Tag.ToString() == "BtnPlay")
                {
                    e.Handled = true;
                }
            }
        }

        #endregion // Private Methods.
    }
}
