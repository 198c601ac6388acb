/*
 * Extends ControlsInfo parsing with the element's bound and backgroup attribute; MediaPortInfo
 * uses it for its group child.
 */
using System;
using System.Windows;
using System.Xml;
using ComponentInterface.Utils;

namespace ComponentInterface
{
    public class GroupsInfo: ControlsInfo
    {
        protected Rect mBound = new Rect();
        private string mBackGroup = string.Empty;

        public GroupsInfo()
        {
        }

        /// <summary>
        /// Returns null for a null node, because the base parse yields null and the cast keeps it.
        /// </summary>
        public static GroupsInfo Parse(XmlElement node)
        {
            GroupsInfo grp = new GroupsInfo();
            return grp.ParseXml(node) as GroupsInfo;
        }
        public override ControlsInfo ParseXml(XmlElement node)
        {
            ControlsInfo info = base.ParseXml(node);
            if (info == null) return null;
            string bound = node.GetAttribute("bound");
            if (!string.IsNullOrEmpty(bound))
            {
                string[] items = bound.Split(';');
                // Applied only for exactly four parts, such as "0;0;640;480"; otherwise the bound
                // keeps its zero default.
                if (items.Length == 4)
                {
                    mBound.X = MathUtils.ParseInt(items[0]);
                    mBound.Y = MathUtils.ParseInt(items[1]);
                    mBound.Width = MathUtils.ParseInt(items[2]);
                    mBound.Height = MathUtils.ParseInt(items[3]);
                }
            }
            mBackGroup = node.GetAttribute("backgroup");
            return this;
        }
    }
}
