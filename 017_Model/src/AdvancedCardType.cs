namespace Model
{
    /// <summary>
    /// 卡片类型的Enum
    /// </summary>
    public enum AdvancedCardType
    {
        /// <summary>
        /// 中文单字跟读评测卡
        /// </summary>
        CnWordEvalCard,

        /// <summary>
        /// 模仿朗读学习卡
        /// </summary>
        ImitateReadCard,

        /// <summary>
        /// 古诗词学习卡
        /// </summary>
        PeomCard,

        /// <summary>
        /// 英文语音评测卡
        /// </summary>
        WordEvalCard,

        /// <summary>
        /// 情景对话卡（听说）
        /// </summary>
        SituDlgCard,

        /// <summary>
        /// 课堂检测卡
        /// </summary>
        ClassTestCard,

        /// <summary>
        /// 查词卡
        /// </summary>
        DictionaryCard,

        /// <summary>
        /// 图片拼图卡
        /// </summary>
        ImagePuzzleCard,

        /// <summary>
        /// 五笔卡
        /// </summary>
        MattsCard,

        /// <summary>
        /// 多媒体卡
        /// </summary>
        MultimediaCard,

        /// <summary>
        /// 读句评测
        /// </summary>
        SingleEvaluteCard,

        /// <summary>
        /// 动画卡
        /// </summary>
        SongCard,

        /// <summary>
        /// 拼音
        /// </summary>
        SpellCard
    }
}
