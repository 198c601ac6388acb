namespace Model
{
    /// <summary>
    /// 信息传递消息关键字
    /// </summary>
    public enum MessageKeyType
    {
        None = 0,
        /// <summary>
        /// Later members count up from 1, so WrapperCard_SizeState is 2 and SetPageZoomValue is 8.
        /// </summary>
        WrapperAllowMove = 1,           // 是否允许移动
        WrapperCard_SizeState,          // 卡片大小改变时
        StopCardOperation,              // 停止卡片的所有操作
        StartRecord,                    // 开始录音
        StartPlay   ,                    // 开始朗读
        GetPageCanvasState,             // 获取页面内容缩小状态
        GetPageZoomValue,               // 获取页面缩放值
        SetPageZoomValue                // 设置页面缩放值
    }
}
