/*
 * Delegate shaped like IBaseControl.OnFullScreen: an action style by reference in, a control out.
 */
namespace ComponentInterface
{
    public delegate IBaseControl FullScreen(ref IBaseActionStyle action);
}
