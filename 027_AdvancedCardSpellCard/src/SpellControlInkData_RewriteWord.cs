using System.Collections.Generic;
using System.Windows.Ink;

namespace AdvancedCard.SpellCard
{
    /// <summary>
    /// 重写之前的一些数据，需要重新点阵
    /// </summary>
    public class SpellControlInkData_RewriteWord
    {
        /// <summary>
        /// 当前需要替换掉的单词
        /// </summary>
        public string oldSpell;

        /// <summary>
        /// 当前准备替换出的新词(需要调用 点阵 的结果来计算该结果，由点阵的结果来替换)
        /// </summary>
        public string newSpell;

        /// <summary>
        /// 拼写过程中需要替换掉的单词
        /// </summary>
        public List<string> waitingSelectSpells;
        /// <summary>
        /// 新词对应的流数据
        /// </summary>
        public StrokeCollection newSpellStrokes;
        /// <summary>
        /// 原始的流数据：保存一份，当报错时可用。
        /// </summary>
        public StrokeCollection oldSpellStrokes;

    }

}
