namespace ComponentInterface
{
    /// <summary>
    /// 暂停音频播放
    /// </summary>
    public class PauseMessge : IObserverMsg
    {
        public PauseMessge(object src)
        {
            Source = src;
        }
        /// <summary>
        /// 源对象
        /// </summary>
        public object Source
        {
            get;
            set;
        }

        /// <summary>
        /// 获取消息类型
        /// </summary>
        /// <returns></returns>
        public int GetMsgType()
        {
            // Type 1 identifies this message. Keep it different from PauseMediaCtrlMessge's 2 so
            // the two can be told apart.
            return 1;
        }
    }
    /// <summary>
    /// 暂停音视频播放
    /// </summary>
    public class PauseMediaCtrlMessge : IObserverMsg
    {
        public PauseMediaCtrlMessge(object src)
        {
            Source = src;
        }
        /// <summary>
        /// 源对象
        /// </summary>
        public object Source
        {
            get;
            set;
        }

        /// <summary>
        /// 获取消息类型
        /// </summary>
        /// <returns></returns>
        public int GetMsgType()
        {
            // Type 2 identifies this message. Keep it different from PauseMessge's 1.
            return 2;
        }
    }
}
