using System;

namespace Model
{
    /// <summary>
    /// 文本面板接口，为了获取、设置 汉语或英文
    /// </summary>
    public interface IWordsPanel
    {
        /// <summary>
        /// 汉语或英文
        /// </summary>
        WordLanguage TextLanguage { get; set; }

        /// <summary>
        /// 中文是否显示拼音
        /// </summary>
        Boolean ShowPinYin { get; set; }
    }
}
