namespace Model
{
    /// <summary>
    /// 多媒体播放状态
    /// </summary>
    public enum MediaPlayState
    {
        /// <summary>
        /// 没有初始化
        /// </summary>
        Undefined,

        /// <summary>
        /// 停止
        /// </summary>
        Stop,

        /// <summary>
        /// 暂停
        /// </summary>
        Pause,

        /// <summary>
        /// 播放中
        /// </summary>
        Play
    }
}
