using System;
using System.Collections.Generic;
using System.Xml;

namespace ComponentInterface
{
    /// <summary>
    /// 热点菜单信息
    /// </summary>
    public class PopMenuInfo
    {
        public PopMenuInfo() 
        {
        }

        /// <summary>
        /// 样式集
        /// </summary>
        private StyleCollection mStyleCollection;

        /// <summary>
        /// 菜单样式
        /// </summary>
        private string mStyle = string.Empty;
        /// <summary>
        /// 菜单控件集
        /// </summary>
        private List<ControlInfo> mControls = new List<ControlInfo>();

        /// <summary>
        /// 是否显示菜单
        /// </summary>
        private bool mVisible;

        /// <summary>
        /// 获取菜单中的控件
        /// </summary>
        public List<ControlInfo> Controls
        {
            get { return mControls; }
        }
        /// <summary>
        /// 解析XML节点
        /// </summary>
        /// <param name="node">XML节点</param>
        public void Parse(XmlElement node)
        {
            //如果节点为空，则返回
            if (node == null)
            {
                return;
            }
            //清除控件集中所有的控件
            this.mControls.Clear();
            // The control list is cleared first, so a re-parse replaces the previous controls and
            // does not add to them.
            this.mStyle = node.GetAttribute("style");
            this.mVisible = true;
            // Only the exact lowercase "false" hides the menu. A missing attribute or "False"
            // leaves it visible.
            if (node.GetAttribute("visible").Equals("false"))
            {
                this.mVisible = false;
            }

            //遍历节点控件属性，获不为空的控件集
            foreach (var n in node.ChildNodes)
            {
                XmlElement e = n as XmlElement;
                if (e != null)
                {
                    // Non-control elements and controls without an id give null and are skipped.
                    // Document order is kept.
                    ControlInfo info = ControlInfo.Parse(e);
                    if (info != null)
                    {
                        mControls.Add(info);
                    }
                }
            }
        }

        /// <summary>
        /// 获取菜单样式中具体某一属性的样式
        /// </summary>
        /// <param name="s">属性名</param>
        /// <returns></returns>
        public string GetStyle(string s)
        {
            // Parsed once on the first request, then the raw string is cleared, so Style
            // returns an empty string from then on.
            if (mStyleCollection == null)
            {
                mStyleCollection = new StyleCollection();
                mStyleCollection.Parse(this.mStyle);
                //样式集制作後记得清空样式
                this.mStyle = string.Empty;
            }
            if (mStyleCollection.ContainsKey(s))
            {
                return this.mStyleCollection[s];
            }
            return string.Empty;
        }

        /// <summary>
        /// 样式集
        /// </summary>
        public string Style
        {
            // The raw style text as read from XML. It is empty after the first GetStyle call.
            get
            {
                return this.mStyle;
            }
        }

        public bool Visible
        {
            get { return mVisible; }

        }
    }
}
