/*
 * Collects control definitions from an XML element's child elements, together with the element's
 * type, pattern and number attributes. GroupsInfo extends this parsing with a bound.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ComponentInterface.Utils;

namespace ComponentInterface
{
    public class ControlsInfo
    {
        protected string mType = string.Empty;
        protected string mPattern = string.Empty;
        protected int mNumber = 0;
        private List<ControlInfo> mCtrls = new List<ControlInfo>();
        public ControlsInfo()
        {
        }
        /// <summary>
        /// Parse controls defination form given XML node
        /// </summary>
        /// <param name="node">XMlNode</param>
        /// <returns>ControlsInfo after parsing</returns>
        public virtual  ControlsInfo ParseXml(XmlElement node)
        {
            // A null node yields null; otherwise the same instance is returned after filling. A
            // second call appends more controls to the list rather than replacing it.
            if (node == null)
                return null;
            foreach (XmlNode childNode in node.ChildNodes)
            {
                XmlElement child = childNode as XmlElement;
                if (child == null)
                    continue;
                // Children that ControlInfo.Parse rejects with null are dropped.
                ControlInfo cInfo = ControlInfo.Parse(child);
                if (cInfo != null)
                    mCtrls.Add(cInfo);
            }
            mType = node.GetAttribute("type");
            mPattern = node.GetAttribute("pattern");
            mNumber = MathUtils.ParseInt(node.GetAttribute("number"));
            return this;
        }

        public List<ControlInfo> Controls
        {
            get { return mCtrls; }
        }

        public string Pattern
        {
            get { return mPattern; }
        }
        public string Type
        {
            get { return mType; }
        }
    }
}
