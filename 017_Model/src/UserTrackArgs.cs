using System;

namespace Model
{
    /// <summary>
    /// 用户数据追踪事件参数
    /// </summary>
    public class UserTrackArgs : System.EventArgs
    {
        /// <summary>
        /// 所属模块
        /// </summary>
        public string Module { get; set; }
    }

    /// <summary>
    /// 用户功能使用括踪事件参数
    /// </summary>
    public class FeatureTrackArgs : UserTrackArgs
    {
        /// <summary>
        /// 动作名称
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// 动作数据
        /// </summary>
        public string Data { get; set; }
    }

    /// <summary>
    /// 文件上传或者下载追踪事件参数
    /// </summary>
    public class FileTrackArgs : UserTrackArgs
    {
        /// <summary>
        /// 文件位置
        /// </summary>
        public string FileLocation { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        public string FileType { get; set; }

        /// <summary>
        /// 动作数据
        /// </summary>
        public string Data { get; set; }
    }

    /// <summary>
    /// Tracking data for opening or using a file. Unlike FileTrackArgs it carries an id and an
    /// extension instead of a Data string. FileUsage uses the same ResourceUsage values as
    /// ResourceIndex.Usage. Operation is a plain int code.
    /// </summary>
    public class FileUseageTrackArgs : UserTrackArgs
    {
        /// <summary>
        /// 文件Id
        /// </summary>
        public string FileId { get; set; }

        /// <summary>
        /// 文件位置
        /// </summary>
        public string FileLocation { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        public string FileExtension { get; set; }

        /// <summary>
        /// 资源类型
        /// </summary>
        public ResourceUsage FileUsage { get; set; }

        /// <summary>
        /// 操作
        /// </summary>
        public int Operation { get; set; }
    }
}
