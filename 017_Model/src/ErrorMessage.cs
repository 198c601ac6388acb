namespace Model
{
    /// <summary>
    /// 提示信息
    /// </summary>
    public static class ErrorMessage
    {
        /// <summary>
        /// 加密狗错误信息
        /// </summary>
        public const string DONGLE_ERR = "未插入加密狗或加密狗信息有误!";

        /// <summary>
        /// Text for calls made before the engine starts; retry later.
        /// </summary>
        public const string ENGINE_NOT_STARTED = "引擎尚未启动,请稍候再试!";
    }
}
