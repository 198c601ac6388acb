/*
 * Describes an audio entry of a group control. It reports its type as Audio with the key "audio",
 * copies itself through clone, and writes its source, title and thumbnail back as an escaped audio
 * element.
 */
using System.Security;

namespace ComponentInterface
{
    /// <summary>
    /// 音频文件信息
    /// </summary>
    public class AudioInfo : MediaFileInfo
    {
        /// <summary>
        /// 构造
        /// </summary>
        public AudioInfo()
        {

        }
        /// <summary>
        /// Copies the shared media fields through the base copy constructor; the group argument is
        /// accepted but not kept.
        /// </summary>
        public AudioInfo(GroupUIInfo group, AudioInfo info)
            : base(info)
        {
        }
        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override BasicUIInfo clone(GroupUIInfo group)
        {
            return new AudioInfo(group, this);
        }

        public override BasicUIType GetUIType()
        {
            return BasicUIType.Audio;
        }

        public override string GetUITypeStr()
        {
            return "audio";
        }

        public override string ToXML()
        {
            // SecurityElement.Escape turns quotes, ampersands and angle brackets into entities, so
            // each value stays inside its attribute.
            return string.Format("<audio src=\"{0}\" title=\"{1}\" thumb=\"{2}\"/>",
                      SecurityElement.Escape(this.Source), SecurityElement.Escape(Title), SecurityElement.Escape(Thumb));
        }
    }
}
