using System;

namespace MelroFen.EngineService.Model;

/// <summary>
/// 朱音速度
/// </summary>
[Serializable]
public enum WordSpeed
{
    /// <summary>
    /// 极慢
    /// </summary>
    XSlow = 0,
    /// <summary>
    /// 慢
    /// </summary>
    Slow = 1,
    /// <summary>
    /// 适中
    /// </summary>
    Medium = 2,
    /// <summary>
    /// 快
    /// </summary>
    Fast = 3,
    /// <summary>
    /// 极快
    /// </summary>
    XFast = 4,
}
