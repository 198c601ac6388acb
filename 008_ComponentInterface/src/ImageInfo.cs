/*
 * Describes an image entry of a group control, adding a time value and the id of a control it is
 * tied to on top of the shared media fields. Parse reads the media fields through the base and
 * then the time and for attributes. The copy constructor carries both extra values over, and ToXML
 * writes the escaped source and title as an img element.
 */
using System.Security;
using System.Xml;
using System.Windows;

namespace ComponentInterface
{
    public class ImageInfo : MediaFileInfo
    {
        /// <summary>
        /// 时间线
        /// </summary>
        protected int mTime;

        /// <summary>
        /// 获取控件类型
        /// </summary>
        /// <returns></returns>
        public override BasicUIType GetUIType()
        {
            return BasicUIType.Img;
        }

        /// <summary>
        /// 获取控件类型字符串
        /// </summary>
        /// <returns></returns>
        public override string GetUITypeStr()
        {
            return "img";
        }

        /// <summary>
        /// 依赖的控件
        /// </summary>
        protected string mFor = string.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ImageInfo()
        {

        }
        public ImageInfo(GroupUIInfo group,ImageInfo info)
            : base(info)
        {
            // Both extra fields are copied after the base has copied the media fields; the group
            // argument is not kept.
            mTime = info.mTime;
            mFor = info.mFor;
        }

        /// <summary>
        /// XML解析
        /// </summary>
        /// <param name="node">xml节点</param>
        /// <returns></returns>
        public override bool Parse(XmlElement node)
        {
            if (!base.Parse(node))
            {
                return false;
            }
            // A missing or non-numeric time becomes -1 through ParseInt.
            mTime = HotsoptInfo.ParseInt(node.GetAttribute("time"));
            mFor = node.GetAttribute("for");
            return true;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override BasicUIInfo clone(GroupUIInfo group)
        {
            return new ImageInfo(group,this);
        }

        /// <summary>
        /// 时间线
        /// </summary>
        public int Time
        {
            set { mTime = value; }
            get { return mTime; }
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        public string For
        {
            set { mFor = value; }
            get { return mFor; }
        }

        public override string ToString()
        {
            // For can be set to null, so ToString falls back to an empty string in that case.
            if (this.mFor == null)
            {
                return string.Empty;
            }
            return this.mFor.ToString();
        }


        public override string ToXML()
        {
            return string.Format("<img src=\"{0}\" title=\"{1}\" />",
                        SecurityElement.Escape(this.Source), SecurityElement.Escape(this.Title));
        }
    }
}
