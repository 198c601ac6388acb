using MelroFen.EngineService.Model;
using System;

namespace MelroFen.EngineService.Interface
{
    /// <summary>
    /// Recognition contract. Start reports failure through its return value and the error out
    /// parameter; results come through ResultReturned rather than from Start.
    /// </summary>
    public interface IASRService : IEngineService,IDisposable
    {
        /// <summary>
        /// 用于开启语音识别工作
        /// </summary>
        /// <param name="param"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        bool Start(ASRParams param, out ASRErrorArgs error);
      
        /// <summary>
        ///  用于结束语音识别
        /// </summary>
        void Stop();

        /// <summary>
        /// 识别引擎进度发生变化
        /// </summary>
        event EventHandler<ValueChangedArgs> Processing;
        /// <summary>
        /// 识别引擎音量的变化
        /// </summary>
        event EventHandler<ValueChangedArgs> MeterChanging;
        /// <summary>
        /// 识别引擎结果返回
        /// </summary>
        event EventHandler<ASRResutArgs> ResultReturned;
        
    }
}
