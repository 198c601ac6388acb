/*
 * Holds a question read from a question element: its style string and the ids of the previous and
 * next exercises, plus whatever the inherited ParseXml reads. Parse fills these fields first and
 * then hands the element to ParseXml. GetStyle parses the style string into a collection on first
 * use and answers lookups by key.
 */
using System.Xml;

namespace ComponentInterface
{
    /// <summary>
    /// 习题属性
    /// </summary>
    public class QuestionInfo : ControlsInfo
    {
        public QuestionInfo()
        {
        }

        /// <summary>
        /// 解析XML并构造QuestionInfo
        /// </summary>
        /// <param name="node">XML节点</param>
        /// <returns></returns>
        public static QuestionInfo Parse(XmlElement node)
        {

            // The initializer can set the private fields because Parse is a member of this class;
            // absent attributes give empty strings.
            QuestionInfo info = new QuestionInfo()
            {
                mStyle = node.GetAttribute("style"),
                mPrevExer = node.GetAttribute("prev"),
                mNextExer = node.GetAttribute("next"),
                
            };
            // The as cast turns any result of ParseXml that is not a QuestionInfo into null.
            return info.ParseXml(node) as QuestionInfo;
        }

        /// <summary>
        /// 获取特定属性的样式，如General.Style，确定问题的样式
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public string GetStyle(string s)
        {
            if (mStyleCollection == null)
            {
                mStyleCollection = new StyleCollection();
                // Only the first call parses; later calls reuse the collection, and a key that is
                // not present gives an empty string.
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
        private StyleCollection mStyleCollection;

        /// <summary>
        /// 习题样式
        /// </summary>
        private string mStyle = string.Empty;
        /// <summary>
        /// 下一习题
        /// </summary>
        private string mNextExer = string.Empty;
        /// <summary>
        /// 主习题
        /// </summary>
        private string mPrevExer = string.Empty;



        /// <summary>
        /// 下一习题
        /// </summary>
        public string Next
        {
            get
            {
                return this.mNextExer;
            }
        }
        /// <summary>
        /// 主习题
        /// </summary>
        public string Prev
        {
            get
            {
                return this.mPrevExer;
            }
        }

    }
}
