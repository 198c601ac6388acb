namespace Model.Resource
{
    /// <summary>
    /// 扩展信息类型
    /// </summary>
    public enum ExtendInfoType20
    {
        /// <summary>
        /// 文本朗读(zh,en)
        /// </summary>
        TTS = 1,

        /// <summary>
        /// 模仿朗读(zh,en)
        /// </summary>
        ImatationRead = 2,

        /// <summary>
        /// 朗读导学(zh,en)
        /// </summary>
        ReadAssist = 3,

        /// <summary>
        /// 语音衡量(zh,en)
        /// </summary>
        SpeakEvaluation = 4,

        /// <summary>
        /// 古诗词(zh)
        /// </summary>
        Poem = 5,

        /// <summary>
        /// 图样对话(en)
        /// </summary>
        SituationalDialogue = 6
    }
}
