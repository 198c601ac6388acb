using System;

namespace MelroFen.EngineService.Interface
{
    /// <summary>
    /// Client-side entry point holding one service and one event sink per engine kind, plus
    /// readiness flags keyed by EngineType.
    /// </summary>
    public interface IEngineServiceManager : IDisposable
    {
        /// <summary>
        /// 检查当前是否插入了加密锁
        /// </summary>
        /// <returns></returns>
        bool CheckDongleExist();


        /// <summary>
        /// 设置语音引擎的二进制文件的所在的文件夹
        /// </summary>
        string EngineServiceBinPath { get; set; }

        /// <summary>
        /// 通知可以启动
        /// </summary>
        /// <param name="value"></param>
        void Ready(EngineType value);

        /// <summary>
        /// 是否能启动
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        bool IsReady(EngineType value);


        /// <summary>
        /// 连接服务
        /// </summary>
        void ConnectService(bool isChkHostProc);


        #region
        /// <summary>
        /// 评测引擎事件接收器
        /// </summary>
        EvalServiceEventSink EvalSvcEventSink { get; }

        /// <summary>
        /// 识别引擎事件接收器
        /// </summary>
        ASRServiceEventSink ASRSvcEventSink { get; }

        /// <summary>
        /// 合成引擎事件接收器
        /// </summary>
        TTSServiceEventSink TTSSvcEventSink { get; }

        /// <summary>
        /// Sinks for ISE and embedded evaluation; their services are ISESvc and EmbdEvalSvc below.
        /// </summary>
        ISEServiceEventSink ISESvcEventSink { get; }
        EmbdEvalServiceEventSink EmbdEvalSvcEventSink { get; }
        #endregion
        #region 引擎服务
        /// <summary>
        /// 获取合成引擎
        /// </summary>
        ITTSService TTSSvc { get; }

        /// <summary>
        /// 获取评测引擎
        /// </summary>
        IEvaluateService EvalSvc { get; }
        /// <summary>
        /// 获取ISE引擎
        /// </summary>
        IISEService ISESvc { get; }

        /// <summary>
        /// 获取识别引擎
        /// </summary>
        IASRService ASRSvc { get; }


        /// <summary>
        /// Embedded evaluation engine; its events relay through EmbdEvalSvcEventSink.
        /// </summary>
        IEmbdEvalService EmbdEvalSvc { get; }
        #endregion
    }
}
