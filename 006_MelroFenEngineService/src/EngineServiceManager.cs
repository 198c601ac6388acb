/*
 * Keeps remoting client connections to separate engine host processes for text-to-speech and the
 * two evaluation engines, and exposes their proxies and event sinks through IEngineServiceManager,
 * exported by MEF. The constructor builds one EngineVariable per engine and starts a 2-second
 * timer. On each tick the timer writes the current time into a named memory-mapped file, then
 * checks every connection. ConnectService makes the first connection pass. From then on the timer
 * reconnects lost services, can relaunch host processes, subscribes remote events again and
 * initializes engines that Ready marked. Dispose stops the timer first, then unsubscribes events
 * and disposes channels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Diagnostics;
using System.IO;

using System.Timers;

using MelroFen.EngineService.Model;
using Evaluater;
using log4net;
using System.Threading;
using MelroFen.EngineService.Model.EmbdEval;
using MelroFen.Common;
using MelroFen.RemotingBase;
using MelroFen.EngineService.Interface;

/// <summary>
///     专门用于管理各种引擎服务的对象
/// </summary>
namespace MelroFen.EngineService
{
    /// <summary>
    /// 引擎服务的总管理器
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Any)]
    [Export(typeof(IEngineServiceManager))]
    public class EngineServiceManager:MarshalByRefObject, IEngineServiceManager, IDisposable
    {
        #region 构造
        /// <summary>
        /// The timer starts before any caller runs ConnectService. Until then each tick finds
        /// EngineSvc null and tries to connect. Because isNeedChkHostProc is still false, it never
        /// launches a host process.
        /// </summary>
        public EngineServiceManager()
        {
            // This process id is used in two places: as the quoted start argument for launched
            // host processes, and as the argument of HostService.Connect in IsConnected.
            currentProcId = System.Diagnostics.Process.GetCurrentProcess().Id;
            //是否应该放引擎服务主进程中
            memFileWriter = new MemMapFileWriter("MILEFEN_ENGINE_MMF");

            // Only TTS, EmbdEval and Eval are added here, so ASRSvc and ISESvc return null and
            // Ready/IsReady do nothing for those types.
            engineVars = new List<EngineVariable>();
            //把要连接的服务添加到变量对象
            EngineVariable v;
            // TTS is the only engine that turns IsNeedDongle off; the other engines keep the
            // constructor default of true.
            v = new EngineVariable(EngineType.TTS);
            v.IsNeedDongle = false;
            engineVars.Add(v);

            // The list order (TTS, EmbdEval, Eval) is the order in which ConnectService and every
            // timer tick visit the engines.
            v = new EngineVariable(EngineType.EmbdEval);
            engineVars.Add(v);

            v = new EngineVariable(EngineType.Eval);
            engineVars.Add(v);

            // CreateDaemon must run before StartDaemon, because StartDaemon uses daemonTimer,
            // which CreateDaemon assigns.
            CreateDaemon();
            StartDaemon();
        }
        /// <summary>
        /// 创建一个检查远程服务是否可用的守护进程
        /// </summary>
        private void CreateDaemon()
        {
            // Writes one timestamp at creation, so the shared memory already holds a value before
            // the first tick 2000 ms later.
            WriteLastDateInfo();
            daemonTimer = new System.Timers.Timer();
            daemonTimer.Interval = 2000;
            // System.Timers.Timer raises Elapsed on pool threads and can raise it again while a
            // slow check is still running. The isDaemonWorking flag skips the overlapping check.
            // The timestamp is still written on every tick, even a skipped one.
            daemonTimer.Elapsed += (sender, e) =>
            {
                WriteLastDateInfo();
                if (!isDaemonWorking)
                {
                    isDaemonWorking = true;
                    CheckServicesConnection();
                    isDaemonWorking = false;
                }
            };
        }

        private void WriteLastDateInfo()
        {
            // Puts DateTime.Now into the mapping named in the constructor, replacing the previous
            // value.
            memFileWriter.Write<DateTime>(DateTime.Now);
        }

        /// <summary>
        /// 遍历所有已注册的需要检查连接的变量，一次检查其连接情况
        /// </summary>
        private void CheckServicesConnection()
        {
            // CheckServiceConnection catches all its own exceptions, so one broken engine cannot
            // stop the others from being checked on the same tick.
            foreach (EngineVariable value in engineVars)
            {
                CheckServiceConnection(value);
            }
        }
        /// <summary>
        /// 启动守护进程
        /// </summary>
        private void StartDaemon()
        {
            daemonTimer.Enabled = true;
            daemonTimer.Start();
        }
        /// <summary>
        /// 停止守护进程
        /// </summary>
        private void StopDaemon()
        {
            // Stopping only prevents new ticks; a handler that is already running finishes on its
            // own thread.
            daemonTimer.Enabled = false;
            daemonTimer.Stop();
        }
        #endregion 构造
      
        #region 参数属性

        /// <summary>
        /// 服务引擎BIN目录
        /// </summary>
        private string engineServiceBinPath = string.Empty;
        /// <summary>
        /// This path is used to find host executables and the Custom.config file, and is handed to
        /// each engine before Initialize. Set it before calling Ready or ConnectService(true).
        /// </summary>
        public string EngineServiceBinPath
        {
            get { return engineServiceBinPath; }
            set { engineServiceBinPath = value; }
        }
        #endregion 参数属性

        #region 各服务引擎访问
        #region 方法


        /// <summary>
        /// 连接服务，如果服务程序并没有启动，则自动启动
        /// </summary>
        /// <param name="isChkHostProc">true:会检查服务程序是否运行，没有运行则自动运行服务程序</param>
        public void ConnectService(bool isChkHostProc)
        {
            // Only the first call does any work. Later calls return at once, even with a different
            // argument, so the first call fixes isNeedChkHostProc for the timer.
            if (hasConnectedService) return;
            isNeedChkHostProc = isChkHostProc;

            LogUtil.Log.Info("EngineServiceManager StartService Begin");
            foreach (EngineVariable value in engineVars)
            {
                // The per-engine overload swallows its own exceptions, so a failure leaves that
                // engine disconnected and the timer retries it later. With three engines, the
                // sleeps add at least 300 ms to the call.
                ConnectService(value);
                ///尽量想办法减少每次启动该方法的时候通不能链接至服务的问题
                Thread.Sleep(100);
            }
            //连接过一次后即认为这次的连接完成了，然后由守护进程定时检查是否要重新链接
            hasConnectedService = true;
			LogUtil.Log.Info("EngineServiceManager StartService End");
        }
        /// <summary>
        /// 释放所有服务的远程链接对象
        /// </summary>
        private void DisconnectService()
        {
            // Each engine is disposed inside its own try, so an exception from one channel still
            // lets the remaining channels be disposed.
            foreach (var engine in engineVars)
            {
                try
                {
                    if (engine.ClientChannel != null)
                    {
                        engine.ClientChannel.Dispose();
                        LogUtil.Log.InfoFormat("{0} service ClientChannel Disposed!", engine.EngineType);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Warn("DisconnectService error:", ex);
                }
            }
        }
        /// <summary>
        /// 绑定客户端通信
        /// </summary>
        /// <param name="value"></param>
        private void RegisterClientChannel(EngineVariable value)
        {
            // A channel is only created when the field is null. ConnectService resets the field to
            // null after a failure, so the next attempt builds a fresh channel on the port and
            // channel name from SvrConst.
            if (value.ClientChannel == null)
            {
                value.ClientChannel = new RegisterChannel();
                value.ClientChannel.IpcPort = value.SvrConst.Port;
                value.ClientChannel.ChannelRegister(ChannelRegisterType.MutliClientIpc,
                      ChannelType.WellKnownClient, value.SvrConst.Channel);
            }
        }
        /// <summary>
        /// 链接各种服务
        /// </summary>
        /// <param name="value"></param>
        private void ConnectService(EngineVariable value)
        {
            // Allows up to 20 attempts with 100 ms pauses. When the second RegisterClientChannel
            // inside the catch succeeds, the next loop pass finds a channel, returns at once and
            // sets isRegisterSuccess. If that inner call throws, the exception leaves the loop and
            // reaches the outer catch, which only logs it.
            int retryCount = 20;
            bool isRegisterSuccess = false;
            try
            {
                while (!isRegisterSuccess && retryCount > 0)
                {
                    try
                    {
                        RegisterClientChannel(value);
                        isRegisterSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log.Error("Create ClientChannel failed:" + value.EngineType, ex);
                        value.ClientChannel = null;
                        retryCount--;
                        Thread.Sleep(100);
                        RegisterClientChannel(value);
                    }
                }
                // Activator.GetObject only builds a proxy for the well-known URI and does not
                // contact the server. IsConnected is what makes a real remote call.
                string uiPath = value.ClientChannel.GetServerUri(value.SvrConst.ServerName);
                value.EngineSvc = Activator.GetObject(value.ServiceType, uiPath) as IEngineService;

                // Events are subscribed only when the proxy answers. If it does not, the timer
                // later sees the failed connection and tries again.
                if (IsConnected(value.EngineSvc))
                {
                    RegisterSvcEventSink(value);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Warn(string.Format("ConnectService: {0} failed!", value.ServiceType), ex);
            }



        }
        /// <summary>
        /// 连接成功后时，会调用此方法
        /// </summary>
        /// <param name="value"></param>
        private void RegisterSvcEventSink(EngineVariable value)
        {
            // The Monitor.Enter overload with ref lockTaken sets the flag only once the lock is
            // held, so the finally block releases it only in that case. ConnectService and the
            // timer thread can both reach this method at the same time.
            bool lockTaken=false;
            try
            {
                ///两个线程可能同时调用该方法，但目前为止，应该只能启动调用一次该方法
                Monitor.Enter(syncFlag,ref lockTaken);
                // Checking the flag under the lock stops a second subscription, which would make
                // every remote event reach the sink twice.
                if (!value.IsEventRegistered)
                {
                    switch (value.EngineType)
                    {
                        case EngineType.TTS:
                            RegisterTTSSvcEvent(value);
                            break;
                        case EngineType.Eval:
                            RegisterEvalSvcEvent(value);
                            break;
                        case EngineType.EmbdEval:
                            RegisterEmbdEvalSvcEvent(value);
                            break;
                        case EngineType.ASR:
                            RegisterAsrSvcEvent(value);
                            break;
                        default:
                            break;
                    }
                    LogUtil.Log.InfoFormat("RegisterSvcEventSink:{0}", value.EngineType);
                }
            }
            finally 
            {
                if (lockTaken)
                    Monitor.Exit(syncFlag);
            }
   
        }
        /// <summary>
        /// 当与Service断开链接的时候调用此方法
        /// </summary>
        /// <param name="value"></param>
        private void UnRegisterSvcEventSink(EngineVariable value)
        {
            // Unlike UnRegisterSinkEvents, this method checks neither IsEventRegistered nor the
            // connection before calling the remote proxy.
            switch (value.EngineType)
            {
                case EngineType.TTS:
                    UnRegisterTTSSvcEvent(value);
                    break;
                case EngineType.Eval:
                    UnRegisterEvalSvcEvent(value);
                    break;
                case EngineType.EmbdEval:
                    UnRegisterEmbdEvalSvcEvent(value);
                    break;
                case EngineType.ASR:
                    UnRegisterAsrSvcEvent(value);
                    break;
                default:
                    break;
            }
            LogUtil.Log.InfoFormat("UnRegisterSvcEventSink:{0}", value.EngineType);
        }
        /// <summary>
        /// 评分服务事件传递
        /// </summary>
        /// <param name="value"></param>
        private void RegisterEvalSvcEvent(EngineVariable value)
        {
            // Eval and EmbdEval check the flag again, but TTS and ASR rely on the check made
            // under the lock in RegisterSvcEventSink.
            if (!value.IsEventRegistered)
            {
                // The handlers point at sink objects that are created once as fields. Code that
                // subscribes to a sink keeps receiving events after a reconnect, because only the
                // remote side is subscribed again.
                IEvaluateService svc = value.EngineSvc as IEvaluateService;
                svc.EvalResulted += new EventHandler<EvaluatingResultArgs>(EvalSvcEventSink.OnEvalResulted);
                svc.MeterChanging += new EventHandler<ValueChangedArgs>(EvalSvcEventSink.OnMeterChanging);
                value.IsEventRegistered = true;
            }
        }
        private void UnRegisterEvalSvcEvent(EngineVariable value)
        {
            IEvaluateService svc = value.EngineSvc as IEvaluateService;
            // A newly built delegate still removes the earlier one, because delegate equality
            // compares the target object and the method.
            svc.EvalResulted -= new EventHandler<EvaluatingResultArgs>(EvalSvcEventSink.OnEvalResulted);
            svc.MeterChanging -= new EventHandler<ValueChangedArgs>(EvalSvcEventSink.OnMeterChanging);
            value.IsEventRegistered = false;
        }
        /// <summary>
        /// TTS服务事件传递
        /// </summary>
        /// <param name="value"></param>
        private void RegisterTTSSvcEvent(EngineVariable value)
      {
          // The as-cast yields null if the proxy does not implement ITTSService, and the next line
          // then throws; ConnectService or the timer catches and logs that exception.
          ITTSService svc = value.EngineSvc as ITTSService;
            svc.MeterChanging += new EventHandler<ValueChangedArgs>(TTSSvcEventSink.OnMeterChanging);
            svc.Paused+=new EventHandler(TTSSvcEventSink.OnPaused);
            svc.PlayEnded +=new EventHandler(TTSSvcEventSink.OnPlayEnded);
            svc.Processing += new EventHandler<ValueChangedArgs>(TTSSvcEventSink.OnProcessing);
            value.IsEventRegistered = true;
        }
        private void UnRegisterTTSSvcEvent(EngineVariable value)
        {
            ITTSService svc = value.EngineSvc as ITTSService;
            svc.MeterChanging -= new EventHandler<ValueChangedArgs>(TTSSvcEventSink.OnMeterChanging);
            svc.Paused -= new EventHandler(TTSSvcEventSink.OnPaused);
            svc.PlayEnded -= new EventHandler(TTSSvcEventSink.OnPlayEnded);
            svc.Processing -= new EventHandler<ValueChangedArgs>(TTSSvcEventSink.OnProcessing);
            value.IsEventRegistered = false;
        }
        /// <summary>
        /// ASR服务事件传递
        /// </summary>
        /// <param name="value"></param>
        private void RegisterAsrSvcEvent(EngineVariable value)
        {
            // ASR follows the same pattern, but no ASR entry is in engineVars, so only a caller
            // adding one would reach this code.
            IASRService svc = value.EngineSvc as IASRService;
            svc.MeterChanging += new EventHandler<ValueChangedArgs>(ASRSvcEventSink.OnMeterChanging);
            svc.Processing += new EventHandler<ValueChangedArgs>(ASRSvcEventSink.OnProcessing);
            svc.ResultReturned  += new EventHandler<ASRResutArgs>(ASRSvcEventSink.OnResultReturned);
            value.IsEventRegistered = true;
        }
        private void UnRegisterAsrSvcEvent(EngineVariable value)
        {
            IASRService svc = value.EngineSvc as IASRService;
            svc.MeterChanging -= new EventHandler<ValueChangedArgs>(ASRSvcEventSink.OnMeterChanging);
            svc.Processing -= new EventHandler<ValueChangedArgs>(ASRSvcEventSink.OnProcessing);
            svc.ResultReturned -= new EventHandler<ASRResutArgs>(ASRSvcEventSink.OnResultReturned);
            value.IsEventRegistered = false;
        }
        /// <summary>
        /// 嵌入式评测服务事件传递
        /// </summary>
        /// <param name="value"></param>
        private void RegisterEmbdEvalSvcEvent(EngineVariable value)
        {
            // The cast happens before the flag check, but subscriptions are added only when the
            // flag is false, so calling this twice adds the handlers once.
            IEmbdEvalService svc = value.EngineSvc as IEmbdEvalService;
            if (!value.IsEventRegistered)
            {
                svc.MeterChanging += new EventHandler<ValueChangedArgs>(EmbdEvalSvcEventSink.OnMeterChanging);
                svc.EvalResulted += new EventHandler<EmbdEvalResultArgs>(EmbdEvalSvcEventSink.OnEvalResulted);
            }
            value.IsEventRegistered = true;
        }
        private void UnRegisterEmbdEvalSvcEvent(EngineVariable value)
        {
            IEmbdEvalService svc = value.EngineSvc as IEmbdEvalService;
            svc.MeterChanging -= new EventHandler<ValueChangedArgs>(EmbdEvalSvcEventSink.OnMeterChanging);
            svc.EvalResulted -= new EventHandler<EmbdEvalResultArgs>(EmbdEvalSvcEventSink.OnEvalResulted);
            value.IsEventRegistered = false;
        }
        /// <summary>
        /// 把已经链接的服务的订阅撤销
        /// </summary>
        private void UnRegisterSinkEvents()
        {
            // Engines are skipped when their events are not registered or their service does not
            // answer, since removing a remote handler needs a round trip to the server.
            foreach (EngineVariable value in engineVars)
            {
                if (value.IsEventRegistered && IsConnected(value.EngineSvc))
                {
                    switch (value.EngineType)
                    {
                        case EngineType.TTS:
                            UnRegisterTTSSvcEvent(value);
                            break;
                        case EngineType.Eval:
                            UnRegisterEvalSvcEvent(value);
                            break;
                        case EngineType.EmbdEval:
                            UnRegisterEmbdEvalSvcEvent(value);
                            break;
                        case EngineType.ASR:
                            UnRegisterAsrSvcEvent(value);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
   
        /// <summary>
        /// 释放管理器所占用的资源，包括守护进程，订阅事件，远程进程序
        /// </summary>
        public void Dispose()
        {
            // The timer stops first so a tick cannot subscribe again or reconnect during teardown.
            // Handlers are removed while the channels are still open, and the channels are
            // disposed last.
            StopDaemon();
            UnRegisterSinkEvents();
            DisconnectService();
        }
        #endregion 方法

        #region SVC服务

        /// <summary>
        /// 指定类型的服务，立即准备
        /// </summary>
        /// <param name="value"></param>
        public void Ready(EngineType value)
        {
            // A type that has no entry in engineVars simply returns.
            EngineVariable v=GetEngineVarible(value);
            if (v == null)
                return;
            // If the engine is connected and not yet initialized, it is initialized now. Otherwise
            // only the flag below is set, and the timer initializes the engine on a later tick
            // once it connects.
            if (IsConnected(v.EngineSvc) && !v.EngineSvc.IsInitSuccess)
            {
                v.EngineSvc.EngineServiceBinPath = EngineServiceBinPath;
                v.EngineSvc.Initialize(true);
            }
            // The flag is never cleared here, so the timer initializes the engine again whenever
            // IsInitSuccess reads false, for example after its host restarts.
            v.IsNeedStandby = true;
        }

        public bool IsReady(EngineType value)
        {
            EngineVariable v = GetEngineVarible(value);
            if (v == null)
                return false;
            // IsConnected makes a remote call, so every IsReady call costs one round trip to the
            // host.
            return IsConnected(v.EngineSvc) && v.EngineSvc.IsInitSuccess;
        }
        /// <summary>
        /// 判断特定加密锁是否存在
        /// </summary>
        /// <returns></returns>
        public bool CheckDongleExist()
        {
            // The check is delegated entirely to DongleUtil, and its result is returned unchanged.
            return DongleUtil.CheckDongleWithLock(int.MaxValue);
        }
    
        #endregion SVC服务

        #region 属性
        /// <summary>
        /// Each sink getter returns the same instance for the manager's whole lifetime.
        /// </summary>
        public EvalServiceEventSink EvalSvcEventSink
        {
            get { return evalEventSink; }
        }

        public ASRServiceEventSink ASRSvcEventSink
        {
            get { return asrEventSink; }
        }

        public TTSServiceEventSink TTSSvcEventSink
        {
            get { return ttsEventSink; }
        }
        
        public ISEServiceEventSink ISESvcEventSink
        {
            get { return iseEventSink; }
        }

        public EmbdEvalServiceEventSink EmbdEvalSvcEventSink
        {
            get { return embdEventSink; }
        }

        /// <summary>
        /// Each getter looks up the proxy stored right now, which may be null or disconnected. The
        /// timer replaces it when it reconnects, so a proxy fetched earlier can be stale.
        /// </summary>
        public ITTSService TTSSvc
        {
            get { return GetEngineSvc(EngineType.TTS) as ITTSService; }
        }

        public IEvaluateService EvalSvc
        {
            get { return GetEngineSvc(EngineType.Eval) as IEvaluateService; }
        }

        public IEmbdEvalService EmbdEvalSvc
        {
            get { return GetEngineSvc(EngineType.EmbdEval) as IEmbdEvalService; }
        }

        public IISEService ISESvc
        {
            get { return GetEngineSvc(EngineType.ISE) as IISEService; }
        }

        public IASRService ASRSvc
        {
            get { return GetEngineSvc(EngineType.ASR) as IASRService; }
        }

        #endregion 属性
        #endregion 各服务引擎访问

        #region 变量定义
        /// <summary>
        /// 保存本进程ID
        /// </summary>
        int currentProcId;
        /// <summary>
        /// 所有服务引擎的变量定义
        /// </summary>
        IList<EngineVariable> engineVars;
        /// <summary>
        ///  守护进程
        /// </summary>
        System.Timers.Timer daemonTimer;

        /// <summary>
        /// 是否需要检查服务主机进程，没有运行则自动运行
        /// </summary>
        bool isNeedChkHostProc;
        /// <summary>
        /// 防止重复启动服务的标记，调用ConnectService设置为true
        /// </summary>
        bool hasConnectedService;

        /// <summary>
        /// 用于检查服务是否链接成功的内存共享文件
        /// </summary>
        private MemMapFileWriter memFileWriter;

        /// <summary>
        /// 守护进程在进行工作
        /// </summary>
        bool isDaemonWorking;
        /// <summary>
        /// Lock object used only by RegisterSvcEventSink.
        /// </summary>
        object syncFlag = new object();

        /// <summary>
        /// 各服务的事件委托定义
        /// </summary>
        TTSServiceEventSink ttsEventSink = new TTSServiceEventSink();
        /// <summary>
        /// The sinks are created by field initializers, which run before the constructor body, so
        /// they exist before any remote subscription is made.
        /// </summary>
        ASRServiceEventSink asrEventSink = new ASRServiceEventSink();
        ISEServiceEventSink iseEventSink = new ISEServiceEventSink();
        EvalServiceEventSink evalEventSink = new EvalServiceEventSink();
        EmbdEvalServiceEventSink embdEventSink = new EmbdEvalServiceEventSink();
        #endregion 变量定义

        /// <summary>
        /// 检测服务是否可用，如果不可用，会尝试重启服务
        /// </summary>
        /// <param name="value"></param>
        private void CheckServiceConnection(EngineVariable value)
        {
            // The outer catch keeps any exception inside this method, so a failure only produces a
            // log entry and the next tick tries again.
            try
            {
                IEngineService svc = value.EngineSvc;
                // Testing for null first avoids the warning that IsConnected logs for a null
                // argument; IsConnected would return false in that case anyway.
                if (svc == null || !IsConnected(svc))
                {
                 

                    LogUtil.Log.DebugFormat("try connecte to {0} remoting service failed,will try again!", value.EngineType);
                    // Clearing the flag lets the new proxy get its own subscriptions once the
                    // connection works again.
                    value.IsEventRegistered = false;
                    ///有可能进程挂了
                    try
                    {
                        if (isNeedChkHostProc)
                        {
                            // EnsureProcessExist returns false when it had to launch the host. The
                            // 500 ms pause gives that process time to start before the connection
                            // attempt.
                            bool isExeced = EnsureProcessExist(value.SvrConst.HostName, currentProcId + "", value.SvrConst.MutexName);
                            if (!isExeced)
                            {
                                Thread.Sleep(500);
                            }
                        }
                        // On success, this call also subscribes the events, because the flag was
                        // cleared above.
                        ConnectService(value);
                        // A failure is counted only when the host process is running but does not
                        // answer. If the host is missing, the count stays the same.
                        if (!IsConnected(value.EngineSvc) && IsHostProcExist(value.SvrConst.HostName))
                        {

                            value.ConnectFailedCount += 1;
                            LogUtil.Log.WarnFormat("{0} exist but can not connect!,connect failed count:{1}",
                                value.SvrConst.HostName, value.ConnectFailedCount);
                            ///如果链接失败的次数超过10次，则认为服务进程异常
                            if (value.ConnectFailedCount > 10)
                            {
                                LogUtil.Log.WarnFormat("failed to connect {0} to many times,Kill the process?", value.SvrConst.HostName);
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log.Warn(string.Format("TryConnect:{0} failed!", value.EngineType), ex);
                    }

                }
                else
                {
                    // A live connection resets the failure streak.
                    value.ConnectFailedCount = 0;
                    if (!value.IsEventRegistered)
                    {
                        RegisterSvcEventSink(value);
                    }
                    // This is the deferred half of Ready: initialization waits until the engine is
                    // both marked for standby and reachable.
                    if (value.IsNeedStandby && !svc.IsInitSuccess)
                    {
                        svc.EngineServiceBinPath = EngineServiceBinPath;
                        svc.Initialize(true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("CheckServiceConnection exception", ex);
            }
        }
        /// <summary>
        /// 检查系统是否存在主机程序
        /// </summary>
        /// <param name="hostName"></param>
        /// <returns></returns>
        private bool IsHostProcExist(string hostName)
        {
            // The match is by process name without the extension, so a host named Host.exe is
            // looked up as Host.
            return CommonFunction.FindProcess(Path.GetFileNameWithoutExtension(hostName)).Length > 0;
        }
        /// <summary>
        /// 执行系统指定的服务端应用程序
        /// </summary>
        /// <remarks>
        /// 比如在调用VoiceLabASREngineManager查询其远程对象的时候会先检测该服务端程序是否在运行，如果没有运行，则运行手可启动该程序
        /// </remarks>
        private  bool EnsureProcessExist(string hostApp, string startArgs,  string mutexName)
        {
            // The executable is expected directly under EngineServiceBinPath.
            string appPath = Path.Combine(EngineServiceBinPath, hostApp);
            //1) 检查进程是否存在
            if (!IsHostProcExist(hostApp))
            {
                // The window is hidden unless DebugMode is true in the custom config.
                ProcessWindowStyle procStyle = ProcessWindowStyle.Hidden;
                if (IsDebugMode())
                {
                    procStyle = ProcessWindowStyle.Normal;
                }
                // The start argument is wrapped in double quotes. The method returns false after
                // any launch attempt, even a successful one, and returns true only when the host
                // was already running.
                bool isSucc = CommonFunction.WinExecEx(string.Format("{0}", appPath), string.Format("\"{0}\"", startArgs), procStyle);               
                if (!isSucc)
                {
                    LogUtil.Log.WarnFormat(" run \"{0}\" failed,make sure the application exists!", appPath);
                }
                return false;
            }
            return true;
        }

        private bool IsDebugMode()
        {
            // The config file is read again on every call, from @config\Custom.config under the
            // bin path, with false as the default value.
            CustomConfig conf = new CustomConfig();
            conf.ConfigFile = Path.Combine( EngineServiceBinPath, @"@config\Custom.config");
            return conf.GetAppSetting<bool>("DebugMode", false);
        }

        /// <summary>
        /// A value that is not a HostService, including null, returns false. Otherwise
        /// Connect(currentProcId) is a live remote call, and any exception from it is logged at
        /// debug level and turned into false.
        /// </summary>
        public bool IsConnected<T>(T value) where T : class
        {
            if (value == null)
            {
                LogUtil.Log.Warn("IsConnected invalid arg!");
            }

            HostService svc = value as HostService;
            if (svc == null)
                return false;

            bool isOk = false;
            try
            {
                svc.Connect(currentProcId);
                isOk = true;
            }
            catch (Exception ex)
            {
                LogUtil.Log.DebugFormat("Check IsConnected failed:{0}", ex.Message);
            }
            return isOk;
        }

        private EngineVariable GetEngineVarible(EngineType value)
        {
            // Returns the first entry of that type, or null when the type was never added.
            return engineVars.Where(e=>e.EngineType==value).FirstOrDefault();
        }

        /// <summary>
        /// Returns null both when the type has no entry and when the entry has not connected yet.
        /// </summary>
        private IEngineService GetEngineSvc(EngineType value)
        {
            var svcs = from v in engineVars
                       where v.EngineType == value
                       select v.EngineSvc;

            IEngineService item = svcs.FirstOrDefault(); //如果没有值，会返回一个null

            return item;
        }
    }

    /// <summary>
    /// 引擎程序变量定义
    /// </summary>
    public class EngineVariable
    {
        /// <summary>
        /// 引擎类型
        /// </summary>
        public EngineType EngineType { get; set; }
        /// <summary>
        /// 使用的客户端通信方式
        /// </summary>
        public RegisterChannel ClientChannel { get; set; }
        /// <summary>
        /// 引擎的各事件是否被服监听
        /// </summary>
        public bool  IsEventRegistered { get; set; }
        /// <summary>
        /// 引擎访问是否需要加密锁
        /// </summary>
        public bool IsNeedDongle { get; set; }
        /// <summary>
        /// 是否需要预热
        /// </summary>
        public bool IsNeedStandby { get; set; }
        /// <summary>
        /// 访问该类型引擎的接口对象
        /// </summary>
        public IEngineService EngineSvc { get; set; }
        /// <summary>
        /// 该类型引擎的远程通信管道设置
        /// </summary>
        public ServerVariable SvrConst { get; set; }
      
        /// <summary>
        /// This is the interface type that ConnectService passes to Activator.GetObject to build
        /// the proxy.
        /// </summary>
        public Type ServiceType { get; set; }

        private int failedCount;
        /// <summary>
        /// 链接该类型服务失败的次数
        /// </summary>
        public int ConnectFailedCount
        {
            get { return failedCount; }
            set { failedCount = value; }
        }

        /// <summary>
        /// The defaults are: no channel, no events, no standby, and a dongle required. The switch
        /// then fills in the proxy type and the remoting constants for each engine type.
        /// </summary>
        public EngineVariable(EngineType engineType)
        {
            EngineType = engineType;
            ClientChannel = null;
            IsEventRegistered = false;
            IsNeedStandby = false;
            IsNeedDongle = true;
            switch (engineType)
            {
                case EngineType.TTS:
                    ServiceType = typeof(ITTSService);
                    SvrConst = RemotingConstant.TTS;
                    break;
                case EngineType.Eval:
                    ServiceType = typeof(IEvaluateService);
                    SvrConst = RemotingConstant.Eval;
                    break;
                case EngineType.EmbdEval:
                    ServiceType = typeof(IEmbdEvalService);
                    SvrConst = RemotingConstant.EmbdEval;
                    break;
                case EngineType.ASR:
                    ServiceType = typeof(IASRService);
                    SvrConst = RemotingConstant.Asr;
                    break;
                // ISE gets only a ServiceType, so SvrConst stays null for ISE and for any type not
                // listed here.
                case EngineType.ISE:
                    ServiceType = typeof(IISEService);
                    break;
                default:
                    break;
            }

        }
    }
}
