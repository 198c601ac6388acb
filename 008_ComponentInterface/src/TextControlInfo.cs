/*
 * Models a text group control that reads only the common group attributes, claims no child
 * elements, clones through its copy constructor and writes nothing in ToXML.
 */
using System.Xml;

namespace ComponentInterface
{
    /// <summary>
    /// 文本控件
    /// </summary>
    public class TextControlInfo : GroupUIInfo
    {
        public override GroupUIType GetUIType()
        {
            return GroupUIType.TextCtrl;
        }

        public override string GetUITypeStr()
        {
            return "eb:text";
        }

        public TextControlInfo()
        {
        }
        public TextControlInfo(TextControlInfo info)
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
        /// Returning false leaves every child element unclaimed by this control.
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
            return new TextControlInfo(this);
        }

        /// <summary>
        /// A text control adds an empty string when a page is written out.
        /// </summary>
        public override string ToXML()
        {
            return string.Empty;
        }
    }
}
