namespace WhiteboardModel
{
    /// <summary>
    /// Data is untyped. DragType is what a receiver has to go on before casting it.
    /// </summary>
    public class DragdropArgs
    {
        /// <summary>
        /// 数据
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public DragdropType DragType { get; set; }
    }
}
