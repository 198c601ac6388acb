/*
 * Holds the parsed settings of an eb:audio group control and writes them back as XML. Parse runs
 * the base group parsing and then reads the src attribute. ParseChild turns down every child
 * element. Source prefers that attribute and otherwise falls back to the first child when it is a
 * MediaFileInfo. ToXML writes the opening tag, the audio child that GetInfo finds, the layout, and
 * the closing tag.
 */
namespace ComponentInterface
{
    using System.Text;
    using System.Xml;
    using System.Security;

    public class AudioControlInfo : GroupUIInfo
    {
        /// <summary>
        /// Raw src attribute. GetAttribute gives an empty string when it is missing, which sends
        /// Source to the child fallback.
        /// </summary>
        protected string mSrc = string.Empty;

        public override GroupUIType GetUIType()
        { return GroupUIType.Audio; }
        public override string GetUITypeStr()
        { return "eb:audio"; }

        public AudioControlInfo()
        {

        }

        public AudioControlInfo(AudioControlInfo info)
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
        { return new AudioControlInfo(this); }

        public string Source
        {
            get
            {
                // Example: with src empty and a first child MediaFileInfo whose Source is a.mp3,
                // the result is a.mp3; with no children it is an empty string.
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

        public BasicUIInfo GetInfo()
        {
            BasicUIInfo info = null;
            // Each Audio-typed child overwrites info, so the last one wins; the as cast gives null
            // if that child is not an AudioInfo.
            foreach (BasicUIInfo uiinfo in ControlInfos)
            {
                BasicUIType eType = uiinfo.GetUIType();
                if (eType == BasicUIType.Audio)
                {
                    info = uiinfo as AudioInfo;
                }
            }
            return info;
        }
        /// <summary>
        /// Bound is written as X;Y;Width;Height, for example 10;20;300;40. The src attribute read
        /// by Parse is written when it is non-empty.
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
            // The src value is escaped so quotes, ampersands and angle brackets stay valid inside
            // the attribute.
            sb.AppendLine(string.Format("<{0} id=\"{1}\" bound=\"{2}\" editable=\"{3}\" style=\"{4}\"{5} >",
               GetUITypeStr(), Id, 
               bound, CanEdit, Style,
               string.IsNullOrEmpty(mSrc) ? string.Empty : string.Format(" src=\"{0}\"", SecurityElement.Escape(mSrc))));
            BasicUIInfo info = GetInfo();
            if (info != null)
            {
                sb.AppendLine(info.ToXML());
            }
            if (Layout != null)
            {
                sb.AppendLine(Layout.ToXML());
            }
            sb.AppendLine(string.Format("</{0}>",GetUITypeStr()));
            return sb.ToString();
        }
    }
}
