/*
 * Wraps a native speech evaluation kernel reached through SimpleAiETDllimport and turns its status
 * codes and callbacks into EvalResulted and StopRecord events. Init loads the kernel and its two
 * model files and registers MsgProc as the kernel's callback. Start copies the caller's settings
 * into kernelParam, pushes them to the kernel, builds a grammar from the paper text and, in online
 * mode, starts two threads. InputAudioData queues chunks under recDataLock. AppendAudioWork drains
 * that queue into the kernel while ProcessAudioWork keeps calling RunStep and finally hands the
 * last status to GetResult, which reads scores according to the function style. MsgProc fills
 * pitchResult meanwhile, and OfflineProcess feeds a whole file instead of the threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MelroFen.Common;
using MelroFen.EngineService.Model.EmbdEval;
using System.Threading;
using System.Runtime.ExceptionServices;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace MelroFen.AiETEngine
{
    /// <summary>
    /// 嵌入式评测引擎
    /// </summary>
    public class AiETEngine : IAiETEngine
    {
        /// <summary>
        /// 评测结果事件
        /// </summary>
        public event EventHandler<EmbdEvalResultArgs> EvalResulted;

        /// <summary>
        /// 退出录音事件
        /// </summary>
        public event EventHandler StopRecord;

        /// <summary>
        /// Passed to SetParam in place of an AiETParam member, as the id under which SetParamAll
        /// sets the VAD wait time chosen for the current function style.
        /// </summary>
        private const uint AIET_PARAM_VAD_WAIT_TIME = 12;

        /// <summary>
        /// Refilled by InitKernelParam on every Start, then read by SetParamAll, by GetResult when
        /// choosing how to read scores, and by MsgProc on the kernel's callback thread.
        /// </summary>
        private tagParam kernelParam;
        /// <summary>
        /// First-in, first-out queue of raw audio chunks, filled by InputAudioData on the caller's
        /// thread and emptied by AppendAudioWork; every access takes recDataLock.
        /// </summary>
        private List<byte[]> recordDataList = null;
        private object recDataLock = new object();
        /// <summary>
        /// Set to true by Stop and reset to false by Start.
        /// </summary>
        private volatile bool forceQuitFlag = false;//外部手动终止评测
        /// <summary>
        /// Loop condition of AppendAudioWork. Set by Stop, OnStop and Start's failure path, and
        /// cleared by Start just before the worker threads are created.
        /// </summary>
        private volatile bool quitAudioInput = false;
        /// <summary>
        /// Held in a field so the delegate handed to the native kernel in Init stays reachable for
        /// as long as this engine object lives.
        /// </summary>
        private PCBMsgProc msgCallback = null;
        /// <summary>
        /// False while Start builds the grammar and processes the template wave, so pitch and bound
        /// callbacks go to the Std lists; true from the point where user audio may arrive, so they
        /// go to the User lists.
        /// </summary>
        private volatile bool isUserPitch = false;
        /// <summary>
        /// One instance reused for every run and cleared by Start. RaisePitchResult hands out this
        /// same reference, so a listener holding it sees it emptied at the next Start.
        /// </summary>
        private PitchResult pitchResult = null;

        /// <summary>
        /// Created only in online mode. Stop calls EndAudio only when this is non-null, and it
        /// stays set after the first online run.
        /// </summary>
        private Thread thrdAudioInput = null;
        private Thread thrdProcData = null;
        /// <summary>
        /// Copied from the caller's parameters on Start and stamped on every EmbdEvalResultArgs
        /// this class raises, so listeners can match events to a run.
        /// </summary>
        private Guid evalID = Guid.Empty;
        /// <summary>
        /// The callback delegate is created here, once, so each later Init registers the same
        /// instance.
        /// </summary>
        public AiETEngine()
        {
            this.pitchResult = new PitchResult();
            this.recordDataList = new List<byte[]>();
            msgCallback = MsgProc;
        }

        static bool hasInit = false;
        static object syncObj = new Object();

        /// <summary>
        /// Returns true only when the kernel reports status 0; the status is logged in hex either
        /// way.
        /// </summary>
        public bool Init(string engineServiceBinPath)
        {
            string executingPath = string.Empty;
            // An empty or whitespace path falls back to the folder of the executing assembly, so
            // the kernel and model files are looked up under its "aiet" subfolder.
            if (string.IsNullOrWhiteSpace(engineServiceBinPath))
            {
                executingPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            else
            {
                executingPath = engineServiceBinPath;
            }
            string kernelDll = Path.Combine(executingPath, "aiet\\kernel.dll");
            LogUtil.Log.DebugFormat("kernelDll path:{0}", kernelDll);
            //构造路径
            string modelPath = Path.Combine(executingPath, "aiet\\ivAiET31_Model.irf");
            string dricPath = Path.Combine(executingPath, "aiet\\ivAiET_TxtFE_EE.irf");
            //调用ET引擎kernel初始化函数
            int iStatus;
            // Passing msgCallback is what lets the kernel call MsgProc later during Start and
            // evaluation.
            iStatus = SimpleAiETDllimport.InitEngine(kernelDll, modelPath, dricPath, msgCallback);
            LogUtil.Log.InfoFormat("InitEngine ret:0x{0:x}", iStatus);
            return iStatus == 0;
        }

        /// <summary>
        /// 退出评测引擎
        /// </summary>
        public bool UnInit()
        {
            // True only when the kernel returns 0.
            int ret = SimpleAiETDllimport.UnInitEngine();
            return ret == 0;
        }

        /// <summary>
        /// 从外部的参数设置到kernelParam参数中
        /// </summary>
        /// <param name="param"></param>
        private void InitKernelParam(EmbdEvalEngineParam param)
        {
            // Copies the seventeen settings one for one; any other member of kernelParam keeps its
            // earlier value.
            this.kernelParam.bShowChapterSentScore = param.bShowChapterSentScore;
            this.kernelParam.nAge = param.nAge;
            this.kernelParam.nAge_Template = param.nAge_Template;
            this.kernelParam.nCodeFormat = param.nCodeFormat;
            this.kernelParam.nFunctionStyle = param.nFunctionStyle;
            this.kernelParam.nGarbage = param.nGarbage;
            this.kernelParam.nReject = param.nReject;
            this.kernelParam.nSample = param.nSample;
            this.kernelParam.nSample_Template = param.nSample_Template;
            this.kernelParam.nTimeMax = param.nTimeMax;
            this.kernelParam.nTimeOut = param.nTimeOut;
            this.kernelParam.nTrack = param.nTrack;
            this.kernelParam.nVad = param.nVad;
            this.kernelParam.nVadEnhance = param.nVadEnhance;
            this.kernelParam.nVadWaitTimeChapter = param.nVadWaitTimeChapter;
            this.kernelParam.nVadWaitTimeSent = param.nVadWaitTimeSent;
            this.kernelParam.nVadWaitTimeWord = param.nVadWaitTimeWord;
        }

        /// <summary>
        /// 开始评测
        /// </summary>
        /// <param name="param"></param>
        public bool Start(EmbdEvalEngineParam param)
        {
            // Each EmbdEvalResultArgs raised from here on carries this id.
            this.evalID = param.EvalID;
            this.forceQuitFlag = false;
            // Cleared on each start so pitch, bounds and audio from the previous run do not mix in.
            this.pitchResult.Clear();
            // Taken under the lock because InputAudioData may be adding chunks from another thread
            // at the same time.
            lock (recDataLock)
            {
                this.recordDataList.Clear();
            }
            //设置参数
            this.InitKernelParam(param);
            // Must follow InitKernelParam, since SetParamAll reads only kernelParam and never the
            // caller's object.
            this.SetParamAll();
            // Routes pitch and bound callbacks raised during grammar and template processing into
            // the Std lists of pitchResult.
            this.isUserPitch = false;
            //生成grm
            int iStatus = SimpleAiETDllimport.GenerateGrammar2(this.kernelParam.nFunctionStyle, this.kernelParam.nCodeFormat, param.Paper, Encoding.Default.GetBytes(param.Paper).Length);
            LogUtil.Log.DebugFormat("GenerateGrammar ret:0x{0}", iStatus.ToString("x"));
            //如果是跟读则需要计算noise和fast因子;音质检测不用
            if (this.kernelParam.nFunctionStyle == (int)FunctionStyle.FOLLOW_SENTENCE)
            {
                LogUtil.Log.DebugFormat("Wav path:{0}:", param.TemplateWave);
                iStatus = SimpleAiETDllimport.CalcuTemplateWave(param.TemplateWave);
                LogUtil.Log.DebugFormat("CalcuTemplateWave work Done:0x{0:x}!", iStatus);
                // Both 0 and 32 let Start go on; any other status sets quitAudioInput, raises
                // StopRecord with null arguments and returns false before any thread is started.
                if (iStatus != 0 && 32 != iStatus)
                {
                    this.quitAudioInput = true;
                    if (null != this.StopRecord)
                    {
                        this.StopRecord(this, null);
                    }
                    LogUtil.Log.Info("停止录音线程");
                    return false;
                }
                // The status of StartWithGrm is only logged; Start still returns true whatever it
                // is.
                iStatus = SimpleAiETDllimport.StartWithGrm(false);
                LogUtil.Log.InfoFormat("StartWithGrm ret:0x{0}", iStatus.ToString("x"));
            }
            else
            {
                iStatus = SimpleAiETDllimport.StartWithGrm(true);
                LogUtil.Log.InfoFormat("StartWithGrm ret:0x{0}", iStatus.ToString("x"));
            }
            //开启线程处理
            this.quitAudioInput = false;
            // From here on, pitch and bound callbacks are stored as the user's data.
            isUserPitch = true;
            // In offline mode no threads start, and the caller drives the kernel through
            // OfflineProcess instead.
            if (param.IsOnlineMode)
            {
                thrdAudioInput = new Thread(AppendAudioWork);
                thrdAudioInput.Name = "AudioInput_Thread";
                thrdAudioInput.Start();
                thrdProcData = new Thread(ProcessAudioWork);
                thrdProcData.Name = "ProcData_Thread";
                thrdProcData.Start();
            }
            return true;
        }

        /// <summary>
        /// 停止评测
        /// 1.停止给引擎加数据
        /// 2.通知引擎数据加载结束
        /// 3.设置线程退出状态
        /// </summary>
        public void Stop()
        {
            LogUtil.Log.Info("停止录音线程");
            // The worker threads are not joined here. AppendAudioWork ends at its next loop check,
            // and ProcessAudioWork ends on its own when RunStep returns a status that ends its
            // loop.
            this.forceQuitFlag = true;
            quitAudioInput = true;
            // EndAudio is called only if an audio thread was ever created by an online Start.
            if (thrdAudioInput != null)
            {
                LogUtil.Log.Info("call EndAudio");
                SimpleAiETDllimport.EndAudio();
            }
        }

        /// <summary>
        /// 原始的音频输入
        /// </summary>
        /// <param name="audioData"></param>
        public void InputAudioData(byte[] audioData)
        {
            // The array is queued by reference, not copied, so later writes by the caller into the
            // same buffer reach the kernel.
            lock (recDataLock)
            {
                recordDataList.Add(audioData);
            }
        }
        /// <summary>
        /// Runs on AudioInput_Thread and moves one chunk per pass, oldest first, until
        /// quitAudioInput is set.
        /// </summary>
        private void AppendAudioWork()
        {
            do
            {
                //如果录入的数据不够，则睡眠50ms，以便继续录入数据
                byte[] firstTmpData = new byte[0];
                int firstTmpBufLen = 0;
                lock (this.recDataLock)
                {
                    if (this.recordDataList.Count > 0)
                    {
                        // Takes the oldest chunk; removing index 0 shifts the rest of the list
                        // down.
                        firstTmpData = this.recordDataList[0];
                        firstTmpBufLen = firstTmpData.Length;
                        this.recordDataList.RemoveAt(0);
                    }
                    else
                    {
                        // Waits with recDataLock given up, so InputAudioData is not held up.
                        Monitor.Wait(this.recDataLock, 50);
                        // In a do-while, continue jumps to the quitAudioInput check, so an empty
                        // queue still notices a stop request after each 50 ms wait. Chunks still
                        // queued when the flag is set are left in recordDataList until the next
                        // Start clears it.
                        continue;
                    }
                    // Called while recDataLock is still held, so InputAudioData blocks for the
                    // length of each native append; the returned status is ignored.
                    AppendAudio(firstTmpData);
                }
            } while (!quitAudioInput);
            LogUtil.Log.Debug("AppendAudioWork exit!");
        }

        /// <summary>
        /// On .NET Framework this attribute lets the catch below receive corrupted-state
        /// exceptions, such as access violations raised inside the native kernel.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void ProcessAudioWork()
        {
            try
            {
                LogUtil.Log.Debug("ProcessAudioWork Start!");
                long nStatus = 0;
                bool exitFlag = false;
                // Runs on ProcData_Thread. Status codes that report progress or warnings raise
                // events and keep the loop going; done, rejection and unlisted codes end it.
                while (!exitFlag)
                {
                    nStatus = RunStep();
                    // Only the low 32 bits are compared, so a negative int from the kernel is
                    // matched as its unsigned value; for example -1 becomes 4294967295.
                    switch (nStatus & 0x00000000FFFFFFFFL)
                    {
                        // The template-done and template-warning cases, and the numeric case
                        // below, each end the loop, after which GetResult still runs with that
                        // status.
                        case ConstVar.AiETPErr_TempDone:
                            LogUtil.Log.Debug("带读音处理完毕!");
                            exitFlag = true;
                            break;
                        case ConstVar.AiETPErr_TempWarning:
                            RaiseResult(EventType.Error, ConstVar.AiETPErr_TempWarning, "带读音质量不高!");
                            exitFlag = true;
                            break;
                        case 2147483660L:
                            RaiseResult(EventType.Error, 2147483660L, "带读音成功处理,带读音被拒识!");
                            exitFlag = true;
                            break;
                        // Sleeps 10 ms before the next step, so polling with no new work does not
                        // spin the CPU.
                        case StatusCode.G_NORMAL_MSG_ID:
                            Thread.Sleep(10);
                            break;
                        case ConstVar.AiETPErr_StartSpeaking://检测到开始说话
                            RaiseResult(EventType.VAD, ConstVar.AiETPErr_StartSpeaking, "检测到开始语音了");
                            break;
                        case ConstVar.AiETPErr_StopSpeaking://检测到语音结束
                            RaiseResult(EventType.VAD, ConstVar.AiETPErr_StopSpeaking, "检测到语音结束");
                            break;
                        // A timeout is only reported here and the loop goes on; it is not handled
                        // like the error codes GetResult checks.
                        case StatusCode.G_ET_ERR_TIMEOUT://说话超时
                            RaiseResult(EventType.Error, StatusCode.G_ET_ERR_TIMEOUT, "说话超时了");
                            break;
                        case ConstVar.AiETPErr_HighVoice://录音音量过大
                            RaiseResult(EventType.Error, ConstVar.AiETPErr_HighVoice, "录音音量过大");
                            break;
                        case ConstVar.AiETPErr_LowVoice://录音音量过小
                            RaiseResult(EventType.Error, ConstVar.AiETPErr_LowVoice, "录音音量过小");
                            break;
                        case 0://正常返回
                            break;
                        // Any status not listed ends the loop, and GetResult then decides between
                        // an error event and reading scores.
                        default:
                            exitFlag = true;
                            break;
                    }
                }
                //处理结果
                GetResult(nStatus);
            }
            catch (Exception ex)
            {
                // An exception is only logged, so in that case listeners receive no result event
                // for the run.
                LogUtil.Log.Error("ProcessAudioWork err:", ex);
            }
            LogUtil.Log.Debug("ProcessAudioWork exit!");
        }

        /// <summary>
        /// Events are raised on the calling thread: ProcData_Thread from ProcessAudioWork, or the
        /// kernel's callback thread from MsgProc.
        /// </summary>
        private void RaiseResult(EventType eventType, long statusCode, string description)
        {
            EmbdEvalResultArgs evalResultArgs = new EmbdEvalResultArgs(this.evalID);
            evalResultArgs.EventType = eventType;
            evalResultArgs.ErrCode = statusCode;
            evalResultArgs.ErrDetail = description;
            if (null != this.EvalResulted)
            {
                this.EvalResulted.Invoke(this, evalResultArgs);
            }
        }

        /// <summary>
        /// Sends the shared pitchResult, holding both template and user pitch values and bounds, as
        /// a Pitch event with code 0.
        /// </summary>
        private void RaisePitchResult()
        {
            EmbdEvalResultArgs evalResultArgs = new EmbdEvalResultArgs(this.evalID);
            evalResultArgs.EventType = EventType.Pitch;
            evalResultArgs.ErrCode = 0;
            evalResultArgs.ErrDetail = string.Empty;
            evalResultArgs.Pitch = this.pitchResult;
            if (null != this.EvalResulted)
            {
                this.EvalResulted.Invoke(this, evalResultArgs);
            }
        }

        #region Process Data

        //检测错误,并通知外部评测结束
        /// <summary>
        /// 检测返回错误
        /// </summary>
        /// <param name="errCode"></param>
        /// <returns></returns>
        private bool CheckError(long errCode)
        {
            bool retValue = false;
            EmbdEvalResultArgs evalResultArgs = new EmbdEvalResultArgs(this.evalID);
            if (errCode == StatusCode.G_ET_ERR_ENGINE)
            {
                evalResultArgs.EventType = EventType.Error;
                evalResultArgs.ErrCode = errCode;
                evalResultArgs.ErrDetail = "引擎错误";
                retValue = true;
            }
            else if (errCode == StatusCode.G_ET_ERR_INVALID)
            {
                evalResultArgs.EventType = EventType.Error;
                evalResultArgs.ErrCode = errCode;
                evalResultArgs.ErrDetail = "引擎无效";
                retValue = true;

            }
            else if (errCode == StatusCode.G_ET_MEM_ERR)
            {
                evalResultArgs.EventType = EventType.Error;
                evalResultArgs.ErrCode = errCode;
                evalResultArgs.ErrDetail = "内存不足";
                retValue = true;

            }
            else if (errCode == StatusCode.G_ET_ERR_RATE)
            {
                evalResultArgs.EventType = EventType.Error;
                evalResultArgs.ErrCode = errCode;
                evalResultArgs.ErrDetail = "响应超时";
                retValue = true;
            }
            else if (errCode == StatusCode.G_ET_ERR_TIMEOUT)
            {
                evalResultArgs.EventType = EventType.Error;
                evalResultArgs.ErrCode = errCode;
                evalResultArgs.ErrDetail = "录音超时";
                retValue = true;
            }

            if (retValue && null != this.EvalResulted)
            {
                this.OnStop();
                this.EvalResulted.Invoke(this, evalResultArgs);
            }
            return retValue;
        }

        /// <summary>
        /// 获取评测结果
        /// </summary>
        /// <param name="nStatus"></param>
        [HandleProcessCorruptedStateExceptions]
        private void GetResult(long nStatus)
        {
            // The kernel's status is an unsigned 32-bit value in 0..4294967295; keeping only the
            // low 32 bits of the long turns a negative int into that unsigned form before any
            // comparison.
            long iStatus = nStatus & 0x00000000FFFFFFFFL;//AtoBot的反向量无法强制转换成int,STATUS_CODE_T(int)是无符号的，范围是：（0，4294967295）

            // Any of the five codes CheckError knows ends processing here, so no score is read for
            // that run.
            if (CheckError(iStatus))
            {
                return;
            }
            else
            {
                // Each evaluation style has its own score reader; the command-recognition styles
                // only log, and any style not listed raises no result event.
                switch (this.kernelParam.nFunctionStyle)
                {
                    case (int)FunctionStyle.READ_WORD:
                        LogUtil.Log.Debug("get Score of Word Read !");
                        GetResultOfReadWord();
                        break;
                    case (int)FunctionStyle.READ_SENTENCE:
                        LogUtil.Log.Debug("get Score of Sentence Read !");
                        GetResultOfReadSentence();
                        break;
                    case (int)FunctionStyle.FOLLOW_SENTENCE:
                        LogUtil.Log.Debug("get Score of Follow Read !");
                        GetResultOfFollowSentence();
                        break;
                    case (int)FunctionStyle.READ_CHAPTER:
                        LogUtil.Log.DebugFormat("get Score of Chapter Read !");
                        GetResultOfReadChapter();
                        break;
                    case (int)FunctionStyle.AiET_SERVICEMODE_FUZZY_CMD_REC:
                    case (int)FunctionStyle.AiET_SERVICEMODE_COMMON_CMD_REC:
                        if (StatusCode.G_ET_MEM_ERR == iStatus ||
                            StatusCode.G_ET_ERR_RATE == iStatus ||
                            StatusCode.G_ET_ERR_ENGINE == iStatus ||
                            2147483651L == iStatus ||
                            StatusCode.G_ET_ERR_TIMEOUT == iStatus
                            )
                        {
                            LogUtil.Log.DebugFormat("get Score of FUZZY_CMD_REC OR COMMON_CMD_REC !");
                        }
                        break;
                }
            }
        }
        #endregion

        #region 评测引擎服务
        /// <summary>
        /// 添加音频数据
        /// </summary>
        /// <param name="audioData"></param>
        /// <returns></returns>
        private int AppendAudio(byte[] audioData)
        {
            // The length passed is the byte count halved, a count of two-byte units; an odd byte
            // count drops the last byte, so 3200 bytes give 1600 and 3201 bytes also give 1600.
            return SimpleAiETDllimport.AppendAudio(audioData, audioData.Length / 2);
        }

        /// <summary>
        /// 循环调用该函数，直到引擎评测完毕
        /// </summary>
        /// <returns></returns>
        private int RunStep()
        {
            // Called in a loop by ProcessAudioWork and OfflineProcess until a status ends their
            // loops.
            return SimpleAiETDllimport.Runstep();
        }

        /// <summary>
        /// 通知引擎数据加载结束
        /// </summary>
        /// <returns></returns>
        private int EndAudio()
        {
            return SimpleAiETDllimport.EndAudio();
        }

        /// <summary>
        /// 评测终止
        /// </summary>
        private void OnStop()
        {
            // Tells the kernel that input is over before AppendAudioWork is told to quit, then
            // raises StopRecord with null arguments. Called from CheckError on the processing
            // thread and from MsgProc on the callback thread.
            EndAudio();//通知引擎数据加载结束
            this.quitAudioInput = true;

            if (null != this.StopRecord)
            {
                this.StopRecord(this, null);
            }
        }

        /// <summary>
        /// 单句跟度计算语速
        /// </summary>
        /// <param name="wave"></param>
        /// <returns></returns>
        private int CalcuTemplateWave(string wave)
        {
            // Start calls SimpleAiETDllimport.CalcuTemplateWave directly rather than through this
            // wrapper.
            return SimpleAiETDllimport.CalcuTemplateWave(wave);
        }

        /// <summary>
        /// 设置所有引擎参数kernelParam
        /// </summary>
        private void SetParamAll()
        {
            // Each SetParam status overwrites iStatus, and only the reject and track results are
            // logged, so failures of the other settings are not reported.
            int iStatus = 0;
            // The rate parameter is set, to 1, only in follow-sentence mode.
            if (FunctionStyle.FOLLOW_SENTENCE == (FunctionStyle)kernelParam.nFunctionStyle)
            {
                iStatus = SimpleAiETDllimport.SetParam(AiETParam.AiET_Param_Rate, 1);
            }
            //通常情况下，如果返回0，则是一切正确执行。如果返回非0，则参考AiETStatusConstant手册。            
            iStatus = SimpleAiETDllimport.SetParam(AiETParam.AiET_Param_Reject, kernelParam.nReject);
            LogUtil.Log.DebugFormat("拒识灵敏度: iStatus = 0x{0:x};  SENSITIVITY = {1}", iStatus, kernelParam.nReject);

            iStatus = SimpleAiETDllimport.SetParam(AiETParam.AIET_PARAM_VAD, kernelParam.nVad);
            iStatus = SimpleAiETDllimport.SetParam(AiETParam.AIET_PARAM_VAD_ENHANCE, kernelParam.nVadEnhance);
            iStatus = SimpleAiETDllimport.SetParam(AiETParam.AiET_Param_RspTimeOut, kernelParam.nTimeOut);
            iStatus = SimpleAiETDllimport.SetParam(AiETParam.AiET_Param_SpkTimeMax, kernelParam.nTimeMax);
            // Picks the VAD wait time by style: word, sentence (also used for follow-sentence), or
            // chapter. Any other style leaves the kernel's VAD wait time unchanged.
            if ((int)FunctionStyle.READ_WORD == kernelParam.nFunctionStyle)
            {
                iStatus = SimpleAiETDllimport.SetParam(AIET_PARAM_VAD_WAIT_TIME, kernelParam.nVadWaitTimeWord);
            }
            else if ((int)FunctionStyle.READ_SENTENCE == kernelParam.nFunctionStyle ||
                (int)FunctionStyle.FOLLOW_SENTENCE == kernelParam.nFunctionStyle)
            {
                iStatus = SimpleAiETDllimport.SetParam(AIET_PARAM_VAD_WAIT_TIME, kernelParam.nVadWaitTimeSent);
            }
            else if ((int)FunctionStyle.READ_CHAPTER == kernelParam.nFunctionStyle)
            {
                iStatus = SimpleAiETDllimport.SetParam(AIET_PARAM_VAD_WAIT_TIME, kernelParam.nVadWaitTimeChapter);
            }
            iStatus = SimpleAiETDllimport.SetParam(AiETParam.AiET_Param_TrackLevel, kernelParam.nTrack);
            LogUtil.Log.DebugFormat("自动跟踪: iStatus = 0x{0:x};  TRACK = {1}", iStatus, kernelParam.nTrack);

            // Garbage handling is set only when tracking is enabled; -1 means tracking is off.
            if (-1 != kernelParam.nTrack)//自动跟踪不是未启用状态
            {
                iStatus = SimpleAiETDllimport.SetParam(AiETParam.AIET_PARAM_GARBAGE, kernelParam.nGarbage);
                LogUtil.Log.DebugFormat("垃圾回滚: iStatus = 0x{0:x};  GARBAGE = {1}", iStatus, kernelParam.nGarbage);
            }
        }

        #endregion

        #region 离线评测
        /// <summary>
        /// The whole file is sent as audio, header bytes included if it has any. After each chunk
        /// the kernel is stepped until it reports a stopping status. That status decides whether to
        /// send the next chunk, give up, or read the overall score; the score is only logged, and
        /// no event is raised.
        /// </summary>
        public void OfflineProcess(string WavFile)
        {
            byte[] allData = System.IO.File.ReadAllBytes(WavFile);
            int allDataLen = allData.Length;
            // Each append is up to 32000 bytes. The count rounds up, so a 100000-byte file gives
            // 4 appends, the last one carrying the remaining 4000 bytes.
            int FrameBytes = 2 * 16000;
            //总共需要提交的次数
            int AppendAudioNeedCounts = (allDataLen + FrameBytes - 1) / FrameBytes;
            int iStatus = 0;
            for (int i = 0; i < AppendAudioNeedCounts; ++i)
            {
                bool IA = false;
                // Every chunk is FrameBytes long except possibly the last, which holds the
                // remainder of the file.
                byte[] iBuffer = new byte[Math.Min(FrameBytes, allDataLen - i * FrameBytes)];
                Buffer.BlockCopy(allData, i * FrameBytes, iBuffer, 0, iBuffer.Length);

                // Only the last chunk is followed by EndAudio, so the kernel knows no more input
                // follows.
                if (i != AppendAudioNeedCounts - 1)
                {
                    iStatus = AppendAudio(iBuffer);
                    // IA becomes true on any nonzero append or EndAudio status, and the method
                    // then returns before stepping the kernel for that chunk.
                    IA = 0 == iStatus ? IA : true;
                    if (iStatus != 0)
                    {
                        LogUtil.Log.ErrorFormat("加载语音失败!");
                    }
                    LogUtil.Log.DebugFormat("append audio result:0x{0:x}", iStatus);
                }
                else
                {
                    iStatus = AppendAudio(iBuffer);
                    IA = 0 == iStatus ? IA : true;
                    LogUtil.Log.DebugFormat("append audio result:0x{0:x}", iStatus);
                    iStatus = EndAudio();
                    LogUtil.Log.DebugFormat("AietEndAudio - 通知引擎数据加载结束: iStatus = 0x{0:x}", iStatus);
                    IA = 0 == iStatus ? IA : true;
                }
                if (IA) return;
                Int64 uStatus = 0;
                // Steps until one of the listed stopping statuses arrives. Zero, volume warnings
                // and speech start or stop keep looping silently; any other status is logged as
                // unexpected and stepping goes on.
                while (true)
                {
                    uStatus = RunStep() & 0x00000000FFFFFFFFL;
                    if (uStatus == StatusCode.G_NORMAL_MSG_ID || uStatus == StatusCode.G_ET_ERR_TIMEOUT ||
                        uStatus == 2147483651L ||
                        uStatus == StatusCode.G_ET_ERR_RATE || uStatus == StatusCode.G_ET_MEM_ERR || uStatus == ConstVar.AiETPErr_Done)
                    {
                        break;
                    }
                    if (uStatus != 0 && uStatus != ConstVar.AiETPErr_HighVoice && uStatus != ConstVar.AiETPErr_LowVoice && uStatus != ConstVar.AiETPErr_StartSpeaking && uStatus != ConstVar.AiETPErr_StopSpeaking)
                    {
                        LogUtil.Log.ErrorFormat("AietRunStep - 跟读音-异常结果: iStatus = 0x{0:x}", uStatus);
                    }
                }
                // A normal message or a timeout moves on to the next chunk. A memory error ends
                // the inner loop too but matches none of these checks, so it also moves on to the
                // next chunk.
                if (uStatus == StatusCode.G_NORMAL_MSG_ID || uStatus == StatusCode.G_ET_ERR_TIMEOUT)
                {
                    continue;
                }
                if (uStatus == 2147483651L)
                {
                    //大段跟读:如果 拒识
                    return;
                }
                // On done or rate status the overall score at the default paper level is read and
                // logged, and the method returns without feeding any remaining chunks.
                if (uStatus == ConstVar.AiETPErr_Done ||
                    uStatus == StatusCode.G_ET_ERR_RATE)
                {
                    tagPaperLevel oReadLevel = tagPaperLevel.Default();
                    tagScore oScore = new tagScore();
                    uStatus = SimpleAiETDllimport.GetAllScore(ref oReadLevel, ref oScore);
                    LogUtil.Log.DebugFormat("GetAllScore ret 0x{0:x},score:{1}", uStatus, oScore);
                    return;
                }
            }
        }
        #endregion

        /// <summary>
        /// 回调函数
        /// </summary>
        /// <param name="pUser"></param>
        /// <param name="hObj"></param>
        /// <param name="uMsg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        private unsafe int MsgProc(IntPtr pUser, IntPtr hObj, int uMsg, int wParam, IntPtr lParam)
        {
            switch (uMsg)
            {
                case (int)MessageDefine.AiET_MSG_GET_PITCH:
                    {
                        // With wParam 0, lParam carries the pitch value itself rather than a
                        // pointer to it.
                        if (wParam == 0)
                        {
                            Int32 pitch = (Int32)lParam;
                            if (isUserPitch)
                                pitchResult.UserPitch.Add(pitch);
                            else
                            {
                                pitchResult.StdPitch.Add(pitch);
                            }
                        }
                        else if (wParam == 1)
                        {
                            // With wParam 1, lParam points to a tagBoundInfo structure in kernel
                            // memory, which is copied into a managed value before being stored.
                            IntPtr indexOfBound = lParam;
                            tagBoundInfo boundInfo = (tagBoundInfo)Marshal.PtrToStructure(indexOfBound, typeof(tagBoundInfo));
                            if (isUserPitch)
                                pitchResult.UserBounds.Add(boundInfo);
                            else
                                pitchResult.StdBounds.Add(boundInfo);
                            LogUtil.Log.DebugFormat("MsgProc:获取到一个单词切分结果: begpos:{0},endpos:{1},dpresult:{2},phoneIndex:{3},senIndex:{4},syllable:{5},wordindex:{6},status:{7}",
                                boundInfo.nBegPos, boundInfo.nEndPos, boundInfo.nDPResult, boundInfo.tDataLevel.nPhoneIndex, boundInfo.tDataLevel.nSentIndex, boundInfo.tDataLevel.nSyllableIndex,
                                boundInfo.tDataLevel.nWordIndex, boundInfo.nDPResult);
                        }
                    }
                    break;
                case (int)MessageDefine.AiET_MSG_TRACK:
                    // wParam gives the number of entries, and lParam points to that many
                    // tagTrackInfo structures stored back to back; each is copied and only logged.
                    tagTrackInfo[] trackInfo = new tagTrackInfo[wParam];
                    for (int i = 0; i < wParam; ++i)
                    {
                        trackInfo[i] = (tagTrackInfo)Marshal.PtrToStructure((IntPtr)((int)lParam + i * sizeof(tagTrackInfo)), typeof(tagTrackInfo));
                        LogUtil.Log.DebugFormat("trackinfo wordIndex:{0},readstatu:{1}", trackInfo[i].nWordIndex, trackInfo[i].eReadStatus.ToString());
                    }
                    break;
                case (int)MessageDefine.AiET_MSG_REC:
                    // Recognition messages are only logged, and only in the align and
                    // common-command modes.
                    if ((int)FunctionStyle.AiET_SERVICEMODE_ALIGN == this.kernelParam.nFunctionStyle)
                    {
                        LogUtil.Log.Debug("MsgProc:AiET_MSG_REC");
                    }
                    else if ((int)FunctionStyle.AiET_SERVICEMODE_COMMON_CMD_REC == this.kernelParam.nFunctionStyle)
                    {
                        LogUtil.Log.Debug("MsgProc:FUZZY_CMD_REC");
                    }
                    break;
                // The evaluation message sends pitchResult with everything gathered so far, from
                // both the template pass and the user's speech.
                case (int)MessageDefine.AiET_MSG_EVA:
                    //获取到啦评测的结果
                    LogUtil.Log.Debug("MsgProc:AiET_MSG_EVA");
                    this.RaisePitchResult();
                    break;
                case (int)MessageDefine.AiET_MSG_GET_WAV:
                    break;
                case (int)MessageDefine.AiET_MSG_VAD:
                    LogUtil.Log.Debug("MsgProc:MSG_VAD");
                    // VAD codes 1 to 3 raise a VAD event with code 0 and then stop input through
                    // OnStop; other codes are only logged.
                    switch (wParam)
                    {
                        case 1:
                        case 2:
                        case 3:
                            {
                                LogUtil.Log.DebugFormat("MsgProc:MSG_VAD");
                                this.RaiseResult(EventType.VAD, 0, "Response Time out or Speaking OverTime");
                                this.OnStop();
                            }
                            break;
                        default:
                            LogUtil.Log.Debug("MsgProc:MSG_VAD  begin.");
                            break;
                    }
                    break;
                case (int)MessageDefine.AiET_MSG_EVENT:
                    break;
            }
            return 0;
        }

        #region 针对评测结果数据的后处理
        /// <summary>
        /// Raises one EvalResult event holding the overall score plus per-word scores, with a bonus
        /// on words the kernel did not mark as errors. Returns at once when nobody subscribes, so
        /// no native score call is made in that case.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void GetResultOfReadWord()
        {
            if (null == this.EvalResulted)
            {
                return;
            }
            try
            {
                int wordCount = 0;
                long errCode = 0;
                //分别显示全局分和单字分
                //4.1显示全局成绩和每个单字的发音分
                //依次设置WORD INDEX显示，知道返回内部读取结果异常
                tagPaperLevel oReadLevel = tagPaperLevel.Default();//focus
                EmbdEvalResultArgs resultArgs = new EmbdEvalResultArgs(this.evalID);
                resultArgs.WordScoreList = new List<tagScore>();
                tagScore oScore = new tagScore();
                // The first call reads the overall score at the default level. Its status also
                // gates the word loop, so if it fails the word list stays empty.
                errCode = SimpleAiETDllimport.GetAllScore(ref oReadLevel, ref oScore);
                resultArgs.AllScore = oScore;
                resultArgs.ErrCode = 0;
                resultArgs.EventType = EventType.EvalResult;
                LogUtil.Log.Info("GetAllScore resulted,all score:" + oScore.ToString());
                // Advances nWordIndex by one before each call, starting from the value Default()
                // gives, and stops at the first nonzero status; only successful reads are added to
                // the list.
                while (errCode == 0)
                {
                    oScore = new tagScore();
                    oReadLevel.nWordIndex++;
                    errCode = SimpleAiETDllimport.GetAllScore(ref oReadLevel, ref oScore);
                    if (errCode == 0)
                    {
                        resultArgs.WordScoreList.Add(oScore);
                        wordCount++;
                    }
                }
                //4.2 统计错的单词,并增加一定的分值
                UInt16 errorWordCount = 0;
                // On a nonzero status the bonus step is skipped and the scores are sent unchanged.
                errCode = SimpleAiETDllimport.GetErrorCount(ref errorWordCount);
                LogUtil.Log.DebugFormat("GetErrorCount ret:{0},errCount:{1}", errCode, errorWordCount);
                if (errCode == 0)
                {
                    byte[] path = new byte[24];
                    byte[] keyword = new byte[24];
                    Array.Clear(path, 0, path.Length);
                    Array.Clear(keyword, 0, keyword.Length);
                    Int16 score = 0;
                    List<int> errIndexList = new List<int>();
                    if (0 != errorWordCount)
                    {
                        for (int j = 0; j < errorWordCount; j++)
                        {
                            tagPaperLevel tLevel = tagPaperLevel.Default();
                            // Each error entry gives the word index of a mispronounced word;
                            // entries that fail to read are skipped, so those words can still get
                            // the bonus.
                            errCode = SimpleAiETDllimport.GetErrorData((Int16)j, ref tLevel, ref score);
                            if (errCode != 0)
                            {
                                LogUtil.Log.Warn("获取 GetErrorData 结果失败");
                                continue;
                            }
                            errIndexList.Add(tLevel.nWordIndex);
                        }
                    }

                    for (int j = 0; j < resultArgs.WordScoreList.Count; j++)
                    {
                        // The list position j is compared with the word indexes returned by
                        // GetErrorData.
                        if (!errIndexList.Contains(j))//如果对应的单字发音正确
                        {
                            tagScore scoreOld = resultArgs.WordScoreList[j];
                            // The cast to Int16 drops the fraction, so 80 becomes 89 (89.4) and 95
                            // becomes 105; nothing caps the new score.
                            double newScore = scoreOld.nOralScore * 1.1 + 1.4;
                            // Builds a replacement value carrying over these six fields, with only
                            // nOralScore changed.
                            resultArgs.WordScoreList[j] = new tagScore()
                            {
                                nOralScore = (Int16)newScore,
                                nCorrectScore = scoreOld.nCorrectScore,
                                nFluencyScore = scoreOld.nFluencyScore,
                                nPitchDtwScore = scoreOld.nPitchDtwScore,
                                nRateDtwScore = scoreOld.nRateDtwScore,
                                nRhythmDtwScore = scoreOld.nRhythmDtwScore
                            };
                        }
                    }
                }

                // Raised even when the error-count or error-data step failed, in which case the
                // scores are sent without the bonus.
                this.EvalResulted(this, resultArgs);
            }
            catch (Exception ex)
            {
                // Any exception becomes an Error event with code 0, raised instead of the result
                // event.
                this.RaiseResult(EventType.Error, 0, "GetResultOfReadWord failed!");
                LogUtil.Log.Warn(ex.Message);
            }
        }

        /// <summary>
        /// 获取句子朗读的评测结果
        /// </summary>
        private void GetResultOfReadSentence()
        {
            //4.1显示全局成绩和每个单字的发音分
            //依次设置WORD INDEX显示，知道返回内部读取结果异常
            tagPaperLevel oReadLevel = tagPaperLevel.Default();//focus
            // The GetAllScore status is not checked, so the score is sent with ErrCode 0 whatever
            // the kernel returned.
            tagScore oScore = new tagScore();
            long errCode = SimpleAiETDllimport.GetAllScore(ref oReadLevel, ref oScore);

            if (null != this.EvalResulted)
            {
                LogUtil.Log.Info("GetAllScore resulted,all score:" + oScore.ToString());
                EmbdEvalResultArgs resultArgs = new EmbdEvalResultArgs(this.evalID);
                resultArgs.AllScore = oScore;
                resultArgs.ErrCode = 0;
                resultArgs.EventType = EventType.EvalResult;
                this.EvalResulted(this, resultArgs);
            }
        }

        /// <summary>
        /// 获取跟读句子的评测结果
        /// </summary>
        private void GetResultOfFollowSentence()
        {
            // Same as the sentence reader: only the overall score is sent, and the kernel's status
            // is not checked.
            tagPaperLevel oReadLevel = tagPaperLevel.Default();//focus
            tagScore oScore = new tagScore();
            long errCode = SimpleAiETDllimport.GetAllScore(ref oReadLevel, ref oScore);
            if (null != this.EvalResulted)
            {
                LogUtil.Log.Info("GetAllScore resulted,all score:" + oScore.ToString());
                EmbdEvalResultArgs resultArgs = new EmbdEvalResultArgs(this.evalID);
                resultArgs.AllScore = oScore;
                resultArgs.ErrCode = 0;
                resultArgs.EventType = EventType.EvalResult;
                this.EvalResulted(this, resultArgs);
            }
        }

        /// <summary>
        /// 获取篇章朗读的评测结果
        /// </summary>
        private void GetResultOfReadChapter()
        {
            // Chapter reading also sends only the overall score, even though bShowChapterSentScore
            // is copied into kernelParam; the kernel's status is not checked.
            tagPaperLevel oReadLevel = tagPaperLevel.Default();//focus
            tagScore oScore = new tagScore();
            long errCode = SimpleAiETDllimport.GetAllScore(ref oReadLevel, ref oScore);
            if (null != this.EvalResulted)
            {
                LogUtil.Log.Info("GetAllScore resulted,all score:" + oScore.ToString());
                EmbdEvalResultArgs resultArgs = new EmbdEvalResultArgs(this.evalID);
                resultArgs.AllScore = oScore;
                resultArgs.ErrCode = 0;
                resultArgs.EventType = EventType.EvalResult;
                this.EvalResulted(this, resultArgs);
            }
        }
        #endregion
    }
}
