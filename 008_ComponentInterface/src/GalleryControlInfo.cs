/*
 * Models a gallery group control. Parsing goes no further than the common group attributes and
 * accepts no child elements of its own. GetInfo picks the File-typed entry from the inherited
 * control entries. ToXML writes the eb:gallery element with its id, bound, editable flag and
 * style, then that entry, the layout and each event.
 */
using System;
using System.Text;
using System.Xml;

namespace ComponentInterface
{
    /// <summary>
    /// 动画控件
    /// </summary>
    public class GalleryControlInfo : GroupUIInfo
    {
        public override GroupUIType GetUIType()
        {
            return GroupUIType.Gallery;
        }

        public override string GetUITypeStr()
        {
            return "eb:gallery";
        }

        public GalleryControlInfo()
        {
        }
        public GalleryControlInfo(GalleryControlInfo info)
            : base(info)
        {
        }
        public override bool Parse(System.Xml.XmlElement node)
        {
            if (!base.Parse(node))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returning false means the gallery itself claims no child element.
        /// </summary>
        public override bool ParseChild(System.Xml.XmlElement node)
        {
            return false;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override GroupUIInfo clone()
        {
            GalleryControlInfo info = new GalleryControlInfo(this);
            return info;
        }
        public BasicUIInfo GetInfo()
        {
            BasicUIInfo info = null;
            // The loop keeps the last File-typed entry it meets and gives null when there is none.
            foreach (var x in ControlInfos)
            {
                BasicUIType t = x.GetUIType();
                if (t == BasicUIType.File)
                {
                    info = x as MediaFileInfo;
                }
            }
            return info;
        }

        public override string ToXML()
        {
            StringBuilder sb = new StringBuilder();
            // A Rect at 0,0 sized 640 by 480 is written as "0;0;640;480".
            string bound = string.Format("{0};{1};{2};{3}", Bound.X, Bound.Y, Bound.Width, Bound.Height);
            sb.AppendLine(string.Format("<{0} id=\"{1}\" bound=\"{2}\" editable=\"{3}\" style=\"{4}\" >"
                                             , this.GetUITypeStr(), this.Id, bound, CanEdit, this.Style));
            if (this.GetInfo() != null)
            {
                sb.AppendLine(this.GetInfo().ToXML());
            }
            if (Layout != null)
            {
                sb.AppendLine(Layout.ToXML());
            }
            foreach (var e in mEvents)
            {
                sb.AppendLine(e.ToXML());
            }
            // The closing tag reuses GetUITypeStr, so it always matches the opening one.
            sb.AppendLine(String.Format("</{0}>", this.GetUITypeStr()));
            return sb.ToString();
        }
    }
}
