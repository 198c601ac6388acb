/*
 * Describes a text label inside a group control. Parse keeps the element's inner markup as the
 * text and the for attribute as the id of another control. Depender then looks that control up
 * through the group the label was cloned into. Content and Text return the same string, and the
 * label writes nothing in ToXML.
 */
using System.Xml;
using System.Windows;
using System.Security;

namespace ComponentInterface
{
    /// <summary>
    /// 控件信息接口
    /// </summary>
    public class LabelInfo : BasicUIInfo
    {
        /// <summary>
        /// The group this label was cloned into. Only the copy constructor sets it, so a label
        /// built with the default constructor has none.
        /// </summary>
        protected GroupUIInfo M;

        /// <summary>
        /// 获取控件类型
        /// </summary>
        /// <returns></returns>
        public override BasicUIType GetUIType()
        {
            return BasicUIType.Lable;
        }

        /// <summary>
        /// 获取控件类型字符串
        /// </summary>
        /// <returns></returns>
        public override string GetUITypeStr()
        {
            return "label";
        }

        /// <summary>
        /// 标签
        /// </summary>
        protected string mText = string.Empty;

        /// <summary>
        /// 标签依赖的其他控件
        /// </summary>
        protected string mFor = string.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        public LabelInfo()
        {

        }
        public LabelInfo(GroupUIInfo group, LabelInfo info)
            : base(info)
        {
            M = group;
            mText = info.mText;
            mFor = info.mFor;
        }

        /// <summary>
        /// 解析XmlElement
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override bool Parse(XmlElement node)
        {
            // After the base fields, the label keeps InnerXml, so child markup such as <b>Hi</b>
            // is stored as that text rather than as plain Hi.
            if (!base.Parse(node))
            {
                return false;
            }
            
            //创建Lable类型控件
            mText = node.InnerXml;
            //记录依赖于的对象
            mFor = node.GetAttribute("for");


            return true;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override BasicUIInfo clone(GroupUIInfo group)
        {
            return new LabelInfo(group, this);
        }

        /// <summary>
        /// 标签内容，同Text
        /// </summary>
        public string Content
        {
            get { return mText; }
        }

        /// <summary>
        /// 标签文本
        /// </summary>
        public string Text
        {
            get { return mText; }
        }

        /// <summary>
        /// 依赖的对象
        /// </summary>
        public string For
        {
            get { return mFor; }
        }

        /// <summary>
        /// 标签依赖的对象
        /// </summary>
        public BasicUIInfo Depender
        {
            get
            {
                // An empty for means the label depends on nothing; otherwise the id is resolved
                // through the owning group M.
                if (string.IsNullOrEmpty(mFor))
                {
                    return null;
                }
                return M.GetUIInfo(mFor);
            }
        }

        public override string ToString()
        {
            return Text;
        }

        public override string ToXML()
        {
            return string.Empty;
        }
    }
}
