/*
 * Sentence-level version of tagWordInfoInChapter, with an int nScore, plus resetTag to zero every
 * field.
 */
using System;

namespace MelroFen.EngineService.Model.EmbdEval;

[Serializable]
public struct tagWordInfoInSentce
{
    public int nIndex;            //序号
    public int nTxtStartPos;           //起始音素在文本中的序号
    public int nTxtLength;        //起始音素在文本中的音素个数
    public int nWavBeginPos;          //在录音文件中的起点
    public int nWavEndPos;            //在录音文件中的结束
    public int nScore;            //这个音素的得分
    public int nErrStatus;        //有没有错，是读错了还是少/多读了，ivAiETok对应读得对，ivAiETWrong对应读错了，
                                  //	ivAiETInsert是多读了，ivAiETLost是少读了
    public tagWordInfoInSentce(int index, int tPos, int tLen, int wPos, int wEnd, int score, int nStatus)
    {
        nIndex = index;
        nTxtStartPos = tPos;
        nTxtLength = tLen;
        nWavBeginPos = wPos;
        nWavEndPos = wEnd;
        nScore = score;
        nErrStatus = nStatus;
    }

    /// <summary>
    /// Sets all seven fields to 0. Because this is a struct, calling it on a copy, such as a value
    /// read through a list indexer, resets only that copy.
    /// </summary>
    public void resetTag()
    {
        // After a reset, nIndex 0 can't be told apart from a real first index.
        nIndex = 0;
        nTxtStartPos = 0;      //起始单词在文本中的序号
        nTxtLength = 0;        //起始单词在文本中的单词个数
        nWavBeginPos = 0;          //在录音文件中的起点
        nWavEndPos = 0;            //在录音文件中的结束
        nScore = 0;            //这个单词的得分
        nErrStatus = 0;        //评测结果，ivAiETok对应读得对，ivAiETWarning对应读错了，ivAiETCritical是少读了或者一开始没读
    }
}
