using System;

namespace MelroFen.EngineService.Model;

/// <summary>
/// Values are fixed speaker ids, not ordinals, so declaration order does not matter. 0 names no
/// member, so default(ViviSpeecher) is not one of these speakers.
/// </summary>
[Serializable]
public enum ViviSpeecher
{
    /// <summary>
    /// 汉语男声
    /// </summary>
    SpeakerLocCnMan = 10004,

    /// <summary>
    /// 汉语女声
    /// </summary>
    SpeakerLocCnWoman = 10002,
    /// <summary>
    /// 英语男声亨利
    /// </summary>
    SpeakerLocEnHenry = 10051,
    /// <summary>
    /// 英语女声 玛丽
    /// </summary>
    SpeakerLocEnMary = 10022
}
