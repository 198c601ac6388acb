namespace Model
{
    /// <summary>
    /// 语言
    /// </summary>
    public enum LanguageType
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 1,
        /// <summary>
        /// 汉语
        /// </summary>
        China = 2,
        /// <summary>
        /// 英语
        /// </summary>
        English = 3
    }
}
