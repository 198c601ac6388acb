using MelroFen.EngineService.Model.EmbdEval;
using System;

namespace MelroFen.AiETEngine
{
    /// <summary>
    /// AiET文本评测核心引擎接口
    /// </summary>
    public interface IAiETEngine
    {
        /// <summary>
        /// 得到评测结果
        /// </summary>
        event EventHandler<EmbdEvalResultArgs> EvalResulted;

        /// <summary>
        /// 停止录音
        /// </summary>
        event EventHandler StopRecord;

        /// <summary>
        /// 核心引擎初始化
        /// </summary>
        /// <param name="engineServiceBinPath">核心引擎目录, 指定引擎所在目录</param>
        /// <returns>初始化结果</returns>
        bool Init(string engineServiceBinPath);
        /// <summary>
        /// 反初始化引擎
        /// </summary>
        /// <returns>否成功</returns>
        bool UnInit();
        /// <summary>
        /// 初始化评测
        /// </summary>
        /// <param name="param">评测参数</param>
        /// <returns>是否初始化成功</returns>
        bool Start(EmbdEvalEngineParam param);
        /// <summary>
        /// 停止当前评测
        /// </summary>
        void Stop();
        /// <summary>
        /// 将PCM音频的数据放入
        /// </summary>
        /// <param name="buffer">PCM数据</param>
        void InputAudioData(byte[] buffer);
    }
}
