/*
 * Manages evaluation engine sessions keyed by instance strings, all held in one static pool.
 * EvaluateBegin creates an EseeEngine, or in user-adapt mode reuses a pooled one, registers it and
 * starts evaluating; AudioWrite feeds audio until the last-audio flag ends the evaluation;
 * GetResult returns the result as a string and drops sessions that are not in adapt mode. Init
 * probes engine creation under a named mutex and routes the engines' static tracking and VAD
 * callbacks into this object's EvalResulted event. The pool stores each engine with its last-use
 * time, and a timer disposes entries that have been idle for more than 300 seconds.
 */
using System;

using Evaluater;
using Newtonsoft.Json;

using MelroFen.Common;
using System.Collections;

namespace lanmeNo
{
    [Serializable]
    public class EngineService : IDisposable
    {
        /// <summary>
        /// Static, so every EngineService in the process shares these sessions, and Dispose on any
        /// one of them empties the pool for all.
        /// </summary>
        static EvalSessionPool evalSessionPool = new EvalSessionPool();

        #region 创建引擎实例
        /// <summary>
        /// The lookup refreshes the entry's last-use time; it returns null for an unknown instance
        /// or for a stored object that is not an OREBase.
        /// </summary>
        public OREBase GetEngineInstance(string evalInstance)
        {
            return evalSessionPool.GetInstance(evalInstance);
        }

        public EvalOptions GetEvalOptions(string evalinstance)
        {
            OREBase engine = evalSessionPool.GetInstance(evalinstance);
            if(engine != null)
            {
                return engine.EvalOptions;
            }
            return null;
        }
        #endregion

        #region 开始评测句子
        /// <summary>
        /// Returns the engine's instance string on success and string.Empty on any failure, after
        /// logging the reason; callers must check for empty.
        /// </summary>
        public string EvaluateBegin(EvalOptions evalOptions, byte[] evalPaper)
        {
            if (string.IsNullOrEmpty(evalOptions.Id))
            {
                LogUtil.Log.Error("EngineService::EvaluateBegin, Invalid Id.");
                return string.Empty;
            }

            OREBase engine = null;
            string instance = null;

            try
            {
                bool isUserAdaptMode = false;
                Hashtable userFields = evalOptions.GetUserFields();

                // UserAdaptMode must be exactly "true" (case-sensitive), while UseUserModel below
                // is compared lowercased: "True" does not turn on adapt mode, but "False" does
                // turn off the user model.
                if (userFields.ContainsKey("UserAdaptMode") && userFields["UserAdaptMode"].ToString() == "true")
                {
                    isUserAdaptMode = true;

                    //单字评测时，自适应不起作用，无需发instance，重新create引擎。
                    if (evalOptions.EvalType != "read_syllable")
                    {

                        // In adapt mode, outside read_syllable, the caller must name an existing
                        // pooled session that was itself created in adapt mode; that engine is
                        // reused. For read_syllable a fresh engine is created below, still flagged
                        // as adapt mode.
                        if (userFields.ContainsKey("EvalInstance") == false)
                        {
                            LogUtil.Log.Error("EngineService::EvaluateBegin, pelase set EvalInstance.");
                            return string.Empty;
                        }

                        instance = userFields["EvalInstance"].ToString();

                        engine = evalSessionPool.GetInstance(instance);
                        if (engine == null)
                        {
                            LogUtil.Log.Error("EngineService::EvaluateBegin, invalid evalInstace: " + instance);
                            return string.Empty;
                        }

                        if (engine.UserAdaptMode == false)
                        {
                            LogUtil.Log.Error("EngineService::EvaluateBegin, evalInstance is not user adapt mode: " + instance);
                            return string.Empty;
                        }

                        // Blocks until the reused engine's earlier evaluation finishes before a
                        // new one starts on it.
                        engine.WaitEvalFinish();
                    }
                }

                // Reached for requests not in adapt mode and for read_syllable in adapt mode.
                if (engine == null)
                {
                    engine = new EseeEngine(evalOptions.EngineVersion);
                    
                    //默认使用user model
                    bool enableUserModel = true;
                    if (userFields.ContainsKey("UseUserModel") && userFields["UseUserModel"].ToString().ToLower() == "false")
                    {
                        enableUserModel = false;
                    }
                    engine.EnableUserModel = enableUserModel;

                    engine.UserAdaptMode = isUserAdaptMode;

                    instance = engine.CreateEvalInstacne(evalOptions.Id);

                    // Only a non-empty instance is pooled; on failure the new engine is disposed
                    // here because nothing else holds it yet.
                    if (!String.IsNullOrEmpty(instance))
                    {
                        evalSessionPool.AddInstance(instance, engine);
                        LogUtil.Log.Warn("EngineService::EvaluateBegin, new engine session created: " + instance);
                    }
                    else
                    {
                        LogUtil.Log.Error("EngineService::EvaluateBegin, fail to begin eval session.");
                        engine.Dispose();
                        return string.Empty;
                    }
                }

                // The options are kept on the engine so GetEvalOptions and the tracking and VAD
                // callbacks can report them.
                engine.EvalOptions = evalOptions;
                int beginVal = engine.EvaluateBegin(evalOptions, evalPaper);
                // A nonzero start code removes the session; with FreeOnRemove true this disposes
                // the engine, a reused adapt-mode engine included.
                if (beginVal != 0)
                {
                    evalSessionPool.RemoveInstance(instance);
                    LogUtil.Log.Error("EngineService::EvaluateBegin, fail to begin evaluate session.");
                    return string.Empty;
                }

                LogUtil.Log.Info("EngineService::EvaluateBegin, begin eval session end success.");

                // The returned string comes from engine.EvalInstance, not from the local instance
                // variable.
                return engine.EvalInstance.ToString();
            }
            catch (Exception ex)
            {
                // Any exception, including AddInstance's pool-full exception, yields string.Empty.
                LogUtil.Log.Error("EngineService::EvaluateBegin, exception catched: ", ex);
                return string.Empty;
            }
        }

