/*
 * Upload progress details added to TaskInfos: file size, bytes sent, progress text, file name,
 * directory and URIs.
 */
namespace GatewayProxy.Interface
{
    /// <summary>
    /// Upload Task信息相关
    /// </summary>
    public sealed class UploadTaskInfos : TaskInfos
    {
        //文件大小
        public long FileSize { get; set; }

        //已上传大小
        public long UploadedSize  { get; set; }

        //已上传进度
        public string UploadedProgress  { get; set; }

        //文件名
        public string FileName { get; set; }

        //文件路径
        public string DirectoryPath { get; set; }


        //Url
        public string AbsoluteUri { get; set; }

        /// <summary>
        /// A second URI string kept beside AbsoluteUri and set apart from it.
        /// </summary>
        public string TrueUri { get; set; }
    }
}
