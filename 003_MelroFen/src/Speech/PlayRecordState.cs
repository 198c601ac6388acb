namespace MelroFen.Speech
{
    /// <summary> 状态集合.一个位表示一种状态,当为一时是状态的意思,为0时表示没有这种状态.
    /// 任何时候都会有kRestReady表示资源就绪态；
    /// 播放完成后仍然是播放就绪态kPlayReady；
    /// 录音完成后仍然是kRecordReady；
    /// 就绪态是在消除播放和录音事件的影响加上手工操作的影响
    /// </summary>
    public enum PlayRecordState
    {
        /// <summary>
        /// Idle lies outside the bit scheme; -1 has every bit set, so it must not be tested with
        /// masks.
        /// </summary>
        Idle = -1,
        Resting = 0x0,                                                                // 休息／就绪态。 
        Playing = 0x1,                                                                // (0x1)播放中
        /// <summary>
        /// 0x11 is Playing (0x1) plus 0x10.
        /// </summary>
        PlayPaused = 0x11,                                                            // (0x11)播放暂停
        Recording = 0x100,                                                            // (0x100)录音中
        /// <summary>
        /// 0x1100 is Recording (0x100) plus 0x1000. Paused, 0x1010, combines the two pause bits
        /// 0x10 and 0x1000.
        /// </summary>
        RecordPaused = 0x1100,                                                        // (0x1100) 录音暂停
        Paused = 0x1010,                                                              // (0x1010) 暂停状态
    }

    /// <summary> Play的知识点:
    /// 1、当前文件的位置,取值范围是0到1
    /// 2、当前播放的文件的长度，short类型，只是文件长度的数字标识，主人是数量级ms, 与iAudioFileLength* 0.1 才是当前文件长度
    /// </summary>
    public enum Play_Index_Kind
    {
        /// <summary> 输入的start,end的类型是毫秒级，int类型，
        /// 如果输入结束点 end <0表示播放到文件末尾
        /// scp 的值仍然按照详细的操作手册的做法:设置文件长度*0.1
        /// </summary>
        PosByMs,

        /// <summary> 输入的start,end的类型是sample数(short)
        /// 如果输入结束点 end <0表示播放到文件末尾
        ///  scp 的值=设置文件长度/16k 转变为MS 操作
        /// </summary>
        PosBySample,
    }

}
