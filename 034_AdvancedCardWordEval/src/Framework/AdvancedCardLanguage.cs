/*
 * Serves fixed Chinese interface texts through one shared instance created with the class. Every
 * property returns a constant literal, so the texts never change at run time.
 */
namespace AdvancedCard.WordEval.Framework
{
    /// <summary>
    /// The card's texts, bound from the XAML through Instance.
    /// </summary>
    public class AdvancedCardLanguage
    {
        private static readonly AdvancedCardLanguage instance = new AdvancedCardLanguage();

        public static AdvancedCardLanguage Instance
        {
            get { return instance; }
        }

        public string ECWordRead { get { return "对比朗读"; } }

        public string ECWordSRead { get { return "标准朗读"; } }

        public string ECWordMRead { get { return "我的朗读"; } }

        public string ECWordRecord { get { return "录音"; } }

        /// <summary>
        /// Returns the same text as ECWordSRead.
        /// </summary>
        public string ECWordPlay { get { return "标准朗读"; } }

        public string ECPreview { get { return "上一个"; } }

        public string ECNext { get { return "下一个"; } }

        public string ECWords12MoreInfo { get { return "点击单词可以逐词对比朗读"; } }
    }
}
