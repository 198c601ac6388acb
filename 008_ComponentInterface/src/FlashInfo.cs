/*
 * Describes a Flash media entry of a group control. It reports the Flash type with the key flash,
 * copies itself through clone, and writes its source, title and thumbnail as escaped attributes.
 */
using System.Security;

namespace ComponentInterface
{
    public class FlashInfo : MediaFileInfo
    {
        public FlashInfo()
        {

        }
        /// <summary>
        /// Only the base media fields are copied; the group argument goes unused.
        /// </summary>
        public FlashInfo(GroupUIInfo group, FlashInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override BasicUIInfo clone(GroupUIInfo group)
        {
            return new FlashInfo(group, this);
        }

        public override BasicUIType GetUIType()
        {
            return BasicUIType.Flash;
        }

        public override string GetUITypeStr()
        {
            return "flash";
        }

        public override string ToXML()
        {
            return string.Format("<flash src=\"{0}\" title=\"{1}\" thumb=\"{2}\" />",
                       SecurityElement.Escape(this.Source), SecurityElement.Escape(Title), SecurityElement.Escape(Thumb));
        }
    }
}
