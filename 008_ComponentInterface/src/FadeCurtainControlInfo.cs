/*
 * Describes a fade-curtain group that relies entirely on GroupUIInfo.Parse for its bound, style,
 * events, controls and layout, and ignores other child elements. It exposes the first fade-curtain
 * control it holds, and ToXML writes those parts back in the format Parse reads.
 */
using System.Text;
using System.Windows;
using System.Xml;
using ComponentInterface.Utils;

namespace ComponentInterface
{
    public class FadeCurtainControlInfo : GroupUIInfo
    {
        public override GroupUIType GetUIType()
        {
            return GroupUIType.FadeCurtain;
        }
        public override string GetUITypeStr()
        {
            return "eb:fadeCurtain";
        }

        public FadeCurtainControlInfo()
        {
        }

        public FadeCurtainControlInfo(FadeCurtainControlInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// Goes through the copy constructor, so the clone carries over this group's parsed
        /// controls, events and layout.
        /// </summary>
        public override GroupUIInfo clone()
        {
            return new FadeCurtainControlInfo(this);
        }

        public override bool Parse(XmlElement node)
        {

            if (!base.Parse(node))
                return false;

            return true;
        }

        /// <summary>
        /// Returning false means any child element the base parser does not handle is left unused.
        /// </summary>
        public override bool ParseChild(XmlElement node)
        {
            return false;
        }

        /// <summary>
        /// Finds the first control whose type is FadeCurtain; if that control is not a
        /// FadeCurtainInfo, the result is null.
        /// </summary>
        private FadeCurtainInfo GetFirstFadeCurtain()
        {
            BasicUIInfo curtainInfo = GetUIInfo(BasicUIType.FadeCurtain);
            if (curtainInfo == null)
                return null;
            return curtainInfo as FadeCurtainInfo;
        }

        public string Source
        {
            get
            {
                // Source is empty when the group has no fade-curtain control.
                FadeCurtainInfo curtainInfo = GetFirstFadeCurtain();
                if (curtainInfo == null)
                    return string.Empty;
                return curtainInfo.Source;
            }
        }
        public BasicUIInfo GetInfo()
        {
            return GetFirstFadeCurtain();
        }

        /// <summary>
        /// The fade curtain control and the layout are written when present. Events follow them
        /// in parsed order.
        /// </summary>
        public override string ToXML()
        {
            // Uses the same semicolon format that Parse splits; for example, a bound at 10,20
            // sized 300 by 200 gives "10;20;300;200".
            string bound = string.Format("{0};{1};{2};{3}", Bound.X, Bound.Y, Bound.Width, Bound.Height);

            StringBuilder buff = new StringBuilder();
            // The bool CanEdit formats as "True" or "False", which Parse compares ignoring case.
            // Style re-serializes the parsed style collection.
            buff.AppendLine(string.Format("<eb:fadeCurtain id=\"{0}\" bound=\"{1}\"  editable=\"{2}\" style=\"{3}\" >", Id,bound,CanEdit,Style));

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

            buff.AppendLine(string.Format("</{0}>",GetUITypeStr()));
            return buff.ToString();
        }
        
    }
}
