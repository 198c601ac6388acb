/*
 * Kinds of canvas a view is created on; Normal is zero, the default.
 */
namespace ComponentInterface
{

    /// <summary>
    /// 画布类型。
    /// </summary>
    public enum ViewCreatorType
    {
        Normal,
        Pop,
        MediaPort,
        FlashPlayer,
        InkPlayer
    }
}