        #endregion

        #region 写语音
        /// <summary>
        /// Returns -1 for an unknown instance or an exception; otherwise 0 after the last-audio
        /// flag, or the engine's return code when data is written.
        /// </summary>
        public int AudioWrite(string evalInstance, int audioFlag, byte[] audioData, Int32 dataLength)
        {
            OREBase engine = evalSessionPool.GetInstance(evalInstance);

            if (engine == null)
            {
                LogUtil.Log.Error("EngineService::AudioWrite, invalid evalInstance: " + evalInstance);
                return -1;
            }

            try
            {
                // A flag containing the AudioFlasgLast bit ends the evaluation and ignores
                // audioData and dataLength; any other flag writes the data.
                int proRet = 0;

                // 收到停止录音的消息
                if ((audioFlag & (int)EnumAudioFlag.AudioFlasgLast) != 0)
                {
                    LogUtil.Log.Info("EngineService::AudioWrite, got last audio, now end eval.");
                    engine.EvaluateEnd();
                }
                else
                {
                    proRet = engine.AudioWrite(audioData, audioFlag, dataLength);
                }

                return proRet;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("EngineService::AudioWrite, exception catched: ", ex);
                return -1;
            }
        }

        #endregion

        #region 获取测评结果
        /// <summary>
        /// Returns result.ToString(), or String.Empty for an unknown instance, a null result or an
        /// exception.
        /// </summary>
        public string GetResult(string evalInstance)
        {
            OREBase engine = evalSessionPool.GetInstance(evalInstance);
            if (engine == null)
            {
                LogUtil.Log.Error("EngineService::GetResult, invalid evalInstance: " + evalInstance);
                return String.Empty;
            }

            try
            {
                EvaluatingResult result = engine.GetResult();
                if (result == null)
                    return String.Empty;

                return result.ToString();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("EngineService::GetResult, exception catched: ", ex);
                return String.Empty;
            }
            finally
            {
                // The finally block runs on every path after a successful lookup, so a session not
                // in adapt mode is removed, and disposed, after one GetResult whether or not a
                // result was produced; adapt sessions stay pooled for reuse until they time out.
                if (engine.UserAdaptMode == false)
                {
                    evalSessionPool.RemoveInstance(evalInstance);
                }
            }
        }

