/*
 * Event arguments that report a success flag and a result string, which default to false and null.
 */
using System;

namespace MelroFen.EngineService.Model;

/// <summary>
/// 事件类的实体，用来传递参数
/// 广播模式，让观察者去响应事件
/// </summary>
[Serializable]
public class ASRResutArgs : EventArgs
{
    public bool IsSuccess { get; set; }
    public String Result { get; set; }
}
