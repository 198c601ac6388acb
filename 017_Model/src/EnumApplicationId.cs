namespace Model
{
    /// <summary>
    /// 应用程序 ID
    /// </summary>
    public enum EnumApplicationId
    {
        /// <summary>
        /// 未定义
        /// </summary>
        Undefined = 1000,

        /// <summary>
        /// 书本选择应用
        /// </summary>
        BookSelection = 1,

        /// <summary>
        /// 电子书应用程序
        /// </summary>
        EBook = 2,

        /// <summary>
        /// 白板应用
        /// </summary>
        Whiteboard = 3,

        /// <summary>
        /// 课前准备应用程序
        /// </summary>
        PrepareCourse = 4,

        /// <summary>
        /// 壳应用程序
        /// </summary>
        Shell = 5,

        /// <summary>
        /// Zero names no member, because Undefined is 1000. An unset field holds 0, not Undefined.
        /// </summary>
        ResExploer = 6,

        /// <summary>
        /// The platform that opens and closes a tracking session (UserTrackService).
        /// </summary>
        PlatformFramework = 7,

        /// <summary>
        /// Ending it is tracked as a switch back to the desktop (UserTrackService).
        /// </summary>
        BaseFramework = 8,

        /// <summary>
        /// The system desktop, the target of a switch when an application ends.
        /// </summary>
        Desktop = 9,

        /// <summary>
        /// Login changes; also the module name of login/logout feature records.
        /// </summary>
        LoginChangedClass = 10,

        /// <summary>
        /// A switch to it marks a session end (UserTrackingDB.ContainsSessionEnd).
        /// </summary>
        MaoyanClass = 11,

        /// <summary>
        /// 页面文件浏览器（资源浏览器的默认所有者）
        /// </summary>
        PageFileExplorer = 12,

        /// <summary>
        /// 白板课件
        /// </summary>
        WhiteboardCourseware = 13,

        /// <summary>
        /// 黑板课件
        /// </summary>
        BlackboardCourseware = 14,
        AssistantApp,
        Edit,
        Recognition,
        ResourceDownLoad,
        School,
        SecondaryBoard,
        SynchronousResource,
        Teach
    }
}
