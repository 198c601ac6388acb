namespace ComponentInterface
{


    /// <summary>
    /// 图片类型。
    /// 正常模式，迷你模式
    /// </summary>
    public enum ViewIconType
    {
        /// <summary>
        /// Mini is zero, so an unset field means mini mode.
        /// </summary>
        Mini = 0, //迷你模式
        Normal = 1 //正常模式
    }
}
