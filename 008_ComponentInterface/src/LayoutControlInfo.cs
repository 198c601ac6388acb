/*
 * Builds the list of group controls of a page from a layout element. Parse accepts only the
 * absolute layout tag. For each child element it takes the matching prototype from UIInfoFactory,
 * clones it, parses the clone, and keeps it with its page when parsing succeeds.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ComponentInterface
{
    /// <summary>
    /// 布局控件
    /// </summary>
    public class LayoutControlInfo
    {
        /// <summary>
        /// 布局信息
        /// </summary>
        private LayoutInfo mLayout = new LayoutInfo();
        /// <summary>
        /// 组控件集
        /// </summary>
        private List<GroupUIInfo> mGroups = new List<GroupUIInfo>();

        /// <summary>
        /// 获取布局类型
        /// </summary>
        /// <param name="layout">控件字符串</param>
        /// <returns></returns>
        private static LayoutType GetLayoutType(string layout)
        {
            // The tag must match exactly, case included; any other name, such as eb:stacklayout,
            // is Unknown.
            if (layout.Equals("eb:absolutelayout"))
            {
                return LayoutType.Absolute;
            }
            return LayoutType.Unknown;
        }

        /// <summary>
        /// 解析XML
        /// </summary>
        /// <param name="page">XML节点所在页</param>
        /// <param name="node">XML节点</param>
        /// <returns></returns>
        public static LayoutControlInfo Parse(BookPageInfo page, XmlElement node)
        {

            LayoutType layoutType = GetLayoutType(node.Name);
            if (layoutType == LayoutType.Unknown)
            {
                return null;
            }
            LayoutControlInfo info = new LayoutControlInfo();
            info.mLayout.Type = layoutType;

            //解析属性节点，获取所有控件
            foreach (var n in node.ChildNodes)
            {
                XmlElement e = n as XmlElement;
                if (e != null)
                {//解析各个控件
                    // Child elements with no registered group type are skipped silently.
                    GroupUIInfo groupInfo = UIInfoFactory.GetGroupUI(e.Name);
                    if (groupInfo != null)
                    {
                        // The factory hands back its one shared prototype, so parsing into it
                        // directly would change every later lookup; the clone takes the parsed
                        // state instead.
                        GroupUIInfo cloneInfo = groupInfo.clone();
                        if (cloneInfo.Parse(e))
                        {
                            // A child that fails to parse is dropped, and the kept groups stay in
                            // document order.
                            cloneInfo.PageInfo = page;
                            info.mGroups.Add(cloneInfo);
                        }
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// 获取页中的所有控件
        /// </summary>
        public List<GroupUIInfo> GroupUIInfos
        {
            get { return this.mGroups; }
            set { this.mGroups = value; }
        }

        /// <summary>
        /// 获取布局类型
        /// </summary>
        public LayoutType Type
        {
            get { return this.mLayout.Type; }
            set { this.mLayout.Type = value; }
        }
    }
}
