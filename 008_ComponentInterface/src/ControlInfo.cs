/*
 * Holds one entry of a hotspot pop-up menu, read from a control element: its id, title, order
 * index and whether it is chosen. The fields have no setters, so Parse is the only way to fill
 * them, and ToXML writes back only the id and title.
 */
using System;
using System.Xml;

namespace ComponentInterface
{
    /// <summary>
    /// 控件信息
    /// </summary>
    public class ControlInfo : ISerialize
    {
        /// <summary>
        /// 解析XML节点
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <returns></returns>
        public static ControlInfo Parse(XmlElement node)
        {
            // A missing id makes the element unusable. GetAttribute gives an empty string for an
            // absent attribute, so such nodes, nodes of another name and null all yield null,
            // which the caller skips.
            if (node == null || !node.Name.Equals("control") || string.IsNullOrEmpty(node.GetAttribute("id")))
            {
                return null;
            }
            ControlInfo info = new ControlInfo();
            info.mId = node.GetAttribute("id");
            // Any case of "true" marks the entry as chosen; an absent or other value leaves the
            // default false.
            if (node.GetAttribute("choice").Equals("true", StringComparison.CurrentCultureIgnoreCase))
            {
                info.mChoice = true;
            }
            // ParseInt maps an absent or non-numeric index to -1, so "3" gives 3 and "abc" gives
            // -1.
            info.mIndex = HotsoptInfo.ParseInt(node.GetAttribute("index"));
            info.mTitle = node.GetAttribute("title");
            return info;
        }

        /// <summary>
        /// 控件编号
        /// </summary>
        private string mId = string.Empty;
        /// <summary>
        /// 控件标题
        /// </summary>
        private string mTitle = string.Empty;
        /// <summary>
        /// 是否选中
        /// </summary>
        private bool mChoice;
        /// <summary>
        /// 顺序
        /// </summary>
        private int mIndex;

        /// <summary>
        /// 控件编号
        /// </summary>
        public string Id
        {
            get { return mId; }
        }
        /// <summary>
        /// 是否被选中的属性
        /// </summary>
        public bool Choice
        {
            get { return mChoice; }
        }
        /// <summary>
        /// 控件顺序
        /// </summary>
        public int Index
        {
            get { return mIndex; }
        }
        /// <summary>
        /// 控件标题
        /// </summary>
        public string Title
        {
            get { return mTitle; }
        }

        public string ToXML()
        {
            return string.Format("<control id=\"{0}\" title=\"{1}\"/>", System.Security.SecurityElement.Escape(Id), System.Security.SecurityElement.Escape(Title));
        }
    }
}
