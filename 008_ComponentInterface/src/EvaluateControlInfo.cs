/*
 * Models an evaluation group control. Parse reads the common group attributes through the base and
 * then the card type from the type attribute; question child elements are accepted but not stored.
 * Source and GetInfo find the File-typed entry among the inherited control entries. ToXML writes
 * the opening eb:evaluate tag, then that entry, the layout and each event, then the closing tag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows;

namespace ComponentInterface
{
    /// <summary>
    /// 评价组控件
    /// </summary>
    public class EvaluateControlInfo : GroupUIInfo
    {
        /// <summary>
        /// 获取控件类型
        /// </summary>
        /// <returns></returns>
        public override GroupUIType GetUIType()
        {
            return GroupUIType.Evaluate;
        }

        /// <summary>
        /// 控件类型字符串
        /// </summary>
        /// <returns></returns>
        public override string GetUITypeStr()
        {
            return "eb:evaluate";
        }

        /// <summary>
        /// 习题控件
        /// </summary>
        private List<ControlInfo> mControls = new List<ControlInfo>();

        private string evalCardType = null;

        protected string mSrc = string.Empty;

        public EvaluateControlInfo()
        { }
        public EvaluateControlInfo(EvaluateControlInfo info)
            : base(info)
        {
            // Only the card type is copied here. mSrc starts empty in the copy, so its Source is
            // looked up again on first use.
            this.evalCardType = info.EvalCardType;
        }

        /// <summary>
        /// 解析XML节点
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public override bool Parse(XmlElement node)
        {
            if (!base.Parse(node))
            {
                return false;
            }
            this.evalCardType = node.GetAttribute("type");
            return true;
        }

        public override bool ParseChild(System.Xml.XmlElement node)
        {
            // A question child is reported as handled, but nothing is kept from it.
            if (node.Name.Equals("question"))
            {
                return true;
            }
            return false;
        }

        public string EvalCardType
        {
            get { return this.evalCardType; }
            set { this.evalCardType = value; }
        }

        public string Source
        {
            get
            {
                // The first non-empty source found is cached in mSrc, and after that the control
                // entries are not consulted again. An empty result is not cached, so the lookup
                // repeats until a source is found.
                if (string.IsNullOrEmpty(mSrc))
                {
                    MediaFileInfo info = GetInfo() as MediaFileInfo;
                    if (info != null)
                    {
                        mSrc = info.Source;
                        return info.Source;
                    }
                    return string.Empty;
                }
                else
                {
                    return mSrc;
                }
            }
        }

        public BasicUIInfo GetInfo()
        {
            BasicUIInfo info = null;
            // Every entry is checked, so if several are of File type the last one wins; if none
            // is, the result is null.
            foreach (var x in ControlInfos)
            {
                BasicUIType t = x.GetUIType();
                if (t == BasicUIType.File)
                {
                    info = x as MediaFileInfo;
                }
            }
            return info;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override GroupUIInfo clone()
        {
            EvaluateControlInfo info = new EvaluateControlInfo(this);
            return info;
        }

        public override string ToXML()
        {
            StringBuilder sb = new StringBuilder();
            // The bound is flattened as X;Y;Width;Height, so a Rect at 10,20 sized 300 by 200
            // gives "10;20;300;200".
            string bound = string.Format("{0};{1};{2};{3}", Bound.X, Bound.Y, Bound.Width, Bound.Height);
            // A null card type is written as an empty string and any other value is lowercased;
            // CanEdit prints as True or False.
            sb.AppendLine(string.Format("<{0} id=\"{1}\" bound=\"{2}\" type=\"{3}\" editable=\"{4}\" style=\"{5}\" >"
                                             , GetUITypeStr(), this.Id, bound, (this.EvalCardType ?? string.Empty).ToLower(), CanEdit, this.Style));
            if (GetInfo() != null)
            {
                sb.AppendLine(GetInfo().ToXML());
            }
            if (Layout != null)
            {
                sb.AppendLine(Layout.ToXML());
            }
            foreach (var e in mEvents)
            {
                sb.AppendLine(e.ToXML());
            }
            sb.AppendLine(String.Format("</{0}>", this.GetUITypeStr()));
            return sb.ToString();
        }
    }
}
