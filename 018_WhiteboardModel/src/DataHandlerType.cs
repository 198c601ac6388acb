/*
 * Tells whether data is handled directly or handled indirectly.
 */
namespace WhiteboardModel
{
    public enum DataHandlerType
    {
        Direct, //直接处理
        Indirect //间接处理
    }
}
