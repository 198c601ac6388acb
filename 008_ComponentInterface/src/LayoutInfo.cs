using System;
using System.Collections.Generic;
using System.Xml;

namespace ComponentInterface
{
    /// <summary>
    /// 布局信息
    /// </summary>
    public class LayoutInfo : ISerialize
    {
        /// <summary>
        /// 构造
        /// </summary>
        public LayoutInfo()
        {
        }
        public LayoutInfo(LayoutType l)
        {
            this.Type = l;
        }

        /// <summary>
        /// The style key that marks a pop-up layout.
        /// </summary>
        public static string POP = "pop";

        /// <summary>
        /// 布局类型
        /// </summary>
        public LayoutType Type { get; set; }

        public ViewIconType IconType { get; set; }

        public int Columns { get; set; }

        /// <summary>
        /// 样式集
        /// </summary>
        private StyleCollection mStyleCollection;
        /// <summary>
        /// 布局样式
        /// </summary>
        private string mStyle = string.Empty;

        /// <summary>
        /// 载入样式
        /// </summary>
        /// <param name="s">样式</param>
        public void SetStyle(string s)
        {
            mStyle = s;
        }

        /// <summary>
        /// 重置样式
        /// </summary>
        /// <param name="s">样式</param>
        public void ResetStyle(string s)
        {
            SetStyle(s);
            // Dropping the collection makes the next IsPopControl or GetStyle parse the new
            // string.
            mStyleCollection = null;
        }

        /// <summary>
        /// 是否弹出类型
        /// </summary>
        public bool IsPopControl
        {
            get
            {
                // Parses lazily and, like GetStyle, keeps the raw string for ToXML.
                if (mStyleCollection == null)
                {
                    mStyleCollection = new StyleCollection();
                    mStyleCollection.Parse(mStyle);
                }

                return mStyleCollection.ContainsKey(POP);
            }
        }

        /// <summary>
        /// 获取class.style布局样式
        /// </summary>
        /// <param name="s">布局样式</param>
        /// <returns></returns>
        public string GetStyle(string s)
        {
            // The raw style is kept for ToXML. ResetStyle sets a new raw string and forces a new
            // parse.
            if (mStyleCollection == null)
            {
                mStyleCollection = new StyleCollection();
                mStyleCollection.Parse(mStyle);
            }
            if (mStyleCollection.ContainsKey(s))
            {
                return mStyleCollection[s];
            }
            return string.Empty;
        }

        /// <summary>
        /// 创建布局
        /// </summary>
        /// <param name="name">布局名</param>
        /// <param name="node">XML节点</param>
        /// <returns></returns>
        public static LayoutInfo Create(string name, XmlElement node)
        {
            LayoutInfo info = null;
            // Names match ignoring case. An unknown name returns null and the node is not read.
            if (name.Equals("stack", StringComparison.CurrentCultureIgnoreCase))
            {
                info = new LayoutInfo(LayoutType.Stack);
            }
            if (name.Equals("grid", StringComparison.CurrentCultureIgnoreCase))
            {
                info = new LayoutInfo(LayoutType.Grid);
            }
            if (name.Equals("absolute", StringComparison.CurrentCultureIgnoreCase))
            {
                info = new LayoutInfo(LayoutType.Absolute);
            }

            // With a null node the layout keeps an empty style.
            if (info != null && node != null)
            {
                info.mStyle = node.GetAttribute("style");
            }

            return info;
        }

        public string ToXML()
        {
            // What Create and GroupUIInfo.Parse read back: the type in src, the style as it was
            // given, and the columns (read for a grid). A Grid layout with no style and three
            // columns gives <layout src="grid" style="" col="3" />.
            return string.Format("<layout src=\"{0}\" style=\"{1}\" col=\"{2}\" />", Type.ToString().ToLower(), mStyle, Columns);
        }
    }
}
