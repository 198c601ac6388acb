/*
 * Holds an eb:flash group control and writes it back as XML. Parse adds nothing to the base group
 * parsing, and ParseChild turns down every child. The flash data is the Flash-typed child that the
 * base lookup GetUIInfo returns. Source and Thumb read from that child, with Thumb falling back to
 * the base value. ToXML writes the child, the layout and the events.
 */
namespace ComponentInterface
{
    using System.Text;
    using System.Xml;
    using System.Reflection;
    using System.Security;

    public class FlashControlInfo : GroupUIInfo
    {
        public override GroupUIType GetUIType()
        { return GroupUIType.Flash; }
        public override string GetUITypeStr()
        { return "eb:flash"; }

        public FlashControlInfo() { }

        public FlashControlInfo(FlashControlInfo info)
            :base(info)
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

        public override bool ParseChild(XmlElement node)
        {
            return false;
        }

        public override GroupUIInfo clone()
        { return new FlashControlInfo(this); }

        private  FlashInfo GetFirstFlash()
        {
            // Null when the lookup finds nothing or the child is not a FlashInfo.
            BasicUIInfo info = GetUIInfo(BasicUIType.Flash);
            if (info == null)
            {
                return null;
            }
            return info as FlashInfo;
        }

        public string Source
        {
            get
            {
                FlashInfo info = GetFirstFlash();
                if (info == null)
                {
                    // Gives an empty string rather than null when there is no flash child.
                    return string.Empty;
                }
                return info.Source;
            }
        }

        public override string Thumb
        {
            get
            {
                FlashInfo info = GetFirstFlash();
                if (info == null)
                {
                    // Without a flash child the base thumbnail is used.
                    return base.Thumb;
                }
                return info.Thumb;
            }
        }

        public  BasicUIInfo GetInfo()
        {
            return GetFirstFlash();
        }

        public override string ToXML()
        {
            string bound = string.Format(
                "{0};{1};{2};{3}",
                Bound.X,
                Bound.Y,
                Bound.Width,
                Bound.Height);
            StringBuilder sb = new StringBuilder();
            // The tag name here is literal while the closing tag uses GetUITypeStr, so both must
            // stay eb:flash.
            sb.AppendLine(string.Format("<eb:flash id=\"{0}\" bound=\"{1}\"  editable=\"{2}\" style=\"{3}\" >",
                 Id, bound, CanEdit, Style));
            if (GetInfo() != null)
            {
                sb.AppendLine(GetInfo().ToXML());
            }
            if (Layout != null)
            {
                sb.AppendLine(Layout.ToXML());
            }
            // Events come after the flash child and the layout.
            foreach (EventInfo ei in mEvents)
            {
                sb.AppendLine(ei.ToXML());
            }
			sb.AppendLine(string.Format("</{0}>", GetUITypeStr()));
			return sb.ToString();
		}
	}
}
