/*
 * Per-unit result within a chapter: index, text start and length, begin and end in the recording,
 * score and error status.
 */
using System;

namespace MelroFen.EngineService.Model.EmbdEval;

[Serializable]
public struct tagWordInfoInChapter
{
    public int nIndex;            //序号
    public int nTxtStartPos;           //起始音素在文本中的序号
    public int nTxtLength;        //起始音素在文本中的音素个数
    public int nWavBeginPos;          //在录音文件中的起点
    public int nWavEndPos;            //在录音文件中的结束
    public double nScore;            //这个音素的得分
    public int nErrStatus;        //有没有错，是读错了还是少/多读了，ivAiETok对应读得对，ivAiETWrong对应读错了，
                                  //	ivAiETInsert是多读了，ivAiETLost是少读了

    public tagWordInfoInChapter(int index, int tPos, int tLen, int wPos, int wEnd, int score, int nStatus)
    {
        nIndex = index;
        nTxtStartPos = tPos;
        nTxtLength = tLen;
        nWavBeginPos = wPos;
        nWavEndPos = wEnd;
        // nScore is a double but the constructor takes an int, so a score set here is always a
        // whole number.
        nScore = score;
        nErrStatus = nStatus;
    }
}
