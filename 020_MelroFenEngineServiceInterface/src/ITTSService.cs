using MelroFen.EngineService.Model;
using System;
using CALLANIX.Model;

namespace MelroFen.EngineService.Interface
{
    /// <summary>
    /// Synthesis contract; Pause and Resume pair up, Stop ends playback, and progress, volume,
    /// pause and end come back as events.
    /// </summary>
    public interface ITTSService : IEngineService, IDisposable
    {
        #region 事件接收器
            /// <summary>
        ///  进度改变
        /// </summary>
        event EventHandler<ValueChangedArgs> Processing;

        /// <summary>
        /// 音量改变
        /// </summary>
        event EventHandler<ValueChangedArgs> MeterChanging;

        /// <summary>
        /// 暂停
        /// </summary>
        event EventHandler Paused;

        /// <summary>
        /// 播放结束
        /// </summary>
        event EventHandler PlayEnded;
        #endregion

        #region 文本合成与播放

        /// <summary>
        /// 文本合成到指定的声音文件
        /// </summary>
        /// <param name="param"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        bool Text2Speech( SynthParams param, out SynthErrorArgs error);

        /// <summary>
        /// Returns the synthesized sentences directly instead of reporting errors through an out
        /// parameter like Text2Speech.
        /// </summary>
        TTSSentences SynthText(SynthParams param);

        /// <summary>
        /// 暂停播放。与Resume()配合使用.
        /// </summary>
        void Pause();

        /// <summary>
        /// 暂停之后恢复工作，包括播放音频和当前进度
        /// </summary>
        void Resume();

        /// <summary>
        /// 停止播放。
        /// </summary>
        void Stop();
        #endregion
    }
}
