using System;
using System.Security;

namespace Model
{
    /// <summary>
    /// 资源关联的文件
    /// 如：录音文件
    /// </summary>
    [Serializable]
    public class ResourceFile
    {
        /// <summary>
        /// FileType values are plain strings; this is the only one defined here.
        /// </summary>
        public const string FILE_TYPE_AUDIO = "Audio";
        /// <summary>
        /// Both start as empty strings. FileName holds the name together with its extension.
        /// </summary>
        public ResourceFile() {
            FileType = string.Empty;
            FileName = string.Empty;        
        }

        /// <summary>
        /// 资源文件类型定义：
        ///  目前有
        ///  图文混排有（Audio） 音频
        ///                      
        /// </summary>
        public string FileType { get; set; }

        /// <summary>
        /// 资源文件名: 文件名 +文件类型
        /// </summary>
        public string FileName { get; set; }
    }
}
