/*
 * Holds the parsed settings of an eb:video group control and writes them back as XML. Parse runs
 * the base group parsing and then reads the src attribute, while ParseChild turns down every child
 * element. Source and Thumb prefer their own values and fall back to the first child when it is a
 * MediaFileInfo. ToXML writes the video child that GetInfo finds.
 */
namespace ComponentInterface
{
    using System.Text;
    using System.Xml;
    using System.Reflection;
    using System.Security;

    public class VideoControlInfo : GroupUIInfo
    {
        /// <summary>
        /// Raw src attribute. It is empty when the attribute is missing, which sends Source to the
        /// child fallback.
        /// </summary>
        protected string mSrc = string.Empty;

        public override GroupUIType GetUIType()
        { return GroupUIType.Video; }
        public override string GetUITypeStr()
        { return "eb:video"; }

        public VideoControlInfo()
        {

        }

        public VideoControlInfo(VideoControlInfo info)
            : base(info)
        {
            // Copying src here lets clone keep it.
            mSrc = info.mSrc;
        }

        public override bool Parse(System.Xml.XmlElement node)
        {
            // If the base parse fails, src is left unread.
            if (!base.Parse(node))
            {
                return false;
            }
            mSrc = node.GetAttribute("src");
            return true;
        }

        public override bool ParseChild(XmlElement node)
        {
            return false;
        }

        public override GroupUIInfo clone()
        { return new VideoControlInfo(this); }

        public string Source
        {
            get
            {
                // Example: with src empty and a first child MediaFileInfo whose Source is a.mp4,
                // the result is a.mp4; with no children it is an empty string.
                if (string.IsNullOrEmpty(mSrc))
                {
                    if (ControlInfos.Count > 0 && ControlInfos[0] is MediaFileInfo)
                    {
                        return (ControlInfos[0]as MediaFileInfo).Source;
                    }
                    return string.Empty;
                }
                return mSrc;
            }
        }

        public override string Thumb
        {
            get
            {
                // mThumb comes from the base class. When it is empty, the first child's thumbnail
                // is used, or else an empty string.
                if (!string.IsNullOrEmpty(mThumb))
                {
                    return mThumb;
                }
                if (ControlInfos.Count > 0 && ControlInfos[0] is MediaFileInfo)
                {
                    return (ControlInfos[0] as MediaFileInfo).Thumb;
                }
                return string.Empty;
            }
        }
        public BasicUIInfo GetInfo()
        {
            BasicUIInfo info = null;
            // Each Video-typed child overwrites info, so the last one wins; the as cast gives null
            // if that child is not a VideoInfo.
            foreach (BasicUIInfo uiinfo in ControlInfos)
            {
                BasicUIType eType = uiinfo.GetUIType();
                if (eType == BasicUIType.Video)
                {
                    info = uiinfo as VideoInfo;
                }
            }
            return info;
        }
        /// <summary>
        /// The media child and the layout are written only when present. Events follow them, so the
        /// order is media, layout, events. Bound is X;Y;Width;Height. The src attribute read by
        /// Parse is written when it is non-empty.
        /// </summary>
        public override string ToXML()
        {
            string bound = string.Format(
                "{0};{1};{2};{3}",
                Bound.X,
                Bound.Y,
                Bound.Width,
                Bound.Height);
            StringBuilder sb = new StringBuilder();
            // The src value is escaped so quotes, ampersands and angle brackets stay valid in the
            // attribute.
            sb.AppendLine(string.Format("<{0} id=\"{1}\" bound=\"{2}\" editable=\"{3}\" style=\"{4}\"{5} >",
               GetUITypeStr(), Id, 
               bound, CanEdit, Style,
               string.IsNullOrEmpty(mSrc) ? string.Empty : string.Format(" src=\"{0}\"", SecurityElement.Escape(mSrc))));
            if (GetInfo() != null)
            {
                sb.AppendLine(GetInfo().ToXML());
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
