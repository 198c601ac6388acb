using MelroFen.EngineService.Model;
using System;
using CALLANIX.Model;

namespace MelroFen.TTSEngine
{
    /// <summary>
    /// Implementations return null from SynthTxtAndDownLoad when synthesis fails.
    /// </summary>
    public interface ITTSEngine : IDisposable
    {
        /// <summary>
        /// TTS引擎初始化
        /// </summary>
        /// <param name="param">初始化引擎需要的一些参数</param>
        /// <returns>成功与否:成功返回true,失败返回false</returns>
        bool Init(string param);
        /// <summary>
        /// TTS引擎退出
        /// </summary>
        void UnInit();
        /// <summary>
        /// 合成音频
        /// </summary>
        /// <param name="param">参数:需要合成的文本,以及音频文件的其它属性</param>
        /// <returns>合成句子可获得更加细节的属性</returns>
        TTSSentences SynthTxtAndDownLoad(SynthParams param);
    }

    /// <summary>
    /// Values must match the status codes the native library reports. Synthesis loops stop on
    /// TTS_FLAG_DATA_END.
    /// </summary>
    public enum TTS_FLAG
    {
        TTS_FLAG_STILL_HAVE_DATA = 1, // 还有后续音频
        TTS_FLAG_DATA_END = 2,      // 音频结束
        TTS_FLAG_CMD_CANCELED = 4,  // 合成被用户停止,仅用于回调(callback)返回值
    };
}
