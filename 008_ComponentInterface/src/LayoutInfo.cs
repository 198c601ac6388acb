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
        /// The style key that marks a pop-up layout. It is also the style written when none is set.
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
                // Parses lazily but, unlike GetStyle, keeps the raw string, so ToXML still sees
                // it.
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
            // After the first call the raw style is cleared, so a later ToXML writes "pop" in
            // place of the original style. ResetStyle restores a raw string and forces a new
            // parse.
            if (mStyleCollection == null)
            {
                mStyleCollection = new StyleCollection();
                mStyleCollection.Parse(mStyle);
                //样式制作后记得清空，减少内存占用;
                mStyle = string.Empty;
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
            //如果为空
            string style = string.IsNullOrEmpty(mStyle) ? LayoutInfo.POP : mStyle;

            // An empty style is written as "pop". For example, a Grid layout with no style gives
            // <layout src="grid" style="pop" />. The layout type goes in the src attribute.
            return string.Format("<layout src=\"{0}\" style=\"{1}\" />", Type.ToString().ToLower(), style);
        }
    }
}
