/*
 * Describes a fading-curtain media entry. It reports the FadeCurtain type with the key
 * fadeCurtain, copies itself through clone, and writes only its escaped source as a fadeCurtain
 * element.
 */
using System.Security;

namespace ComponentInterface
{
    /// <summary>
    /// 渐隐幕布信息
    /// </summary>
    public class FadeCurtainInfo : MediaFileInfo
    {
        public FadeCurtainInfo()
        {
        }
        /// <summary>
        /// The group argument is not kept; only the base media fields are copied.
        /// </summary>
        public FadeCurtainInfo(GroupUIInfo group, FadeCurtainInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override BasicUIInfo clone(GroupUIInfo group)
        {
            return new FadeCurtainInfo(group, this);
        }

        public override BasicUIType GetUIType()
        {
            return BasicUIType.FadeCurtain;
        }

        public override string GetUITypeStr()
        {
            return "fadeCurtain";
        }

        public override string ToXML()
        {
            return string.Format("<fadeCurtain src=\"{0}\" />", SecurityElement.Escape(Source));
        }
    }
}
