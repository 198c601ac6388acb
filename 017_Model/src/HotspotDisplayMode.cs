namespace Model
{
    /// <summary>
    /// 热点显示模式
    /// </summary>
    public enum HotspotDisplayMode
    {
        /// <summary>
        /// 卡片
        /// </summary>
        Picture,

        /// <summary>
        /// 文本
        /// </summary>
        Text,

        /// <summary>
        /// 原样显示（书页自带的样子）
        /// </summary>
        NATIVE
    }
}
