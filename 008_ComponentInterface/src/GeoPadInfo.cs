/*
 * Describes a GeoPad media entry. It reports the GeoPad type with the key geopad, copies itself
 * through clone, and writes an element holding its escaped source.
 */
using System.Security;

namespace ComponentInterface
{
    /// <summary>
    /// GeoPad控件
    /// </summary>
    public class GeoPadInfo : MediaFileInfo
    {
        public GeoPadInfo()
        {

        }
        /// <summary>
        /// The group argument is not kept; the base copies the media fields.
        /// </summary>
        public GeoPadInfo(GroupUIInfo group, GeoPadInfo info)
            : base(info)
        {

        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override BasicUIInfo clone(GroupUIInfo group)
        {
            return new GeoPadInfo(group, this);
        }

        public override BasicUIType GetUIType()
        {
            return BasicUIType.GeoPad;
        }

        public override string GetUITypeStr()
        {
            return "geopad";
        }
        public override string ToXML()
        {
            return string.Format("<geopad src=\"{0}\" />",
                       SecurityElement.Escape(this.Source), this.Title);
        }
    }
}
