/*
 * Hotspot shaped by path markup taken from a Path element's Data attribute. Parse runs base
 * parsing, then keeps the markup and the bounds of its parsed geometry, which Bound returns. ToXML
 * wraps the base content in a Path element.
 */
namespace ComponentInterface
{
    using System.Collections.Generic;
    using System.Linq;

    using System.Xml;
    using System.Xml.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
	using System.IO;

    public class PathInfo : HotsoptInfo
    {
        public string Data = string.Empty;
        private Rect bounds = new Rect();

        public PathInfo(BookPageInfo bookInfo)
            : base(bookInfo)
        { }

        public PathInfo(PathInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// The copy constructor copies only base state, so Data and bounds are set in the
        /// initializer.
        /// </summary>
        public override HotsoptInfo clone()
        {
            return new PathInfo(this) 
            {
                Data = Data,
                bounds = bounds
            };
        }

        public override bool Parse(XmlElement node)
        {
            if (node == null)
            {
                return false;
            }
            if (!base.Parse(node))
            {
                return false;
            }
            Data = node.GetAttribute("Data");
            // Example: M 0,0 L 100,50 gives bounds X 0, Y 0, width 100, height 50. Markup that
            // Geometry cannot read throws.
            bounds = Geometry.Parse(Data).Bounds;
            return true;
        }

        public override Rect Bound { get { return bounds; } set { bounds = value; } }

        public override string ToXML()
        {
            string data = string.Format("<Path Data=\"{0}\" eb:HotspotControl.Audio=\"{1}\" Panel.ZIndex=\"{2}\">",
                Data, Audio, ZIndex);
            data += base.ToXML();
            data += "</Path>";
            return data;
        }

        private Rect CalcRect(IList<Point> points)
        {
            // Example: points (1,2) and (4,7) give X 1, Y 2, width 3, height 5. An empty list
            // makes Max throw.
            var xs = points.Select(p => p.X);
            var ys = points.Select(p => p.Y);
            var rect = new Rect
            {
                Width = xs.Max() - xs.Min(),
                Height = ys.Max() - ys.Min(),
                X = xs.Min(),
                Y = ys.Min()
            };
            return rect;
        }
    }
}
