using System.Collections.Generic;
using System.Windows.Ink;

namespace AdvancedCard.SpellCard
{
    /// <summary>
    /// 重选之前的一些数据，需要重新点阵
    /// </summary>
    public class SpellControlInkData_ReselectWord
    {
        /// <summary>
        /// 当前需要替换掉的单词
        /// </summary>
        public string oldSpell;

        /// <summary>
        /// 当前选择的新的准备替换的单词
        /// </summary>
        public string newSpell;

        /// <summary>
        /// 原始的流数据：保存一份，当报错时可用。
        /// </summary>
        public StrokeCollection oldSpellStrokes;

        /// <summary>
        /// 拼写过程中需要替换掉的单词
        /// </summary>
        public List<string> waitingSelectSpells;
    }
}
