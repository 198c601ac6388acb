/*
 * Describes a third-party process group that reads a src attribute in addition to the common group
 * data. Source prefers that attribute and otherwise falls back to a file control among the
 * children. ToXML writes src only when it was set, so an empty value round-trips as absent.
 */
using System.Text;
using System.Xml;
namespace ComponentInterface
{
    public class Process3rdInfo : GroupUIInfo
    {
        protected string mSrc = string.Empty;

        public override GroupUIType GetUIType()
        {
            return GroupUIType.Proc3rd;
        }

        public override string GetUITypeStr()
        {
            return "eb:proc3rd";
        }

        public  Process3rdInfo()
        {
        }

        /// <summary>
        /// The base constructor copies the common group data, and src is copied here.
        /// </summary>
        public Process3rdInfo(Process3rdInfo info):base(info)
        {
            mSrc = info.mSrc;
        }

        public override bool Parse(XmlElement node)
        {
            if (!base.Parse(node))
                return false;
            mSrc = node.GetAttribute("src");
            return true;
        }

        /// <summary>
        /// No extra child elements are handled.
        /// </summary>
        public override bool ParseChild(XmlElement node)
        {
            return false;
        }

        public override GroupUIInfo clone()
        {
            return new Process3rdInfo(this);
        }

        /// <summary>
        /// With no src attribute and a first child file control whose src is "tool.exe", Source is
        /// "tool.exe". If the first child is not a MediaFileInfo, Source is empty even when a later
        /// child is one.
        /// </summary>
        public string Source
        {
            get
            {
                if (string.IsNullOrEmpty(mSrc))
                {
                    if (ControlInfos.Count > 0 && ControlInfos[0] is MediaFileInfo)
                        return (ControlInfos[0] as MediaFileInfo).Source;
                    return string.Empty;
                }
                return mSrc;
            }
        }
        /// <summary>
        /// Returns the last child whose type is File. A VideoInfo reports Video, so it is not
        /// picked here, even though Source accepts it.
        /// </summary>
        public BasicUIInfo GetInfo()
        {
            BasicUIInfo r = null;
            foreach (BasicUIInfo info in ControlInfos)
            {
                BasicUIType t =  info.GetUIType();
                if (t == BasicUIType.File)
                    r = info as MediaFileInfo;
                
            }
            return r;
        }
        /// <summary>
        /// The file control, the layout and the src attribute read by Parse are written when
        /// present. CanEdit is written as "True" or "False", which Parse reads back
        /// case-insensitively.
        /// </summary>
        public override string ToXML()
        {
            string bound = string.Format("{0};{1};{2};{3}", Bound.X, Bound.Y, Bound.Width, Bound.Height);

            StringBuilder buff = new StringBuilder();
            // mSrc is escaped and added with a leading space only when it is non-empty.
            buff.AppendLine(string.Format("<{0} id=\"{1}\" bound=\"{2}\" editable=\"{3}\" style=\"{4}\"{5}>",
            GetUITypeStr(), Id, bound, CanEdit, Style,
            string.IsNullOrEmpty(mSrc) ? string.Empty : string.Format(" src=\"{0}\"", System.Security.SecurityElement.Escape(mSrc))));

            if (GetInfo() != null)
                buff.AppendLine(GetInfo().ToXML());
            if (Layout != null)
                buff.AppendLine(Layout.ToXML());

            //Events
            foreach (EventInfo ev in mEvents)
            {
                buff.AppendLine(ev.ToXML());
            }
            buff.AppendLine(string.Format("</{0}>", GetUITypeStr()));

            return buff.ToString();
        }
    }
}
