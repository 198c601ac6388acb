namespace MelroFen.EngineService
{
    /// <summary>
    /// 拼读单词
    /// </summary>
   public class SpellWord
   {
        /// <summary>
        /// 元音
        /// </summary>
        public string Vowel { get; set; }

        /// <summary>
        /// 辅音
        /// </summary>
        public string Consonant { get; set; }

        /// <summary>
        /// 拼读单词
        /// </summary>
        public string Word { get; set; }
   }
}
