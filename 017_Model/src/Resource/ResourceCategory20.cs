/*
 * The first five ResourceCategory members, with identical names and bit values.
 */
namespace Model.Resource
{
    /// <summary>
    /// 资源类型
    /// </summary>
    public enum ResourceCategory20
    {
        Undefined   = 0x0000,
        mileFen     = 0x0001,
        UserDiy     = 0x0002,
        Remote      = 0x0004,
        EBook       = 0x0008
    }
}
