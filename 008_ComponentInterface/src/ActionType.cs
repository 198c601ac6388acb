/*
 * Kinds of action an event names; Unknown is zero, so it is the default.
 */
namespace ComponentInterface
{


    public enum ActionType
    {
        Unknown,
        Opened,
        Closed
    }
}
