namespace AdvancedCard.SpellCard
{
    /// <summary>
    /// Spell动作
    /// </summary>
    public enum SpellControlAction
    {
        /// <summary>
        /// 未知错误
        /// </summary>
        Undefined,

        /// <summary>
        /// 普通点阵
        /// </summary>
        FirstRecognize,

        /// <summary>
        /// 重选单词
        /// </summary>
        ReselectSpellWord,

        /// <summary>
        /// 重写单词
        /// </summary>
        RewriteSpellWord
    }
}
