/*
 * Describes a note group in which GroupUIInfo.Parse does all the reading and other child elements
 * are ignored. The note control among its children supplies Source, and ToXML writes the group
 * element with its note control, layout and events in the form Parse reads.
 */
using System.Text;
using System.Windows;
using System.Xml;
using ComponentInterface.Utils;

namespace ComponentInterface
{
    public class NoteControlInfo : GroupUIInfo
    {
        public override GroupUIType GetUIType()
        {
            return GroupUIType.Note;
        }
        public override string GetUITypeStr()
        {
            return "eb:note";
        }
        public NoteControlInfo()
        {
        }

        public NoteControlInfo(NoteControlInfo info)
            : base(info)
        {
        }

        public override bool Parse(XmlElement node)
        {

            if (!base.Parse(node))
                return false;

            return true;
        }

        /// <summary>
        /// Returning false means no extra child elements are taken.
        /// </summary>
        public override bool ParseChild(XmlElement node)
        {
            return false;
        }

        public override GroupUIInfo clone()
        {
            return new NoteControlInfo(this);
        }
        /// <summary>
        /// Scans every child and keeps the last Note-typed one, whereas GetNote returns the first;
        /// with a single note, both agree. If the last Note-typed control is not a NoteInfo, the
        /// result is null.
        /// </summary>
        public BasicUIInfo GetInfo()
        {
            BasicUIInfo r = null;
            foreach (BasicUIInfo info in ControlInfos)
            {
                BasicUIType t =  info.GetUIType();
                if (t == BasicUIType.Note)
                    r = info as NoteInfo;
                
            }
            return r;
        }
        public NoteInfo GetNote()
        {
            BasicUIInfo note = GetUIInfo(BasicUIType.Note);
            if (note == null)
                return null;
            return note as NoteInfo;
        }
        /// <summary>
        /// Empty when there is no note; otherwise uses the first note control.
        /// </summary>
        public string Source
        {
            get
            {
                NoteInfo info = GetNote();
                if (info == null)
                    return string.Empty;
                return info.Source;
            }
        }

        /// <summary>
        /// The note control and the layout are written when present. Events are written after
        /// them in parsed order.
        /// </summary>
        public override string ToXML()
        {
            // Written as X;Y;Width;Height, for example "5;5;120;80", which matches the four-part
            // bound Parse expects.
            string bound = string.Format("{0};{1};{2};{3}", Bound.X, Bound.Y, Bound.Width, Bound.Height);

            StringBuilder buff = new StringBuilder();
            // The opening and closing tags both use GetUITypeStr, so the element is eb:note.
            buff.AppendLine(string.Format("<{0} id=\"{1}\" bound=\"{2}\" editable=\"{3}\" style=\"{4}\" >", GetUITypeStr(),Id, bound,CanEdit, Style));

            if (GetInfo() != null)
            {
                buff.AppendLine(GetInfo().ToXML());
            }
            if (Layout != null)
            {
                buff.AppendLine(Layout.ToXML());
            }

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
