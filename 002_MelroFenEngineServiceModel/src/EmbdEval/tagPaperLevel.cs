/*
 * Locates a unit of the paper by sentence, word, syllable and phone index. Default() sets all four
 * to -1, unlike default(tagPaperLevel), whose zeros are valid first indices.
 */
using System;

namespace MelroFen.EngineService.Model.EmbdEval;

[Serializable]
public struct tagPaperLevel
{
    public short nSentIndex;      //段落/句子序号
    public short nWordIndex;      //单词序号
    public short nSyllableIndex;  //音节序号
    public short nPhoneIndex;     //音素序号

    public static tagPaperLevel Default()
    {

        return new tagPaperLevel()
        {
            nSentIndex = -1,
            nWordIndex = -1,
            nSyllableIndex = -1,
            nPhoneIndex = -1,
        };
    }
}
