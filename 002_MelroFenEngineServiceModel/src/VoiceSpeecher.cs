using System;

namespace MelroFen.EngineService.Model;

/// <summary>
/// 云讯飞语音播报的发音人
/// </summary>
[Serializable]
public enum VoiceSpeecher
{
    /// <summary>
    /// 小宇,默认召唤小宇
    /// </summary>
    SpeakerDefault = 0,
    /// <summary>
    /// 小燕
    /// </summary>
    SpeakerXiaoYan = 2,
    /// <summary>
    /// 小宇
    /// </summary>
    SpeakerXiaoYu = 4,
    /// <summary>
    /// 王茹
    /// </summary>
    SpeakerWangRu = 8,
    /// <summary>
    /// 英语男亨利
    /// </summary>
    SpeakerHenry = 11,
    /// <summary>
    ///英语女玛丽
    /// </summary>
    SpeakerMary = 15
}
