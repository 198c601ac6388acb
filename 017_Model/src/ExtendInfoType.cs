namespace Model
{
    /// <summary>
    /// 扩展信息类型
    /// </summary>
    public enum ExtendInfoType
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
        SituationalDialogue = 6,

        /// <summary>
        /// 资源画廊
        /// </summary>
        Gallery = 7,

        /// <summary>
        ///  拼图
        /// </summary>
        Puzzle = 8,

        /// <summary>
        /// 课堂检测
        /// </summary>
        ClassTest = 9
    }
}
