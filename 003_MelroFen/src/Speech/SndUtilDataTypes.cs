/*
 * Enums shared by the speech API: the four recording formats, and the SpeechStatus values that
 * SndUtilSpeech keeps in its status field.
 */
namespace MelroFen.Speech
{
    /// <summary>录音格式
    /// SpeechFileFormat
    /// </summary>
    public enum SpeechFileFormat
    {
        SFFT_1616 = 1,
        SFFT_1608 = 2,
        SFFT_0816 = 3,
        SFFT_0808 = 4
    }

    #region 枚举类型
    /// <summary>
    /// SpeechStatus
    /// 状态类型一般包括了同种状态分时段的最终状态
    /// 外部程序只使用这个,不去使用对应的SndUtil类中的任何状态常量
    /// </summary>
    public enum SpeechStatus
    {
        Idle = -1,
        Record = 0,
        Play = 1,
        Pause = 2
    }
    #endregion
}
