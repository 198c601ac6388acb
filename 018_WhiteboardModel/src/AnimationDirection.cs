/*
 * Gives the four animation directions: up, down, left and right.
 */
namespace WhiteboardModel
{
    public enum AnimationDirection
    {
        Up,
        Down,
        Left,
        Right
    }
}
