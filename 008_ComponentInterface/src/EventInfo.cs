/*
 * Carries one event element of a group control: its action, style, target and method text, and the
 * group type it belongs to. Parse fills the text fields from the element's attributes. ActionType
 * turns the action text into an enum value through GetActionType, and ToXML writes that value back
 * with the style.
 */
namespace ComponentInterface
{
    using System;
    using System.Xml;
    using System.Security;

    public class EventInfo : ISerialize
    {
        private string action = string.Empty;
        private string style = string.Empty;
        private string target = string.Empty;
        private string method = string.Empty; 
        private GroupUIType _m;
        /// <summary>
        /// While this is Unknown, ActionType derives its result from the Action text on every read.
        /// </summary>
        private ActionType mAction;

        public EventInfo(GroupUIType type)
        {
            _m = type;
        }

        public void SetMothod(string m)
        {
            method = m;
        }

        public string Action { get { return action; } set { action = value; } }
        
        public string Style { get { return style; } set { style = value; } }

        public string Target { get { return target; } set { target = value; } }

        public string Method { get { return method; } set { method = value; } }

        public GroupUIType Type { get { return _m; } }

        public ActionType ActionType
        {
            get
            {
               if(mAction == ComponentInterface.ActionType.Unknown)
               {
                   return GetActionType(this.Action);
               }
               return mAction;
            }
        }

        public static EventInfo Parse(GroupUIType type, XmlElement node)
        {
            EventInfo info = new EventInfo(type);
            XmlAttributeCollection atts = node.Attributes;
            foreach (XmlAttribute att in atts)
            {
                // Attribute names other than method must match case exactly. Method matches
                // ignoring case, and any other attribute is ignored.
                if (att.Name.Equals("action"))
                {
                    info.action = att.Value;
                }
                else if (att.Name.Equals("style"))
                {
                    info.style = att.Value;
                }
                else if (att.Name.Equals("target"))
                {
                    info.target = att.Value;
                }
                else if (att.Name.Equals("method", StringComparison.CurrentCultureIgnoreCase))
                {
                    info.method = att.Value;
                }
            }
            return info;
        }


        public ActionType GetActionType(string action)
        {
            // Case is ignored, so Opened or CLOSED match. Any other text, including an empty
            // string, gives Unknown.
            if (action.Equals("opened", StringComparison.CurrentCultureIgnoreCase))
            {
                return ActionType.Opened;
            }
            else if (action.Equals("closed", StringComparison.CurrentCultureIgnoreCase))
            {
                return ActionType.Closed;
            }
            return ActionType.Unknown;
        }

        public static  string Convert(ActionType t)
        {
            // Unknown maps to an empty string here, whereas ToXML writes the lowercased enum name,
            // unknown.
            switch (t)
            {
                case ActionType.Opened:
                    return "opened";
                case ActionType.Closed:
                    return "closed";
                default:
                    return string.Empty;
            }
        }

        public string ToXML()
        {
            // Example: action text Opened gives ActionType.Opened, written as opened; text such as
            // click gives unknown.
            return string.Format("<event action=\"{0}\"  style=\"{1}\" />",
               ActionType.ToString().ToLower(), Style);
        }
    }
}
