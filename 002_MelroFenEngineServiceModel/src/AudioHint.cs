using System;

namespace MelroFen.EngineService.Model;

/// <summary>
/// None is declared last and has the value 2, so default(AudioHint) is TooLow. Fields that need
/// None must set it explicitly.
/// </summary>
[Serializable]
public enum AudioHint
{
    /// <summary>
    /// 音频能量过低
    /// </summary>
    TooLow,
    /// <summary>
    /// 音频被截断（可能是因为音频时长超时）
    /// </summary>
    Truncated,

    None
}
