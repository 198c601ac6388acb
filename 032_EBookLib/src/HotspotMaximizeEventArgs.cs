/*
 * Routed event arguments carrying a hotspot's shape and language ID, plus a rectangle that is
 * filled in later.
 */
using System;
using System.Windows;
using System.Windows.Shapes;

namespace EBookLib
{
    public delegate void HotspotMaximizeHandler(Object sender, HotspotMaximizeEventArgs e);

    /// <summary>
    /// 热区最大化: the hotspot's shape and language; the page fills in the shape's bounds.
    /// </summary>
    public class HotspotMaximizeEventArgs : RoutedEventArgs
    {
        public HotspotMaximizeEventArgs(Shape areaShape, int languageID, RoutedEvent routedEvt, object source)
            : base(routedEvt, source)
        {
            this.AreaShape = areaShape;
            this.LanguageID = languageID;
        }

        public Shape AreaShape { get; private set; }
        public int LanguageID { get; private set; }
        public Rect HotspotRect { get; private set; }

        /// <summary>
        /// HotspotRect has a private setter, so this is the only way to set it; until then it holds
        /// the default Rect.
        /// </summary>
        public void SetHotspotRect(Rect rect)
        {
            this.HotspotRect = rect;
        }
    }
}
