/*
 * Records speech to a file while streaming the same audio into an evaluation engine session, and
 * reports meter levels and evaluation results to subscribers. Initialize runs Init either
 * synchronously or on the thread pool, always under a lock; Init checks the dongle, creates the
 * recorder and the lanmeNo.EngineService, and wires their callbacks. StartRecord opens an engine
 * session whose instance string is kept in _evalInstance, and each recorded buffer is then written
 * into that session. Stop sends the final audio flag, fetches and deserializes the result and
 * raises it; a VAD event from the engine triggers Stop on its own. Engine and meter events are
 * re-posted through syncCtx before subscribers see them.
 */
using System;
using System.Threading;
using Microsoft.Win32;

using MelroFen.EngineService.Interface;
using MelroFen.EngineService.Model;

using Evaluater;
using MelroFen.Common;
using MelroFen.Speech;

namespace MelroFen.EngineService
{
    public class EvaluateServiceImpl : MelroFen.EngineService.Interface.HostService, IEvaluateService
    {
        /// <summary>
        /// Evaluate Service 初始化是否成功
        /// </summary>
        private bool isInitSuccess = false;
                
        /// <summary>
        /// 测评结果回调事件
        /// </summary>
        public event EventHandler<EvaluatingResultArgs> EvalResulted;

        /// <summary>
        /// 音量变化回调事件
        /// </summary>
        public event EventHandler<ValueChangedArgs> MeterChanging;

        /// <summary>
        /// 录音处理引擎
        /// </summary>
        private ISpeech speech;

        /// <summary>
        /// 讯飞测评引擎
        /// </summary>
        private lanmeNo.EngineService _engineService;

        #region public methods

        /// <summary>
        /// Serializes Init, so concurrent Initialize calls (for example one async and one sync) run
        /// the dongle check and engine creation once.
        /// </summary>
        private object synObj = new Object();
        
        public EvaluateServiceImpl()
        {
        }

        /// <summary>
        /// 初始化 EvalService
        /// </summary>
        public void Initialize(bool isAsync)
        {
            // Fast path outside the lock; an async Init may still be running, so Init checks the
            // flag again inside the lock.
            if (isInitSuccess)
                return;

            LogUtil.Log.Debug("Evaluate Engine Initializing...");

            if (isAsync)
            {
                // With isAsync the call returns before initialization ends; IsInitSuccess stays
                // false until Init completes on the pool thread.
                ThreadPool.QueueUserWorkItem(Init);
            }
            else
            {
                Init(null);
            }
        }

        private void Init(object state)
        {
            // 初始化很耗时，为了抢占dog的使用权，上次长把init放在rc client里做，这里需要单线程
            lock (synObj)
            {
                // Second check under the lock: a call queued before the first Init succeeded
                // returns here instead of creating a second recorder and engine.
                if (isInitSuccess)
                    return;

                bool isSuccess = DongleUtil.CheckDongleWithLock(Int32.MaxValue);
                // On dongle failure no recorder or engine is created and isInitSuccess stays
                // false, so StartRecord refuses to run.
                if (!isSuccess)
                {
                    LogUtil.Log.WarnFormat("Check Dongle Failed!");
                    isInitSuccess = false;
                    return;
                }

                try
                {
                    speech = new SpeechDLL();
                    // These subscriptions are removed again in Dispose; meter levels go to
                    // MeterChanging subscribers and raw buffers go to the active engine session.
                    speech.MeterChanged += new EventHandler<ProcValueChangedArgs>(speech_MeterChanged);
                    speech.RecordDataCallBack += new RecordDataCallback(speech_RecordDataCallBack);

                    _engineService = new lanmeNo.EngineService();

                    // Engine results arrive on whatever thread the engine calls back on;
                    // OnEvalResulted moves them onto syncCtx.
                    _engineService.EvalResulted += new EventHandler<EvaluatingResultArgs>(OnEvalResulted);

                    // Success depends on the engine's Init; an exception in any step above leaves
                    // the flag false, even if the recorder was already created.
                    isInitSuccess = _engineService.Init();
                }
                catch (Exception ex)
                {
                    isInitSuccess = false;
                    LogUtil.Log.Error("Init failed!", ex);
                }
            }
        }

        /// <summary>
        /// Each recorded buffer is streamed with the continue flag to the session StartRecord
        /// opened; the final flag is sent separately by Stop after recording stops.
        /// </summary>
        void speech_RecordDataCallBack(byte[] RecordData)
        {
            _engineService.AudioWrite(_evalInstance, (int)EnumAudioFlag.AudioFlagContinue, RecordData, RecordData.Length);
        }

        void speech_MeterChanged(object sender, ProcValueChangedArgs e)
        {
            // Handlers run on syncCtx, not on the recorder's callback thread, and each one gets a
            // new ValueChangedArgs built from e.Value.
            syncCtx.Post((obj) =>
             {
                 if (MeterChanging == null)
                     return;

                 // The invocation list is a snapshot, so a handler can be removed inside the loop;
                 // any handler that throws is unsubscribed and the remaining handlers still get
                 // the value.
                 Delegate[] clients = MeterChanging.GetInvocationList();

                 foreach (Delegate d in clients)
                 {
                     var ev = (EventHandler<ValueChangedArgs>)d;
                     try
                     {
                         ev(this, new ValueChangedArgs(e.Value));
                     }
                     catch
                     {
                         LogUtil.Log.Warn("Unable to raise event on Client machine, Removing registration!");
                         MeterChanging -= ev;
                     }
                 }
             }, null);
        }

        /// <summary>
        /// Session string returned by EngineService.EvaluateBegin for the current recording; it is
        /// replaced by every StartRecord and is empty when that call fails.
        /// </summary>
        private string _evalInstance = String.Empty;

