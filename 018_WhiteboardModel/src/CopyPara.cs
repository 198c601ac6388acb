namespace WhiteboardModel
{
    /// <summary>
    /// Holds one source and destination path pair. Values are stored exactly as given, with no
    /// checks, and null is accepted.
    /// </summary>
    public class CopyPara
    {
        /// <summary>
        /// 源文件
        /// </summary>
        public string SrcFile { get; set; }

        /// <summary>
        /// 目标文件
        /// </summary>
        public string DestFile { get; set; }

        /// <summary>
        /// 从源文件复制到目标文件
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="targetFile"></param>
        public CopyPara(string sourceFile, string targetFile)
        {
            SrcFile = sourceFile;
            DestFile = targetFile;
        }
    }
}
