/*
 * Layout kinds; Unknown is zero, so a default value means unknown.
 */
namespace ComponentInterface
{
    public enum LayoutType
    {
        Unknown = 0,
        Absolute = 1,
        Stack = 2,
        Grid = 3
    }
}
