/*
 * Lists affair kinds: undefined, or opening several resources at once.
 */
namespace WhiteboardModel
{
    public enum AffairsType
    {
        Undefined,
        MultiOpenResource, //多打开资源
    }
}
