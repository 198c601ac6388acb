/*
 * Serializable score record: a score kind, an audio status code, pitch, duration and text scores,
 * pitch and bias values, and a begin and end position, all as floats except the two codes.
 */
using System;

namespace MelroFen.EngineService.Model;

[Serializable]
public class ISEResult
{
    /// <summary>
    /// New results default to OfflineFinal rather than 0, which ScoreTypes leaves unnamed.
    /// </summary>
    private ScoreTypes scoreType = ScoreTypes.OfflineFinal;

    public ISEResult() { }

    /// <summary>
    /// 得分类型
    /// </summary>
    public ScoreTypes ScoreType
    {
        get { return scoreType; }
        set { scoreType = value; }
    }

    /// <summary>
    /// ISEResultArgs maps 30137 and 30136 here to AudioHint values; any other number gives None.
    /// </summary>
    public int AudioInfo { get; set; }

    /// <summary>
    /// 语调得分
    /// </summary>
    public float PitchScore { get; set; }

    /// <summary>
    /// 节奏得分
    /// </summary>
    public float DurationScore { get; set; }

    /// <summary>
    /// 文本朗读得分
    /// </summary>
    public float TextScore { get; set; }

    public float Pitch { get; set; }

    public float Bias { get; set; }

    public float BeginPostion { get; set; }

    public float EndPostion { get; set; }

    public override string ToString()
    {
        string r;

        // The verbatim string keeps its line break and indentation, so the output spans two lines,
        // with spaces before ",TextScore".
        r = string.Format(@"type:{0},AudioInfo:{1},PitchScore:{2},DurationScore:{3}
                ,TextScore:{4},Pitch:{5},Bias:{6},BeginPos:{7},EndPos:{8}", ScoreType, AudioInfo, PitchScore,
            DurationScore, TextScore, Pitch, Bias, BeginPostion, EndPostion);

        return r;
    }
}
