using System;

namespace MelroFen.Speech
{
    /// <summary>
    /// In SndUtilSpeech, Dispose stops playback or recording through the native library.
    /// </summary>
    public interface ISpeech : IDisposable
    {
        #region player

        /// <summary> 播放进度变化时发生 </summary>
        event EventHandler<ProcValueChangedArgs> Playing;

        /// <summary> 播放完成时发生 </summary>
        event EventHandler Played;

        /// <summary> 播放音频文件 </summary>
        /// <param name="fileName">播放的音频文件的路径</param>
        void Play(string fileName);

        /// <summary> 播放小于等于3秒的音频文件 </summary>
        /// <param name="fileName">音频文件路径</param>
        void PlayMiniFile(string fileName);

        /// <summary> 播放音频文件中的指定范围的部分 </summary>
        /// <param name="fileName">音频文件路径</param>
        /// <param name="start">范围起始位置</param>
        /// <param name="end">范围结束位置</param>
        /// <param name="fileLength">播放音频文件长度</param>
        void PlayRange(string fileName, float start, float end, out float fileLength);
        #endregion player

        #region recorder
        /// <summary> 录音时与Record同步发生，用来做当前录制时间与总录音时间的加载条之类的事情 </summary>
        event EventHandler<ProcValueChangedArgs> Recording;

        /// <summary> 录音完成时发生 </summary>
        event EventHandler Recorded;

        /// <summary> 录音</summary>
        /// <param name="fileName"> 录音文件路径</param>
        /// <param name="recordLength">录音时长（单位为秒）</param>
        void Record(string fileName, int recordLength);

        /// <summary> 录音</summary>
        /// <param name="format">设置录音格式</param>
        /// <param name="fileName"> 录音文件路径</param>
        /// <param name="recordLength">录音时长（单位为秒）</param>
        void Record(SpeechFileFormat format, string fileName, int recordLength);
        #endregion recorder

        #region method
        /// <summary> 停止播放或者录音 </summary>
        void Stop();

        /// <summary> 暂停播放或者录音</summary>
        void Pause();

        /// <summary> 继续</summary>
        void Resume();

        /// <summary> 关闭 </summary>
        void Close();

        /// <summary> 暂停时发生 </summary>
        event EventHandler Paused;

        /// <summary>
        /// SndUtilSpeech returns the native length divided by 10, so 125 gives 12.5.
        /// </summary>
        float GetAudioLen(string fileName);

        /// <summary>
        /// SndUtilSpeech throws NotSupportedException here.
        /// </summary>
        void ChangeWavToMp3(string wavFileName, string mp3FileName);
        #endregion method

        #region Meter
        /// <summary> 获取音幅变化值 </summary>
        event EventHandler<ProcValueChangedArgs> MeterChanged;

        /// <summary> 播放或者录音进度通知信息 </summary>
        int ProgressInterval { get; set; }

        #endregion Meter

        #region Property

        /// <summary>
        /// Changed both by calls and by native notifications.
        /// </summary>
        SpeechStatus State { get; }

        void Reset();

        /// <summary>
        /// Receives a copy of each recorded block, and in SndUtilSpeech only while State is Record.
        /// </summary>
        event RecordDataCallback RecordDataCallBack;
     
        /// <summary>
        /// Range 0..100; SndUtilSpeech clamps values outside it.
        /// </summary>
        int PlayVolume { get; set; }
      
        int RecordVolume { get; set; }
        #endregion
    }
}
