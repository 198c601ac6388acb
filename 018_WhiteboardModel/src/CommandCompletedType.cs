/*
 * Names which command completed: pen, media playback or context-menu relocation.
 */
namespace WhiteboardModel
{
    public enum CommandCompletedType
    {
        Undefined,
        Pen,//画笔
        MediaPlay,//多媒体播放
        ReLocationFloatMenu//重定位右键菜单
    }
}
