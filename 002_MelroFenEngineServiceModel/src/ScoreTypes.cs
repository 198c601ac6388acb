/*
 * Score kinds numbered from 1, so default(ScoreTypes), which is 0, names no member.
 */
namespace MelroFen.EngineService.Model;

/// <summary>
/// 得分类型 枚举类型
/// </summary>
public enum ScoreTypes
{
    OnlineTone = 1,
    OnlineSentence = 2,
    OfflineSentence = 3,
    OfflinePargraph = 4,
    OfflineFinal = 5,
    Pitch = 6
}