        /// <summary>
        /// Codes: -1 for an unknown instance or an exception, -2 when not in adapt mode, the
        /// engine's nonzero code passed through, 0 on success; the session stays pooled in every
        /// case.
        /// </summary>
        public int SaveUserModel(string evalInstance)
        {
            OREBase engine = evalSessionPool.GetInstance(evalInstance);
            if (engine == null)
            {
                LogUtil.Log.Error("EngineService::SaveUserModel, invalid evalInstance: " + evalInstance);
                return -1;
            }

            if (engine.UserAdaptMode == false)
            {
                LogUtil.Log.Error("EngineService::SaveUserModel, evalInstance is not user adapt mode: " + evalInstance);
                return -2;
            }

            try
            {
                int ret = engine.SaveUserModel();

                if (ret != 0)
                {
                    LogUtil.Log.Error(String.Format("EngineService::SaveUserModel failed, result: {0}, instance: {1}.",
                        ret, evalInstance));
                    return ret;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("EngineService::SaveUserModel, exception catched: ", ex);
                return -1;
            }

            return 0;
        }
        #endregion

        /// <summary>
        /// Raised synchronously on whatever thread the engine invokes the static callbacks; carries
        /// Track and VAD events.
        /// </summary>
        public event EventHandler<EvaluatingResultArgs> EvalResulted;

        /// <summary>
        /// True when a probe engine could create an eval instance; the probe is always disposed and
        /// never pooled.
        /// </summary>
        public bool Init()
        {
            bool val = false;

            // The probe runs while the MutexWaiter for this name is held, until the using block
            // ends.
            using (MutexWaiter lorriRoSEMutexWaiter = new MutexWaiter("MILEFEN_ENGINE_MUTEX", Int32.MaxValue))
            {
                // These callbacks are static on OREBase, so the most recent Init on any
                // EngineService decides whose EvalResulted receives tracking and VAD events from
                // every engine.
                OREBase.OnTracking = OnTrackingInfoRaised;
                OREBase.OnVADTimeOut = OnVADTimeOut;

                OREBase engine = null;

                EvalOptions evalOptions = new EvalOptions();
                evalOptions.EngineVersion = "SEE41_cn";  //加一句 解决奇怪的bug
                engine = new EseeEngine(evalOptions.EngineVersion);
                string instance = engine.CreateEvalInstacne(evalOptions.Id);

                if (!String.IsNullOrEmpty(instance))
                {
                    val = true;
                }

                engine.Dispose();
            }

            return val;
        }

        /// <summary>
        /// Only sessions still in the pool produce an event; its Result carries just the session's
        /// options, not scores.
        /// </summary>
        public void OnVADTimeOut(string instance)
        {
            LogUtil.Log.Warn("OnVADTimeOut called");
         
            EvalOptions op = GetEvalOptions(instance);
            if (op != null)
            {
                EvaluatingResultArgs arg = new EvaluatingResultArgs();
                arg.EventType = EventType.VAD;
                arg.Result = new EvaluatingResult();
                arg.Result.EvalOptions = op;

                if (this.EvalResulted != null)
                {
                    this.EvalResulted(this, arg);
                }
            }
        }

        /// <summary>
        /// 评测过程回调
        /// </summary>
        /// <param name="info"></param>
        public void OnTrackingInfoRaised(string instance, TrackingInfo info)
        {          
            // As with VAD, an unknown instance is dropped silently; the lookup also refreshes the
            // session's last-use time.
            EvalOptions op = GetEvalOptions(instance);
            if (op != null)
            {
                EvaluatingResultArgs arg = new EvaluatingResultArgs();
                arg.EventType = EventType.Track;
                arg.Tracking = info;
                arg.Result = new EvaluatingResult();
                arg.Result.EvalOptions = op;

                if (this.EvalResulted != null)
                {
                    this.EvalResulted(this, arg);
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Disposing the static pool disposes every session and calls ISEUninitialize.
        /// </summary>
        public void Dispose()
        {
            evalSessionPool.Dispose();
        }
        #endregion
    }

    /// <summary>
    /// Keyed store of IDisposable objects with last-use times; a timer started by the constructor
    /// evicts entries that have been idle too long.
    /// </summary>
    public class EvalPoolBase : IDisposable
    {
        /// <summary>
        /// AddInstance throws once Count exceeds this value, so at most 201 entries fit: at Count
        /// 200 the 201st is added, and at Count 201 the call throws.
        /// </summary>
        public const int POOL_SIZE                = 200; // 指定池的大小
        /// <summary>
        /// Seconds of idle time after which IsTimeout returns true.
        /// </summary>
        public const int POOL_TIMEOUT_DUR         = 300; // 指定对象的超时时间
        protected System.Timers.Timer watcherTimer= null;// 定时器监视池内的对象是否超时
        /// <summary>
        /// Synchronized because the timer callback runs on a pool thread while callers add, look up
        /// and remove entries.
        /// </summary>
        protected Hashtable htObjects             = Hashtable.Synchronized(new Hashtable()); // 保存/管理对象的容器
                                                                                              // 保存引擎实例
        protected bool freeOnRemove               = true;                                     // 是否池内管理的对象

        public EvalPoolBase()
        {
            StartWatcherThread();
        }

        /// <summary>
        /// When true, removing an entry disposes the stored object; when false, removal only drops
        /// the entry.
        /// </summary>
        public bool FreeOnRemove
        {
            set
            {
                freeOnRemove = value;
            }
            get
            {
                return freeOnRemove;
            }
        }

        /// <summary>
        /// Each successful lookup updates LastCallTime, so sessions that are being used do not time
        /// out.
        /// </summary>
        public virtual IDisposable GetInstance(string evalInstance)
        {
            // 根据句子ID取得对象
            if (htObjects.ContainsKey(evalInstance))
            {
                EvalPoolItem item = (EvalPoolItem)htObjects[evalInstance];
                item.LastCallTime = DateTime.Now;
                return item.Object;
            }
            return null;
        }

        public virtual void AddInstance(string evalInstance, IDisposable obj)
        {
            if (htObjects.Count > POOL_SIZE)
                throw new OperationCanceledException("Maxmize evaluation instance exceed.");

            // A duplicate key first removes the old entry, disposing it if FreeOnRemove is set.
            if (htObjects.ContainsKey(evalInstance))
                RemoveInstance(evalInstance);

            EvalPoolItem item = new EvalPoolItem();

            item.Object = obj;
            item.LastCallTime = DateTime.Now;

            htObjects[evalInstance] = item;
        }

        public virtual void RemoveInstance(string evalInstance)
        {
            if (htObjects.ContainsKey(evalInstance))
            {
                if (FreeOnRemove)
                {
                    EvalPoolItem item = (EvalPoolItem)htObjects[evalInstance];
                    item.Object.Dispose();
                }
                htObjects.Remove(evalInstance);
                LogUtil.Log.Info("EvalSessionPool::RemoveEngineInstance, engine instance removed: " + evalInstance);
            }
        }

        /// <summary>
        /// Keys are copied to an array so entries can be removed while the loop walks them, from
        /// the last key to the first.
        /// </summary>
        public virtual void ClearTimeoutInstances()
        {
            object[] keys;

            if (htObjects.Count == 0)
                return;

            keys = new object[htObjects.Count];

            // copy key to this "static" variable, we can free the client
            // session one by one ... Graceful.
            htObjects.Keys.CopyTo(keys, 0);

            // 逐一清除超时对象
            for (int i = keys.Length - 1; i > -1; i--)
            {
                string instance = keys[i].ToString();
                EvalPoolItem item = (EvalPoolItem)htObjects[instance];

                if (item.IsTimeout())
                {
                    RemoveInstance(instance);
                    LogUtil.Log.Warn("EvalSessionPool:ClearTimeoutInstances, instanc removed: " + instance);
                }
            }
        }

        private void StartWatcherThread()
        {
            watcherTimer = new System.Timers.Timer();
            // 100000 ms is 100 s; with the 300 s timeout, an idle entry is evicted between 300 and
            // about 400 s after its last use.
            watcherTimer.Interval = 100000;
            watcherTimer.Elapsed += new System.Timers.ElapsedEventHandler(watcherTimer_Elapsed);
            watcherTimer.Start();
        }

        /// <summary>
        /// Exceptions from the sweep are logged here, and the timer keeps firing for later sweeps.
        /// </summary>
        protected void watcherTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                ClearTimeoutInstances();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("EvalSessionPool::watcherTimer_Elapsed, exception catched.", ex);
            }
        }

        /// <summary>
        /// Removes every entry, disposing each one when FreeOnRemove is set.
        /// </summary>
        private void ClearPool()
        {
            object[] keys;

            if (htObjects.Count == 0)
                return;

            keys = new object[htObjects.Count];
            htObjects.Keys.CopyTo(keys, 0);

            for (int i = keys.Length - 1; i > -1; i--)
            {
                string instance = keys[i].ToString();
                RemoveInstance(instance);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Stops the sweep timer, removes every entry, then calls ISEUninitialize.
        /// </summary>
        public void Dispose()
        {
            if (watcherTimer != null)
            {
                watcherTimer.Stop();
            }

            ClearPool();
            EseeDllImporter.ISEUninitialize();
        }
        #endregion
    }

    public class EvalSessionPool : EvalPoolBase
    {
        /// <summary>
        /// Hides the base lookup with a typed one; a stored object that is not an OREBase gives
        /// null.
        /// </summary>
        public OREBase GetInstance(string evalInstance)
        {
            return base.GetInstance(evalInstance) as OREBase; 
        }
    }

    public class EvalPoolItem
    {
        public IDisposable Object
        {
            get;
            set;
        }

        public DateTime LastCallTime
        {
            get;
            set;
        }

        /// <summary>
        /// Example: 301 s since the last call gives true, exactly 300 s gives false; both sides use
        /// the local DateTime.Now.
        /// </summary>
        public bool IsTimeout()
        {
            TimeSpan span = DateTime.Now - LastCallTime;
            if (span.TotalSeconds > EvalPoolBase.POOL_TIMEOUT_DUR)
                return true;
            return false;
        }
    }
}
