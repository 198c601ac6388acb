namespace Model
{
    /// <summary>
    /// WL_Chinese is 0 and therefore the default of unset fields.
    /// </summary>
    public enum WordLanguage
    {
        /// <summary>
        /// 中文
        /// </summary>
        WL_Chinese,

        /// <summary>
        /// 英文
        /// </summary>
        WL_English,

        /// <summary>
        /// 拼音
        /// </summary>
        WL_PinYin
    }
}
