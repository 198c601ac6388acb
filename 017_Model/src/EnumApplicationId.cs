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
        ResExploer = 6
    }
}
