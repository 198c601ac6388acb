namespace WhiteboardModel
{
    /// <summary>
    /// 对象来源枚举
    /// </summary>
    public enum FileSource
    {
        /// <summary>
        /// 未定义来源
        /// </summary>
        Undefined,
        /// <summary>
        /// 来源于资源库
        /// </summary>
        ResourceLibrary,
        /// <summary>
        /// 来源于划词搜索
        /// </summary>
        WordSearchProgram,
        /// <summary>
        /// 来源于本地磁盘
        /// </summary>
        LocalResources,
        LocalDrive,
        LocalFolder,
        LocalImport,
        SourcePath,
        Zip,
        Net,
        NetworkDrive,
        Phytium,
        CustomCourse
    }
}
