using System;

namespace MelroFen.EngineService.Interface
{
    
    /// <summary>
    /// Shared lifecycle for engine services: Initialize, then UnInitialize; IsInitSuccess reports
    /// whether initialization succeeded.
    /// </summary>
    public interface IEngineService : IDisposable
    {
        bool IsInitSuccess { get; }
        /// <summary>
        /// 获取或设置引擎Bin文件所在的路径
        /// </summary>
        string EngineServiceBinPath { get; set; }
        /// <summary>
        /// 初始化引擎
        /// </summary>
        /// <param name="isAsync"></param>
        void Initialize(bool isAsync);

        /// <summary>
        /// 反初始化引擎
        /// </summary>
        void UnInitialize();

    }
}
