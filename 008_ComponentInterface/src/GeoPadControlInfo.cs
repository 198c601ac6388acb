/*
 * Holds an eb:geopad group control and writes it back as XML. Parse adds nothing to the base group
 * parsing, and ParseChild turns down every child element. The geopad data is the GeoPad-typed
 * child returned by the base lookup GetUIInfo. Source reads it, GetInfo exposes it, and ToXML
 * writes it along with the layout and events.
 */
namespace ComponentInterface
{
    using System.Text;
    using System.Xml;
    using System.Reflection;
    using System.Security;

    public class GeoPadControlInfo : GroupUIInfo
    {
        public override GroupUIType GetUIType()
        { return GroupUIType.GeoPad; }
        public override string GetUITypeStr()
        { return "eb:geopad"; }

        public GeoPadControlInfo() { }

        public GeoPadControlInfo(GeoPadControlInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// Copies through the copy constructor, which adds nothing to the base copy.
        /// </summary>
        public override GroupUIInfo clone()
        { return new GeoPadControlInfo(this); }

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

        private GeoPadInfo GetFirstGeoPad()
        {
            // Null when the lookup finds nothing or the child is not a GeoPadInfo; Source then
            // gives an empty string.
            BasicUIInfo info = GetUIInfo(BasicUIType.GeoPad);
            if (info == null)
            {
                return null;
            }
            return info as GeoPadInfo;
        }

        public string Source
        {
            get
            {
                GeoPadInfo info = GetFirstGeoPad();
                if (info == null)
                {
                    return string.Empty;
                }
                return info.Source;
            }
        }

        public BasicUIInfo GetInfo()
        {
            return GetFirstGeoPad();
        }

        /// <summary>
        /// The opening tag is written literally but closed through GetUITypeStr, so the two must
        /// match. The order is the geopad child, the layout, then events; the geopad child and the
        /// layout are written only when present.
        /// </summary>
        public override string ToXML()
        {
            // Example: X 10, Y 20, width 300 and height 40 give 10;20;300;40. Fractions use the
            // current culture's decimal separator.
            string bound = string.Format(
                "{0};{1};{2};{3}",
                Bound.X,
                Bound.Y,
                Bound.Width,
                Bound.Height);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("<eb:geopad id=\"{0}\" bound=\"{1}\"  editable=\"{2}\" style=\"{3}\" >",
                  Id, bound, CanEdit, Style));
            BasicUIInfo info = GetInfo();
            if (info != null)
            {
                sb.AppendLine(info.ToXML());
            }
            if (Layout != null)
            {
                sb.AppendLine(Layout.ToXML());
            }
            foreach (EventInfo ei in mEvents)
            {
                sb.AppendLine(ei.ToXML());
            }
			sb.AppendLine(string.Format("</{0}>", GetUITypeStr()));
			return sb.ToString();
		}
	}
}
