namespace Model
{
    /// <summary>
    /// 对话框中的文本类型
    /// </summary>
    public enum DialogTextType
    {
        /// <summary>
        /// 文本
        /// </summary>
        Text,

        /// <summary>
        /// 属性
        /// </summary>
        TextProperty,

        /// <summary>
        /// 注释
        /// </summary>
        NoteProperty,

        /// <summary>
        /// 无
        /// </summary>
        None
    }

    /// <summary>
    /// 对话角色
    /// </summary>
    public enum StdDlgRole
    {
        /// <summary>
        /// 没有
        /// </summary>
        None,

        /// <summary>
        /// 角色A
        /// </summary>
        A,

        /// <summary>
        /// 角色B
        /// </summary>
        B
    }
}
