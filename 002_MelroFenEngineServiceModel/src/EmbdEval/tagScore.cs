/*
 * Seven short scores for one word or one sentence: oral, accuracy, fluency, rate, and three DTW
 * match scores.
 */
using System;

namespace MelroFen.EngineService.Model.EmbdEval;


/// <summary>
/// 显示的分数，是句子，可能是单词的分数，也有可能是句子的分数
/// </summary>
[Serializable]
public struct tagScore
{

    public short nOralScore;      //显示的分数
    public short nCorrectScore;  //Pron得分,准度得分
    public short nFluencyScore;  // Fluency得分,流畅度得分
    public short nRateScore;     //发音速度得分
    public short nRhythmDtwScore;  //节奏匹配得分
    public short nPitchDtwScore;  //连续音高匹配得分
    public short nRateDtwScore;     //语速匹配得分

    public override string ToString()
    {
        // Prints all seven scores in field order on one line, each after its label.
        return string.Format("Oral:{0},Corrent:{1},Fluency:{2},Rate:{3},RhthmDtw:{4},Pitch:{5},RateDtw:{6}",
                             nOralScore, nCorrectScore, nFluencyScore, nRateScore,
                             nRhythmDtwScore, nPitchDtwScore, nRateDtwScore);
    }
}