        /// <summary>
        /// Returns false when not initialized, when the record file can't be written, or on an
        /// exception; true only after recording has started.
        /// </summary>
        public bool StartRecord(EvalParam param)
        {
            if (!isInitSuccess)
            {
                LogUtil.Log.Warn("EvalServer is not initialized! can not start record now !");
                return false;
            }

            // Any recording already running is stopped on the next line without the last-audio
            // flag or a result fetch, so that session raises no EvalResult event.
            LogUtil.Log.Debug("EvalService start record...");

            // stop record firstly
            speech.Stop();

            try
            {
                if (!FileHelper.CanWrite(param.RecordFile))
                {
                    LogUtil.Log.ErrorFormat("{0} can not write! record failed!", param.RecordFile);
                    return false;
                }

                // The engine options carry the record path, so the result handled by Stop exposes
                // it as result.EvalOptions.UserWav for AdjustEnergy.
                param.EvalOptions.UserWav = param.RecordFile;

                // Begin Eval to get Instance;
                _evalInstance
                    = _engineService.EvaluateBegin(param.EvalOptions, param.Paper);

                // start record
                speech.Record(SpeechFileFormat.SFFT_1616, param.RecordFile, 2000);

                // Set only after EvaluateBegin and Record both returned without throwing; Stop
                // does nothing while this is false.
                isRecording = true;
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(@"start record exception:{0}", ex);
            }

            return false;
        }

        /// <summary>
        /// 触发测评结果事件
        /// </summary>
        /// <param name="arg">测评结果</param>
        private void RaiseEvalResult(EvaluatingResultArgs arg)
        {
            if (EvalResulted == null)
                return;
            LogUtil.Log.Debug("RaiseEvalResult!");

            // Same snapshot-and-unsubscribe pattern as the meter event: a handler that throws is
            // removed, and later handlers still receive arg.
            Delegate[] clients = EvalResulted.GetInvocationList();

            foreach (Delegate d in clients)
            {
                var ev = (EventHandler<EvaluatingResultArgs>)d;
                try
                {
                    ev(this, arg);
                }
                catch
                {
                    LogUtil.Log.Warn("Unable to raise event on Client machine, Removing registration!");
                    EvalResulted -= ev;
                }
            }

        }

        /// <summary>
        /// 处理测评结果回调事件
        /// </summary>
        /// <param name="sender">回调对象</param>
        /// <param name="arg">测评结果</param>
        private void OnEvalResulted(object sender, EvaluatingResultArgs arg)
        {
            // Engine callbacks come from engine threads; posting puts RaiseEvalResult and the
            // VAD-triggered Stop on syncCtx.
            syncCtx.Post((obj) =>
            {
                RaiseEvalResult(arg);

                // A VAD timeout finishes the session as if the user had stopped. Stop then raises
                // a second event of type EvalResult after this VAD one.
                if (arg.EventType == EventType.VAD)
                {
                    Stop();
                }
            }, null);
        }

        /// <summary>
        /// 停止录音
        /// </summary>
        public void Stop()
        {
            // Guarded by isRecording, so a second Stop, for example a user stop after a
            // VAD-triggered stop, does nothing.
            if (isRecording)
            {
                LogUtil.Log.Debug("Stop EvaluateService and GetResult!");

                // stop record
                speech.Stop();

                // The last flag makes EngineService.AudioWrite call EvaluateEnd instead of writing
                // data, so the null buffer and zero length are never read.
                _engineService.AudioWrite(_evalInstance, (int)EnumAudioFlag.AudioFlasgLast, null, 0);

                // GetResult also drops the session from the pool unless it is in user-adapt mode.
                string str = _engineService.GetResult(_evalInstance);

                if (!String.IsNullOrEmpty(str))
                {
                    // The result string is parsed as JSON of EvaluatingResult; an empty string
                    // (unknown session, null result or engine exception) skips the event entirely.
                    EvaluatingResult result = (EvaluatingResult)Newtonsoft.Json.JsonConvert.DeserializeObject(str, typeof(EvaluatingResult));

                    EvaluatingResultArgs arg = new EvaluatingResultArgs();
                    arg.EventType = EventType.EvalResult;
                    arg.Result = result;

                    // DeserializeObject returns null for JSON "null"; the event is then still
                    // raised, with a null Result.
                    if (result != null)
                    {
                        //修正录制声音的震动幅度
                        WavEnergy.AdjustEnergy(result.EvalOptions.UserWav);
                    }

                    RaiseEvalResult(arg);
                }

                // Cleared even when no result was raised, so another StartRecord is needed before
                // Stop acts again.
                isRecording = false;
            }
        }

        public bool IsInitSuccess
        {
            get { return isInitSuccess; }
        }

        private string _engineServiceBinPaht = String.Empty;
        public string EngineServiceBinPath
        {
            get
            {
                return _engineServiceBinPaht;
            }
            set
            {
                _engineServiceBinPaht = value;
            }
        }

        /// <summary>
        /// Disposing the engine service clears the static session pool shared by every
        /// EngineService object.
        /// </summary>
        public void UnInitialize()
        {
            if (_engineService != null)
            {
                _engineService.Dispose();
            }
        }

        #endregion

        #region private methods
        private bool isRecording = false;

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the engine first, then detaches and disposes the recorder; speech is null if
        /// Init never got past the dongle check.
        /// </summary>
        public void Dispose()
        {
            UnInitialize();

            if (speech != null)
            {
                speech.RecordDataCallBack -= speech_RecordDataCallBack;
                speech.MeterChanged -= speech_MeterChanged;
                speech.Dispose();
            }
        }

        #endregion
    }
}
