/*
 * Models an elliptical hotspot on a page whose position and size come from the Width, Height,
 * Canvas.Left and Canvas.Top attributes. Parse fills the shared hotspot fields first and then the
 * geometry. Bound converts between the four integer fields and a Rect, and both clone and ToXML go
 * through Bound.
 */
using System.Xml;
using System.Windows;

namespace ComponentInterface
{
    /// <summary>
    /// 椭圆形状
    /// </summary>
    public class EllipseInfo : HotsoptInfo
    {
        public int Top = 0;
        public int Left = 0;
        public int Width = 0;
        public int Height = 0;

        public EllipseInfo(BookPageInfo bookInfo)
            : base(bookInfo)
        {
        }
        public EllipseInfo(EllipseInfo info)
            : base(info)
        {
        }
        /// <summary>
        /// 解析XML节点
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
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
            // Each missing or non-numeric attribute becomes -1 through ParseInt.
            this.Width = ParseInt(node.GetAttribute("Width"));
            this.Height = ParseInt(node.GetAttribute("Height"));
            this.Left = ParseInt(node.GetAttribute("Canvas.Left"));
            this.Top = ParseInt(node.GetAttribute("Canvas.Top"));

            return true;
        }

        /// <summary>
        /// 边界矩形
        /// </summary>
        public override Rect Bound
        {
            set
            {
                // Casting to int truncates toward zero, so a Rect of width 10.7 stores 10.
                Width = (int)value.Width;
                Height = (int)value.Height;
                Left = (int)value.X;
                Top = (int)value.Y;
            }
            get
            {
                return new Rect(Left, Top, Width, Height);
            }
        }
        public override HotsoptInfo clone()
        {
            // The base copy constructor copies only the hotspot fields, so the geometry is carried
            // over by assigning Bound right after.
            EllipseInfo info = new EllipseInfo(this);
            info.Bound = this.Bound;
            return info;
        }

        public override string ToXML()
        {
            string s =
                string.Format("<Ellipse Width=\"{0}\" Height=\"{1}\" Canvas.Left=\"{2}\" Canvas.Top=\"{3}\" eb:HotspotControl.Audio=\"{4}\" Panel.ZIndex=\"{5}\">",
                                this.Bound.Width,
                                this.Bound.Height,
                                this.Bound.Left,
                                this.Bound.Top,
                                this.Audio,
                                this.ZIndex);
            // The base adds the pop-up menu markup, if any, so it sits between the opening and
            // closing Ellipse tags.
            s += base.ToXML();
            s += "</Ellipse>";
            return s;
        }
    }
}
