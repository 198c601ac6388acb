/*
 * Lists eraser modes: strokes, small/mid/big point, everything, or an area.
 */
namespace WhiteboardModel
{
    public enum EraseModeType
    {
        Undefined,
        EraseStroke,
        SmallPoint,
        BigPoint,
        MidPoint,
        EraseAll,
        EraseArea
    }
}
