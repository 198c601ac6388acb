/*
 * Models an image group control. Parsing covers only the common group attributes and claims no
 * child elements. GetInfo finds the Img-typed entry among the inherited control entries. ToXML
 * writes the eb:img element with its id, bound, editable flag and style, followed by that entry's
 * img markup, the layout and each event.
 */
using System;
using System.Text;
using System.Windows;

namespace ComponentInterface
{
    /// <summary>
    /// 图象控件
    /// </summary>
    public class ImageControlInfo : GroupUIInfo
    {
        public override GroupUIType GetUIType()
        {
            return GroupUIType.ImageCtrl;
        }

        public override string GetUITypeStr()
        {
            return "eb:img";
        }

        public ImageControlInfo()
        {
        }
        public ImageControlInfo(ImageControlInfo info)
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
        /// The image control itself claims no child element.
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
            return new ImageControlInfo(this);
        }

        public BasicUIInfo GetInfo()
        {
            BasicUIInfo info = null;

            // Every entry is checked, so the last Img-typed one is kept; with none the result is
            // null.
            foreach (var x in ControlInfos)
            {
                BasicUIType t = x.GetUIType();
                if (t == BasicUIType.Img)
                {
                    info = x as ImageInfo;
                }
            }
            return info;
        }

        public override string ToXML()
        {
            // The bound is written as X;Y;Width;Height, so a Rect at 5,5 sized 100 by 80 gives
            // "5;5;100;80".
            string bound = string.Format("{0};{1};{2};{3}", Bound.X, Bound.Y, Bound.Width, Bound.Height);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("<{0} id=\"{1}\" bound=\"{2}\" editable=\"{3}\" style=\"{4}\" >"
                                             , this.GetUITypeStr(), this.Id, bound, CanEdit, this.Style));
            // The image child is written when present.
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
            // Closing with GetUITypeStr keeps the end tag matched to the opening eb:img.
            sb.AppendLine(String.Format("</{0}>", this.GetUITypeStr()));
            return sb.ToString();
        }
    }
}
