namespace WhiteboardModel
{
    /// <summary>
    /// Image is the zero value, so an unset field reads as Image.
    /// </summary>
    public enum DragdropType
    {
        Image, //图片
        Vedio, //视频
        Flash, //FLASH
        Audio,//音频
        Text//文本
    }
}
