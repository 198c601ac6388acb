/*
 * Routed event args that carry the Shape of the hotspot area that started playing; the shape is
 * set once at construction and is read-only afterwards.
 */
using System.Windows;
using System.Windows.Shapes;

namespace EBookLib
{
    /// <summary>
    /// 表示当热区的智趣音频开始且为第一个视频时触发声音
    /// </summary>
    public class HotspotClipStartEventArgs : RoutedEventArgs
    {
        public HotspotClipStartEventArgs(Shape areaShape, RoutedEvent routedEvt, object source)
            : base(routedEvt, source)
        {
            this.AreaShape = areaShape;
        }

        /// <summary>
        /// 放映该热区的图层Shape.
        /// </summary>
        public Shape AreaShape{get;private set;}
    }
}
