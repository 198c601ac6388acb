using System.Collections.Generic;
using System.Windows.Ink;

namespace AdvancedCard.SpellCard
{
    /// <summary>
    /// 点阵笔写的手迹数据
    /// </summary>
    public class SpellControlInkData
    {
        /// <summary>
        /// 当前手迹的ID
        /// </summary>
        public string ID;

        /// <summary>
        ///  原始识别出的文本(不包含 user1)
        /// </summary>
        public string OriginalResult;

        /// <summary>
        /// 当前识别出的文本(不被 重选 重写 两个操作所改变)
        /// </summary>
        public string CurrentResult;

        /// <summary>
        /// 原始的流
        /// </summary>
        public StrokeCollection OrginalStrokes;

        /// <summary>
        /// 当前的流(如 重写重选 这些操作会修改这个流)
        /// </summary>
        public StrokeCollection CurrentStrokes;

        /// <summary>
        /// 当前的操作之后会修改的内容
        /// </summary>
        public SpellControlAction CurrentAction;

        /// <summary>
        /// 带替换掉的字母
        /// </summary>
        public List<string> waitingSelectSpells;


        /// <summary>
        /// 重选缓存数据
        /// </summary>
        public SpellControlInkData_ReselectWord inkData_ReselectWord;

        /// <summary>
        /// 重写缓存数据
        /// </summary>
        public SpellControlInkData_RewriteWord inkData_RewriteWord;
        
    }
}
