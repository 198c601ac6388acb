/*
 * Models an exercise group control that carries one parsed question. The question is read either
 * from the element itself, when it is named question, or from a question child through ParseChild.
 * IsSingleChoice checks the question's type, and ToXML writes nothing for this control.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ComponentInterface
{
    /// <summary>
    /// 习题组控件
    /// </summary>
    public class ExerciseControlInfo : GroupUIInfo
    {
        /// <summary>
        /// 获取控件类型
        /// </summary>
        /// <returns></returns>
        public override GroupUIType GetUIType()
        {
            return GroupUIType.Exercise;
        }

        /// <summary>
        /// 控件类型字符串
        /// </summary>
        /// <returns></returns>
        public override string GetUITypeStr()
        {
            return "eb:exercise";
        }

        public ExerciseControlInfo()
        { }
        public ExerciseControlInfo(ExerciseControlInfo info)
            : base(info)
        {
            // The copy shares the same QuestionInfo object as the source rather than a newly
            // parsed one.
            this.mQuestion = info.mQuestion;
        }

        /// <summary>
        /// 问题属性
        /// </summary>
        private QuestionInfo mQuestion;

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
            // Covers the case where this control is built directly from a question element.
            if (node.Name.Equals("question"))
            {
                this.mQuestion = QuestionInfo.Parse(node);
            }
            return true;
        }


        public override bool ParseChild(System.Xml.XmlElement node)
        {
            if (node.Name.Equals("question"))
            {
                // A later question child replaces any earlier one, so only the last is kept.
                this.mQuestion = QuestionInfo.Parse(node);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override GroupUIInfo clone()
        {
            ExerciseControlInfo info = new ExerciseControlInfo(this);
            return info;
        }

        public QuestionInfo Question
        {
            get
            {
                return mQuestion;
            }
        }
        /// <summary>
        /// 是否单选
        /// </summary>
        public bool IsSingleChoice
        {
            get 
            {
                // The type match ignores case, so SingleChoice and SINGLECHOICE both count; with
                // no question the answer is false.
                if (mQuestion != null && mQuestion.Type.Equals("singlechoice", StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 习题控件
        /// </summary>
        private List<ControlInfo> mControls = new List<ControlInfo>();

        public override string ToXML()
        {
            // An exercise control contributes an empty string when a page is written out.
            return string.Empty;
        }
    }
}
