/*
 * Describes a radio button entry of a group control, with its checked state and inner text. Parse
 * reads the base fields and then both values, clone carries them into a copy, and ToXML writes
 * nothing for this entry.
 */
using System;
using System.Xml;

namespace ComponentInterface
{
    /// <summary>
    /// 单选按钮
    /// </summary>
    public class RadioInfo : BasicUIInfo
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        protected bool mCheck;
        /// <summary>
        /// 获取控件类型
        /// </summary>
        /// <returns></returns>
        public override BasicUIType GetUIType()
        {
            return BasicUIType.Radio;
        }

        public override string GetUITypeStr()
        {
            return "radio";
        }

        protected string mText = string.Empty;

        public RadioInfo()
        {
        }
        public RadioInfo(GroupUIInfo group, RadioInfo info)
            : base(info)
        {
            this.mText = info.mText;
            // Text and check state are copied after the base fields; the group argument is not
            // kept.
            this.mCheck = info.mCheck;
        }

        public override bool Parse(XmlElement node)
        {
            if (!base.Parse(node))
            {
                return false;
            }
            // Any case of "true" checks the button; other or missing values leave mCheck
            // unchanged, which is false on a new object.
            if (node.GetAttribute("check").Equals("true", StringComparison.CurrentCultureIgnoreCase))
            {
                this.mCheck = true;
            }
            // InnerXml keeps any child markup in the text as written.
            this.mText = node.InnerXml;
            return true;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override BasicUIInfo clone(GroupUIInfo group)
        {
            return new RadioInfo(group, this);
        }

        /// <summary>
        /// 标签文本
        /// </summary>
        public string Text
        {
            get { return this.mText; }
        }

        /// <summary>
        /// 标题
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.mText;
        }
        public override string ToXML()
        {
            return string.Empty;
        }
    }
}
