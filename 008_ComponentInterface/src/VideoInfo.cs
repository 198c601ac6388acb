/*
 * A media file control that is written as a video element with src, title and thumb.
 */
using System.Security;

namespace ComponentInterface
{
    public class VideoInfo: MediaFileInfo
    {
        public VideoInfo()
        {
        }

        public VideoInfo(GroupUIInfo group, VideoInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// The group is passed along but not used. The base copy takes only id and visibility, and
        /// Parse fills the rest.
        /// </summary>
        public override BasicUIInfo clone(GroupUIInfo group)
        {
            return new VideoInfo(group,this);
        }

        public override BasicUIType GetUIType()
        {
            return BasicUIType.Video;
        }
        public override string GetUITypeStr()
        {
            return "video";
        }
        public override string ToXML()
        {
            // Index 3 supplies the tag name, so the element is video. Unlike in MediaFileInfo,
            // realPath is not written.
            return string.Format("<{3} src=\"{0}\" title=\"{1}\" thumb=\"{2}\"/>", new object[4]{SecurityElement.Escape(Source),SecurityElement.Escape(Title),SecurityElement.Escape(Thumb),GetUITypeStr()});
        }
    }
}
