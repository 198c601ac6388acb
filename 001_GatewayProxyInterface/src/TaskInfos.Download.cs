/*
 * Download progress details added to TaskInfos: file size and bytes done, Range and multithread
 * support, thread count, and source and target locations.
 */
namespace GatewayProxy.Interface
{
    /// <summary>
    /// Dwonload Task信息相关
    /// </summary>
    public sealed class DownloadTaskInfos : TaskInfos
    {
        //是否支持Range请求
        public bool IsSuppotRange { get; set; }

        //是否支持多线程下载
        public bool IsSuppotMultithreading { get; set; }

        //线程数
        public int ThreadSize { get; set; }

        //文件大小
        public long FileSize { get; set; }

        //已下载大小
        public long DownloadedSize  { get; set; }

        //已下载进度
        public string DownloadedProgress  { get; set; }

        //下载资源文件名
        public string FileName { get; set; }

        //下载到文件位置
        public string FileTo { get; set; }

        //下载Url
        public string AbsoluteUri { get; set; }

        /// <summary>
        /// A second URI string kept beside AbsoluteUri and set apart from it.
        /// </summary>
        public string TrueUri { get; set; }
    }
}
