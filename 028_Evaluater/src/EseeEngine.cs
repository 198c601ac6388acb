/*
 * Wraps a native speech-evaluation engine, loaded per engine version, in a single evaluation
 * session: create a native instance, begin with a paper, feed audio chunks, finish, then read back
 * a scored result or save a per-user model. Native engine objects and initialization flags are
 * shared across all EseeEngine objects of the same version through static dictionaries, while each
 * object owns one instance handle. Completion is signalled asynchronously: the native engine calls
 * the static OnEvalCallback, which finds a ManualResetEvent keyed by the instance handle's string
 * and sets it, and WaitEvalFinish blocks on that event. The expected order is constructor,
 * CreateEvalInstacne, EvaluateBegin, AudioWrite calls, EvaluateEnd, then GetResult or
 * SaveUserModel, and finally Dispose. When SaveUserData is on, the options, paper, audio and
 * result XML are also written to a per-session cache directory.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Concurrent;
using System.Configuration;
using MelroFen.Common;
using System.Text;
using System.Threading;
using System.Web;

namespace Evaluater
{
    [Serializable]
    public class EseeEngine : OREBase
    {
        #region Variable

        /// <summary>
        /// Not serialized, so after deserialization it is null and the EseeDllImporter property
        /// fetches the shared importer for this engine version again.
        /// </summary>
        [NonSerialized]
        private EseeDllImporter dllImporter = null;

        /// <summary>
        /// One importer per engine version string, shared by every EseeEngine of that version;
        /// filled by GetDllImporter under objLock.
        /// </summary>
        private static ConcurrentDictionary<string, EseeDllImporter> _DllImporter = new ConcurrentDictionary<string,EseeDllImporter>();
        /// <summary>
        /// Completion events keyed by the native instance handle's string form; the static callback
        /// only receives the handle, so this map is how it reaches the waiting session. Entries are
        /// removed in DestroyInstance.
        /// </summary>
        private static ConcurrentDictionary<string, System.Threading.ManualResetEvent> _evalEndEvents = new ConcurrentDictionary<string, ManualResetEvent>();
        /// <summary>
        /// This session's completion event, looked up in EvaluateBegin and reset there before audio
        /// is fed.
        /// </summary>
        private ManualResetEvent evalEndEvent = null;

        /// <summary>
        /// Target for the decoded PCM audio (.wav file) when user data is saved; null when saving
        /// is off or the file could not be created, and AudioWrite then skips writing.
        /// </summary>
        FileStream rawAudioStream = null;
        /// <summary>
        /// Receives the speex bytes exactly as received, only when both SaveUserData and SaveSpeex
        /// are enabled.
        /// </summary>
        FileStream speexAudioStream = null;

        /// <summary>
        /// Created in EvaluateBegin only on the save-user-data path and closed in CleanUp.
        /// </summary>
        [NonSerialized]
        private AudioDecoder audioDecoder = null;
        /// <summary>
        /// Read from the SaveSpeex setting; bool.TryParse leaves it false when the setting is
        /// missing or not a boolean.
        /// </summary>
        private bool saveSpeexData = false;
        /// <summary>
        /// Per-session directory for cached files, set in EvaluateBegin and reused by GetResult to
        /// store the result XML.
        /// </summary>
        private string userCacheFileDir = null;

        /// <summary>
        /// Defaults to true; only a parseable SaveUserData setting overrides it.
        /// </summary>
        private bool saveUserData = true;

        /// <summary>
        /// 是否已经生成结果
        /// </summary>
        private bool evalResultGenerated = false;
        /// <summary>
        /// 评测结束并已经finish过
        /// </summary>
        private bool evalAudioFinished = false;
        /// <summary>
        /// Counts only non-empty chunks appended in AudioWrite; used for logging the first chunk
        /// and the total at the end.
        /// </summary>
        private int evalAudioPiece = 0;
        /// <summary>
        /// Handle of a loaded user model; 0 means no model is loaded. Set by ISELoadUserModel and
        /// cleared in DestroyInstance after unloading.
        /// </summary>
        private int hModelHandle = 0;

        /// <summary>
        /// The delegate passed to native code lives in a static field so it stays reachable for the
        /// life of the process while the engine may still call it.
        /// </summary>
        private static EseeDllImporter.iSECallBack _OnEvalCallback = new EseeDllImporter.iSECallBack(EseeEngine.OnEvalCallback);
        /// <summary>
        /// Engine versions whose native library has been initialized; guarded together with the
        /// importer map by objLock.
        /// </summary>
        private static ConcurrentDictionary<string, bool> _initializedVersions = new ConcurrentDictionary<string, bool>();
        private static object objLock = new object();

        /// <summary>
        /// Chooses the DLL sub-folder in GetEnginePath; true unless IsLocalMode parses to false.
        /// </summary>
        private bool isLocalMode = true;

        /// <summary>
        /// Serializes GetResult, SaveUserModel and StopEval on one session so finishing and reading
        /// the result do not interleave.
        /// </summary>
        private Object userObjLock = new Object();
        #endregion

        #region Interface

        /// <summary>
        /// Reads the four app settings once; the native library is not loaded here but on first use
        /// of the EseeDllImporter property.
        /// </summary>
        public EseeEngine(string engineVersion)
            : base()
        {
            this.EngineVersion = engineVersion;
            bool configValue;
            if (bool.TryParse(ConfigurationManager.AppSettings["SaveUserData"], out configValue))
            {
                this.saveUserData = configValue;
            }
            if (bool.TryParse(ConfigurationManager.AppSettings["IsLocalMode"], out configValue))
            {
                this.isLocalMode = configValue;
            }
            // Unlike the two settings above, these two are written directly by TryParse, so an
            // absent or invalid value resets them to false.
            bool.TryParse(ConfigurationManager.AppSettings["SaveSpeex"], out this.saveSpeexData);
            bool.TryParse(ConfigurationManager.AppSettings["AutoloadUserModel"], out this.enableUserModel);

        }

        /// <summary>
        /// Returns the event registered for an instance handle string, creating and storing a new
        /// unsignaled one only when autoCreate is true; otherwise a missing key yields null. The
        /// callback and WaitEvalFinish pass false so they never create events.
        /// </summary>
        public static ManualResetEvent GetEvalEndEvent(string evalInstance, bool autoCreate)
        {
            ManualResetEvent e = null;
            if (_evalEndEvents.ContainsKey(evalInstance))
            {
                e = _evalEndEvents[evalInstance];
            }
            else
            {
                if (autoCreate)
                {
                    e = new ManualResetEvent(false);
                    _evalEndEvents[evalInstance] = e;
                }
            }
            return e;
        }

        /// <summary>
        /// Builds the DLL path from the application base directory. Example: base "D:\site",
        /// version "v2", IsLocalMode false gives "D:\site\eval\v2\bin\isp\" followed by the DLL
        /// name; in local mode the "isp\" part is empty.
        /// </summary>
        public override string GetEnginePath()
        {
            string baseDir = string.Empty;
            // Outside a web request the domain base directory is used, inside one the setup
            // ApplicationBase.
            if (HttpContext.Current == null)
            {
                baseDir = AppDomain.CurrentDomain.BaseDirectory;
            }
            else
            {
                baseDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            }
            // Ensures the separator so the format string can append "eval\" directly.
            if (!baseDir.EndsWith("\\"))
            {
                baseDir += "\\";
            }
            string modelType = string.Empty;
            if (!this.isLocalMode)
            {
                modelType = "isp\\";
            }
            return string.Format(@"{0}eval\{1}\bin\{2}iFlySE.dll", baseDir, EngineVersion, modelType);
        }

        /// <summary>
        /// Returns the native handle as a string, or an empty string when instance creation fails.
        /// A cached user model is loaded first only when not in user-adapt mode and user models are
        /// enabled, so its handle is ready for binding in EvaluateBegin.
        /// </summary>
        public override string CreateEvalInstacne(string userId)
        {
            if (!this.UserAdaptMode && this.EnableUserModel)
            {
                string modelPath = UserFileCache.GetUserModelFile(userId);
                if (File.Exists(modelPath))
                {
                    // The user id goes to the native loader as ASCII bytes pinned by fixed for the
                    // duration of the call.
                    byte[] modelByte = new byte[userId.Length];
                    modelByte = Encoding.ASCII.GetBytes(userId);
                    unsafe
                    {
                        fixed (byte* idPtr = modelByte)
                        {
                            int ret = this.EseeDllImporter.ISELoadUserModel(modelPath, ref hModelHandle, idPtr, IntPtr.Zero);
                            // A model that fails to load is renamed with an ".Error" suffix, so
                            // the File.Exists check above will not find and retry it on the next
                            // session; rename failures are only logged.
                            if (ret != 0)
                            {
                                LogUtil.Log.Error(string.Format("EseeEngine:CreateEvalInstacne,fail to load user model: {0}.", userId));
                                try
                                {
                                    File.Move(modelPath, modelPath + ".Error");
                                }
                                catch (Exception ex)
                                {
                                    LogUtil.Log.Error(ex);
                                }
                            }
                            else
                            {
                                LogUtil.Log.Warn(string.Format("EseeEngine:CreateEvalInstacne, user model loaded success: {0}.", userId));
                            }
                        }
                    }
                }
            }
            // Instance creation happens whether or not a model was loaded.
            int result = this.CreateInstance();
            if (result != 0)
            {
                LogUtil.Log.Error(string.Format("EseeEngine:CreateEvalInstacne, CreateInstance failed, result: {0}.", result.ToString()));
                return string.Empty;
            }
            return this.EvalInstance.ToString();
        }

        /// <summary>
        /// Resets the per-session flags first so the object can be reused for another evaluation,
        /// then configures and binds before ISEInputBegin. Returns 0 on success or the native error
        /// code, in which case the instance has already been destroyed. File-caching failures never
        /// make this method fail.
        /// </summary>
        public override int EvaluateBegin(EvalOptions evalOptions, byte[] evalPaper)
        {
            LogUtil.Log.Info(string.Format("EseeEngine:EvaluateBegin, begin eval, engine: {0}, eval type: {1}, id: {2}, userfields: {3}", this.EvalOptions.EngineVersion, this.EvalOptions.EvalType, this.EvalOptions.Id, this.EvalOptions.UserFields));
            int nRet = 0;

            evalAudioFinished = false;
            this.evalAudioPiece = 0;
            this.evalResultGenerated = false;

            // Parameters must be set before ISEInputBegin starts the session; SetEnginParams does
            // nothing if there is no instance.
            this.SetEnginParams();
            if (this.hModelHandle != 0)
            {
                // A bind failure is only logged and evaluation continues without the user model.
                nRet = this.EseeDllImporter.ISEBindUserModel(this.EvalInstance, this.hModelHandle, 0);
                if (nRet != 0)
                {
                    LogUtil.Log.Error(string.Format("EseeEngine:CreateEvalInstacne, ISEBindUserModel failed, result: {0}, instance: {1}.", nRet.ToString(), this.EvalInstance));
                }
            }
            // The paper is passed through DES.EncryptBuffer before reaching the engine, while the
            // _py.txt file below stores the bytes as received.
            byte[] paper = MelroFen.Common.DES.EncryptBuffer(evalPaper);
            // Registers the shared static callback; the native engine reports errors, state
            // changes, endpoints and tracking through it.
            nRet = this.EseeDllImporter.ISEInputBegin(this.EvalInstance, paper, paper.Length, _OnEvalCallback, IntPtr.Zero);
            if (nRet != 0)
            {
                this.DestroyInstance();
                LogUtil.Log.Error(string.Format("EseeEngine:EvaluateBegin, ISEInputBegin failed, result: {0}, instance: {1}.", nRet.ToString(), this.EvalInstance));
                return nRet;
            }

            this.evalResult.EvalOptions = evalOptions;
            // The event is created here with autoCreate true and reset so that any earlier signal
            // under the same handle key does not release WaitEvalFinish early.
            this.evalEndEvent = GetEvalEndEvent(this.EvalInstance.ToString(), true);
            this.evalEndEvent.Reset();

            if (this.saveUserData)
            {
                DateTime now = DateTime.Now;
                // In user-adapt mode files go next to the user model file, in a sub-folder named
                // by instance handle and eval type; otherwise UserFileCache builds a dated
                // per-user data directory.
                if (this.UserAdaptMode)
                {
                    this.userCacheFileDir = Path.GetDirectoryName(UserFileCache.GetUserModelFile(evalOptions.Id));
                    this.userCacheFileDir = Path.Combine(this.userCacheFileDir, this.EvalInstance.ToString(), evalOptions.EvalType);
                }
                else
                {
                    this.userCacheFileDir = UserFileCache.GetUserDataDir(evalOptions.Id, now, this.EvalInstance.ToString(), evalOptions.EvalType);
                }
                if (!Directory.Exists(this.userCacheFileDir))
                {
                    Directory.CreateDirectory(this.userCacheFileDir);
                }
                // Options and paper files are written in a separate try so their failure does not
                // stop the audio files from being opened.
                try
                {
                    string evalOptionsFile = Path.Combine(this.userCacheFileDir, this.EvalInstance.ToString() + "_options.txt");
                    File.WriteAllText(evalOptionsFile, evalOptions.ToString(), System.Text.Encoding.UTF8);

                    string evalPaperFile = Path.Combine(this.userCacheFileDir, this.EvalInstance.ToString() + "_py.txt");
                    File.WriteAllBytes(evalPaperFile, evalPaper);
                }
                catch (Exception e)
                {
                    LogUtil.Log.Error(e);
                }
                try
                {
                    string audioFile = Path.Combine(this.userCacheFileDir, this.EvalInstance.ToString() + ".wav");
                    rawAudioStream = new FileStream(audioFile, FileMode.Create);

                    if (this.saveSpeexData)
                    {
                        string audioFile1 = Path.Combine(this.userCacheFileDir, this.EvalInstance.ToString() + "_Ori.spx");

                        speexAudioStream = new FileStream(audioFile1, FileMode.Create);
                    }

                    this.AudioDecoder = new AudioDecoder("");
                }
                catch (Exception e)
                {
                    LogUtil.Log.Error(e);
                    rawAudioStream = null;
                    speexAudioStream = null;
                }
            }
            LogUtil.Log.Info(string.Format("EseeEngine:EvaluateBegin, start sucess, instance: {0}.", this.EvalInstance));
            return 0;
        }

        /// <summary>
        /// 写音频数据
        /// </summary>
        /// <param name="audioData"></param>
        /// <param name="audioFlag"></param>
        /// <param name="dataLength"></param>
        /// <returns></returns>
        public override int AudioWrite(byte[] audioData, int audioFlag, int dataLength)
        {
            // Returns 0 silently once the instance is gone or after finish, so late chunks are
            // dropped rather than reported as errors.
            if (EvalInstance == IntPtr.Zero)
            {
                LogUtil.Log.Info(string.Format("EseeEngine:AudioWrite, eval instance cleared."));
                return 0;
            }

            if (evalAudioFinished)
            {
                LogUtil.Log.Warn(string.Format("EseeEngine:AudioWrite, get audio data after eval END! {0}", evalInstance));
                return 0;
            }

            byte[] rawAudio = null;
            // Speex chunks are saved as received (if enabled), then decoded to PCM; dataLength is
            // replaced by the decoded length so the append and file write use the PCM size.
            if ((audioFlag & (int)EnumAudioFlag.AudioFlagSpeex) != 0)
            {
                try
                {
                    if (saveSpeexData && speexAudioStream != null)
                    {
                        speexAudioStream.Write(audioData, 0, dataLength);
                    }
                    rawAudio = AudioDecoder.DecodeSpeexAudio(audioData, dataLength);
                    dataLength = rawAudio.Length; 
                }
                catch (Exception e)
                {
                    LogUtil.Log.Error(string.Format("EseeEngine:AudioWrite, DecodeSpeexAudio failed, dataLength: {0}, instance: {1}.", dataLength, EvalInstance), e);
                }
            }
            else
            {
                rawAudio = audioData;
            }

            if (rawAudio == null)
            {
                LogUtil.Log.Warn(string.Format("EseeEngine:AudioWrite BAD audio data, instance: {0}.", evalInstance));
                return -1;
            }
            int nRet = 0;
            // Zero-length data is not sent to the engine, not written and not counted, and the
            // method returns 0.
            if (dataLength > 0)
            {
                nRet = EseeDllImporter.ISEInputAppend(EvalInstance, rawAudio, dataLength);
                // A failed append records the code in evalResult.ErrorCode but the chunk is still
                // written to the file and counted; the code is returned to the caller.
                if (nRet != 0)
                {
                    evalResult.ErrorCode = nRet;
                    LogUtil.Log.Error(string.Format("EseeEngine:AudioWrite failed, result: {0}, instance: {1}.", nRet, EvalInstance));
                }

                if (rawAudioStream != null)
                {
                    rawAudioStream.Write(rawAudio, 0, dataLength);
                }

                evalAudioPiece++;
                if (evalAudioPiece == 1)
                {
                    LogUtil.Log.Info(string.Format("EseeEngine:AudioWrite, got first audio, instance: {0}.", EvalInstance));
                }
            }

            return nRet;
        }

        /// <summary>
        /// 录音结束，需要反注册
        /// </summary>
        public override void EvaluateEnd()
        {
            // Finishes native input first, then closes the cache files and decoder; the instance
            // stays alive for GetResult unless StopEval destroyed it after a failure.
            this.StopEval();
            CleanUp();
            LogUtil.Log.Info(string.Format("EseeEngine:EvaluateEnd, end sucess, total pieces: {0}, instance: {1}.", this.evalAudioPiece, this.EvalInstance));
        }

        /// <summary>
        /// 获取结果，需要有反注册过程
        /// </summary>
        /// <returns></returns>
        public override EvaluatingResult GetResult()
        {
            // Returns the stored result when the instance is already gone or the result was
            // produced earlier, so repeated calls are cheap. Otherwise it waits for completion,
            // reads scores and XML, parses them into evalResult and always destroys the instance
            // in the finally block.
            lock (this.userObjLock)
            {
                if (EvalInstance == IntPtr.Zero)
                {
                    LogUtil.Log.Warn(string.Format("EseeEngine:GetResult, eval instance cleared."));
                    return this.evalResult;
                }

                if (evalResultGenerated)
                {
                    return this.evalResult;
                }

                // WaitEvalFinish may call StopEval, which locks userObjLock again; C# locks are
                // reentrant on the same thread, so this does not block.
                WaitEvalFinish();

                LogUtil.Log.Info(string.Format("EseeEngine:GetResult, now get result: {0}.", this.EvalInstance.ToString()));

                int netRet = 0;

                // Returning here, outside the try/finally, leaves the native instance alive; in
                // user-adapt mode SaveUserModel is the call that uses and then destroys it.
                if (this.UserAdaptMode)
                {
                    LogUtil.Log.Info(string.Format("EseeEngine:GetResult, user adaption mode, return."));
                    return new EvaluatingResult();
                }

                try
                {
                    netRet = InnerGetResult();
                    evalResult.ErrorCode = netRet;
                    // The native code is stored in ErrorCode in every case; only 0x80000000
                    // (compared as unsigned) and 28673 stop processing, any other code still goes
                    // on to fetch and parse XML.
                    if (unchecked((uint)netRet) == 0x80000000 || netRet == 28673)
                    {
                        LogUtil.Log.Error(string.Format("EseeEngine:GetResult failed, result: {0}", netRet));
                        return this.evalResult;
                    }

                    // Fills resultXML from the engine; if that call fails the field keeps its
                    // previous content.
                    ServiceGetResultXml(ref this.resultXML);

                    EvalResultParser resParser = new EvalResultParser();
                    resParser.ParseEvalResult(this.evalResult, ref this.resultXML);

                    // Set before caching so a cache write failure does not force another
                    // evaluation on the next call.
                    evalResultGenerated = true;
                    #region 缓存结果
                    if (this.saveUserData && Directory.Exists(this.userCacheFileDir))
                    {

                        try
                        {
                            string resultXmlFile = Path.Combine(this.userCacheFileDir, this.EvalInstance.ToString() + ".xml");
                            File.WriteAllText(resultXmlFile, resultXML, System.Text.Encoding.UTF8);
                        }
                        catch (Exception e)
                        {
                            LogUtil.Log.Error(e);
                        }
                        // Lets the caller find the cached session files through the result's
                        // additional info.
                        this.evalResult.GetAdditionalInfo()["HistoryFilePath"] = this.userCacheFileDir;
                    }
                    #endregion
                }
                finally
                {
                    this.DestroyInstance();
                }
                return evalResult;
            }
        }
        /// <summary>
        /// Filled only by GetResult; GetResultXml returns an empty string until then.
        /// </summary>
        private string resultXML = string.Empty;
        private EvaluatingResult evalResult = new EvaluatingResult();
        public override string GetResultXml()
        {
            return this.resultXML;
        }

        /// <summary>
        /// Saves the adapted model for EvalOptions.Id to the path from UserFileCache, creating its
        /// directory if needed. Returns 0 when there is no instance, otherwise the native save
        /// code; the instance is destroyed afterwards even if saving throws.
        /// </summary>
        public override int SaveUserModel()
        {
            int nRet = 0;
            lock (this.userObjLock)
            {
                if (EvalInstance == IntPtr.Zero)
                {
                    LogUtil.Log.Warn(string.Format("EseeEngine:SaveUserModel, eval instance cleared."));
                    return 0;
                }

                WaitEvalFinish();

                LogUtil.Log.Info(string.Format("EseeEngine:SaveUserModel, now save user model: {0}.", this.EvalOptions.Id));

                nRet = 0;
                try
                {
                    string userId = this.EvalOptions.Id;
                    string userModelPath = UserFileCache.GetUserModelFile(userId);
                    string userModelDir = Path.GetDirectoryName(userModelPath);
                    if (!Directory.Exists(userModelDir))
                    {
                        Directory.CreateDirectory(userModelDir);
                    }
                    // As in CreateEvalInstacne, the user id is passed as pinned ASCII bytes.
                    byte[] modelByte = new byte[userId.Length];
                    modelByte = Encoding.ASCII.GetBytes(userId);
                    unsafe
                    {
                        fixed (byte* idPtr = modelByte)
                        {
                            nRet = EseeDllImporter.ISESaveUserModel(EvalInstance, userModelPath, idPtr);
                        }
                    }

                    if (nRet != 0)
                    {
                        LogUtil.Log.Error(string.Format("EseeEngine:SaveUserModel, save user model failed, userId: {0}, instance: {1}.", this.EvalOptions.Id, EvalInstance));
                    }
                }
                finally
                {

                    DestroyInstance();
                }
            }
            return nRet;
        }

        /// <summary>
        /// Safe to call after GetResult or SaveUserModel: DestroyInstance is skipped when the
        /// handle is already zero, and CleanUp only closes streams that are still open.
        /// </summary>
        public override void Dispose()
        {
            LogUtil.Log.Info(string.Format("EseeEngine:Dispose, instance: {0}.", EvalInstance));
            if (this.EvalInstance != IntPtr.Zero)
            {
                DestroyInstance();
            }
            CleanUp();
        }

        /// <summary>
        /// Polls evalAudioFinished up to 5 times at 1-second intervals (about 5 seconds at most),
        /// then finishes input itself if EvaluateEnd was not called. It then blocks without a
        /// timeout on the completion event until the callback sets it.
        /// </summary>
        public override void WaitEvalFinish()
        {
            int count = 0;
            while (!evalAudioFinished && count < 5)
            {
                Thread.Sleep(1000);
                count++;
            }
            if (!evalAudioFinished)
            {
                LogUtil.Log.Error(string.Format("EseeEngine:WaitEvalFinish failed, haven't call eval end before get result, audio pieces: {0}, instance: {1}.", evalAudioPiece, EvalInstance));
                StopEval();
            }
            var evtEnd = GetEvalEndEvent(this.EvalInstance.ToString(), false);
            // Without an event there is nothing to wait for, so the instance is destroyed and the
            // method returns immediately.
            if (evtEnd == null)
            {
                LogUtil.Log.Error(string.Format("EseeEngine:WaitEvalFinish failed, cannot find wait event: {0}.", this.EvalInstance.ToString()));
                this.DestroyInstance();
                return;
            }
            evtEnd.WaitOne();
        }

        #endregion

        #region Inner Method

        /// <summary>
        /// Asks the engine for whole-paper scores: all paper-level indices set to -1, unmanaged
        /// buffers for the two structures and a pinned 131072-byte (64 × 1024 × 2) buffer for
        /// returned audio. A non-zero ruleLevel takes precedence over the call's own return code.
        /// </summary>
        private int InnerGetResult()
        {
            int retVal = 0;
            int ruleLevel = 0;
            int userCommand = 0;
            uint audioTotalFrameCount = 0;
            uint audioTotalByteCount = 0;

            tagISEPaperLevel PaperLevel = new tagISEPaperLevel();
            tagISEScoreResult ResultLevel = new tagISEScoreResult();
            PaperLevel.item_index = -1;
            PaperLevel.phone_index = -1;
            PaperLevel.sent_index = -1;
            PaperLevel.syllable_index = -1;
            PaperLevel.word_index = -1;

            var totalAudioGeted = new byte[64 * 1024 * 2];

            IntPtr pPaperLevel;
            IntPtr pResultLevel;
            pPaperLevel = Marshal.AllocHGlobal(Marshal.SizeOf(PaperLevel));
            pResultLevel = Marshal.AllocHGlobal(Marshal.SizeOf(ResultLevel));
            Marshal.StructureToPtr(PaperLevel, pPaperLevel, true);
            Marshal.StructureToPtr(retVal, pResultLevel, true);

            unsafe
            {
                fixed (byte* ptrCompletionAudio = totalAudioGeted)
                {
                    try
                    {
                        retVal = EseeDllImporter.ISEGetResult(evalInstance, pPaperLevel, pResultLevel, ref userCommand, ref ruleLevel, ptrCompletionAudio, ref audioTotalFrameCount, ref audioTotalByteCount);
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(pPaperLevel);
                        Marshal.FreeHGlobal(pResultLevel);
                    }
                }
            }
            if (ruleLevel != 0)
            {
                return ruleLevel;
            }
            return retVal;
        }

        /// <summary>
        /// Runs on the engine's thread for every instance; the session is found only through the
        /// handle string, so events for handles already removed by DestroyInstance are logged and
        /// ignored. Always returns 0.
        /// </summary>
        private static int OnEvalCallback(IntPtr hInst, uint eEventID, uint wParam, uint lParam, IntPtr pUserData)
        {
            LogUtil.Log.Debug(string.Format("OnEvalCallback, eEventID:{1},hInst; {0}, wParam:{2}, lParam:{3}", hInst.ToString(), eEventID, wParam, lParam));

            var evtEnd = GetEvalEndEvent(hInst.ToString(), false);
            if (evtEnd == null)
            {
                LogUtil.Log.Error(string.Format("EseeEngine:OnEvalCallback, cannot find wait event: {0}.", hInst.ToString()));
                return 0;
            }
            switch (eEventID)
            {
                // error
                case ESEEConst.ISE_EVENT_ERROR:
                    // Errors also release the waiter, so GetResult does not block forever when the
                    // engine fails.
                    evtEnd.Set();
                    LogUtil.Log.Warn("ISE_EVENT_ERROR:评测出错");
                    break;
                // warning
                case ESEEConst.ISE_EVENT_WARNING:
                    LogUtil.Log.Warn("ISE_EVENT_WARNING!");
                    break;
                // end
                case ESEEConst.ISE_EVENT_STATE:
                    {
                        // Only state values 5 and 2 signal completion; other state changes are
                        // ignored.
                        if ((wParam == 5) || (wParam == 2))
                        {
                            LogUtil.Log.Info(string.Format("EseeEngine:OnEvalCallback, event set: {0}.", hInst.ToString()));
                            evtEnd.Set();
                        }
                    }
                    break;
                // endpoint
                case ESEEConst.ISE_EVENT_ENDPOINT:
                    {
                        LogUtil.Log.Warn("ISE_EVENT_ENDPOINT");
                        // Endpoint detection is forwarded to the static OREBase.OnVADTimeOut
                        // handler with the instance handle string, when one is attached.
                        if (OnVADTimeOut != null)
                        {
                            OREBase.OnVADTimeOut(hInst.ToString());
                        }
                    }
                    break;
                case ESEEConst.ISE_EVENT_TRACKINFO: // tracking info
                    {
                        // For tracking events wParam carries the address of an ISE_UNIT_INFO
                        // structure, which is copied into managed memory before use.
                        ISE_UNIT_INFO unit = (ISE_UNIT_INFO)Marshal.PtrToStructure((IntPtr)wParam, typeof(ISE_UNIT_INFO));
                        Console.WriteLine("RACKINFO:{0}", unit.ToString());
                        if (OREBase.OnTracking != null)
                        {
                            OREBase.OnTracking(hInst.ToString(), GetTrackingInfo(unit));
                        }
                        break;
                    }
                // slight warning
                case ESEEConst.ISE_EVENT_SLIGHT_WARNING:
                    LogUtil.Log.Debug("ISE_EVENT_SLIGHT_WARNING");
                    break;

                default:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Copies only the unit index and the read status, cast to ReadStatus.
        /// </summary>
        private static TrackingInfo GetTrackingInfo(ISE_UNIT_INFO unit)
        {
            TrackingInfo trakingInfo = new TrackingInfo();
            trakingInfo.Index = unit.unit_index;
            trakingInfo.Status = (ReadStatus)unit.unit_read_status;
            return trakingInfo;
        }

        /// <summary>
        /// Initializes the native library once per engine version; both 0 and 24 are treated as
        /// success and recorded. Returns false on any other code without recording, so a later call
        /// tries again.
        /// </summary>
        protected bool ISEInitialize()
        {
            lock (objLock)
            {
                // Checked inside objLock so two sessions of the same version do not both
                // initialize.
                if (_initializedVersions.ContainsKey(this.EngineVersion))
                {
                    return true;
                }
                // Initialize
                int nRet = this.EseeDllImporter.ISEInitialize(IntPtr.Zero);
                if (nRet == 0 || nRet == 24)
                {
                    _initializedVersions[this.EngineVersion] = true;
                    LogUtil.Log.Info("EseeEngine:ISEInitialize, Initialize success!");
                    return true;
                }
                else
                {
                    LogUtil.Log.Error("EseeEngine:ISEInitialize, Initialize failed, returnValue: " + nRet);
                    return false;
                }
            }
        }

        /// <summary>
        /// Calls the native uninitialize only for versions marked initialized, then clears the flag
        /// so the next ISEInitialize runs the native call again.
        /// </summary>
        protected void ISEUnInitialize()
        {
            lock (objLock)
            {
                if (!_initializedVersions.ContainsKey(this.EngineVersion))
                {
                    return;
                }
                EseeDllImporter.ISEUninitialize();
                bool removed;
                _initializedVersions.TryRemove(this.EngineVersion, out removed);
            }
        }

        /// <summary>
        /// Creates the native instance into evalInstance. Code 17 triggers one initialization and
        /// one retry; code 32 clears the initialized flag via ISEUnInitialize and is returned
        /// without retry. Any non-zero result is logged and returned.
        /// </summary>
        private int CreateInstance()
        {
            // CreateInstance: session
            int nRet = this.EseeDllImporter.ISECreateInstance(ref this.evalInstance, IntPtr.Zero, IntPtr.Zero);
            if (nRet == 17)
            {
                // not initialized yet
                if (ISEInitialize())
                {
                    nRet = this.EseeDllImporter.ISECreateInstance(ref this.evalInstance, IntPtr.Zero, IntPtr.Zero);
                }
            }

            if (nRet == 32)
            {
                ISEUnInitialize();
            }

            if (nRet != 0)
            {
                LogUtil.Log.Error("EseeEngine:CreateInstance failed, result: " + nRet);
            }
            return nRet;
        }

        /// <summary>
        /// In user-adapt mode the category is fixed to speaker_adapt and item_index is 1, 2 or 3 by
        /// eval type (sentence and chapter share 3; other types set none). Otherwise the eval type
        /// itself is the category, auto-tracking options apply only to read_sentence and
        /// read_chapter, and VAD options only when VADTimeOut is positive. Each value's length is
        /// its character count, e.g. VADTimeOut 3000 is sent as "3000" with length 4.
        /// </summary>
        private void SetEnginParams()
        {
            if (this.EvalInstance == IntPtr.Zero)
            {
                return;
            }

            if (this.UserAdaptMode)
            {
                this.EseeDllImporter.ISESetParam(this.EvalInstance, "category", "speaker_adapt", "speaker_adapt".Length);
                switch (this.EvalOptions.EvalType)
                {
                    case "read_syllable":
                        this.EseeDllImporter.ISESetParam(this.EvalInstance, "item_index", "1", "1".Length);
                        break;
                    case "read_word":
                        this.EseeDllImporter.ISESetParam(this.EvalInstance, "item_index", "2", "2".Length);
                        break;
                    case "read_sentence":
                    case "read_chapter":
                        this.EseeDllImporter.ISESetParam(this.EvalInstance, "item_index", "3", "3".Length);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                this.EseeDllImporter.ISESetParam(this.EvalInstance, "category", this.EvalOptions.EvalType, this.EvalOptions.EvalType.Length);
                if (string.Equals(this.EvalOptions.EvalType, "read_sentence") || string.Equals(this.EvalOptions.EvalType, "read_chapter"))
                {
                    if (this.EvalOptions.AutoTracking)
                    {
                        this.EseeDllImporter.ISESetParam(this.EvalInstance, "auto_tracking", "enable", "enable".Length);
                        if (!string.IsNullOrEmpty(this.EvalOptions.TrackType))
                        {
                            this.EseeDllImporter.ISESetParam(this.EvalInstance, "track_type", this.EvalOptions.TrackType, this.EvalOptions.TrackType.Length);
                        }
                        if (!string.IsNullOrEmpty(this.EvalOptions.GarbageRollback))
                        {
                            this.EseeDllImporter.ISESetParam(this.EvalInstance, "garbage_roll_back", this.EvalOptions.GarbageRollback, this.EvalOptions.GarbageRollback.Length);
                        }
                    }
                }
                if (this.EvalOptions.VADTimeOut > 0)
                {
                    this.EseeDllImporter.ISESetParam(this.EvalInstance, "auto_recording", "enable", "enable".Length);
                    this.EseeDllImporter.ISESetParam(this.EvalInstance, "silence_time", this.EvalOptions.VADTimeOut.ToString(), this.EvalOptions.VADTimeOut.ToString().Length);
                }
            }

        }

        /// <summary>
        /// 获取评测结果信息
        /// </summary>
        /// <param name="xmlResult"></param>
        private int ServiceGetResultXml(ref string xmlResult)
        {
            // Queries the size first, then reads that many bytes; on a non-zero code the error is
            // stored in evalResult and xmlResult is left unchanged. Returns the size query's code.
            int nResultSize = 0;
            int ret = this.EseeDllImporter.ISEGetResultXMLSize(this.EvalInstance, ref nResultSize);
            if (ret == 0 && nResultSize > 0)
            {
                byte[] resultBuffer = new byte[nResultSize];
                this.EseeDllImporter.ISEGetResultXML(this.EvalInstance, resultBuffer, nResultSize, IntPtr.Zero);

                // The last three bytes are overwritten with zeros; with a size of 100, indices 97,
                // 98 and 99 are cleared. GetString decodes the whole buffer, so these zeros remain
                // in the string as NUL characters.
                resultBuffer[nResultSize - 1] = 0;
                resultBuffer[nResultSize - 2] = 0;
                resultBuffer[nResultSize - 3] = 0;

                xmlResult = Encoding.UTF8.GetString(resultBuffer);
            }

            if (ret != 0)
            {
                this.evalResult.ErrorCode = ret;
                LogUtil.Log.Error(string.Format("EseeEngine:ServiceGetResultXml failed, result: {0}, instance: {1}", ret, evalInstance));
            }
            return ret;
        }

        private static ArrayList _filterList = null;

        /// <summary>
        /// 课件用户模型中过滤掉的词语列表
        /// </summary>
        /// <returns></returns>
        private static ArrayList GetFilterList()
        {
            // Built on the first call and the same list returned on every later call.
            if (_filterList == null)
            {
                _filterList = new ArrayList();
                _filterList.Add("usual");       //, stopped straight above baggage 
                _filterList.Add("feeling");
                _filterList.Add("stopped");
                _filterList.Add("straight");
                _filterList.Add("above");
                _filterList.Add("baggage");
                _filterList.Add("colleagues");   //, praise taken tv left wonder 
                _filterList.Add("praise");
                _filterList.Add("taken");
                _filterList.Add("tv");
                _filterList.Add("left");
                _filterList.Add("wonder");
                _filterList.Add("regards");  //, walls worms chance london secretary 
                _filterList.Add("walls");
                _filterList.Add("worms");
                _filterList.Add("chance");
                _filterList.Add("london");
                _filterList.Add("secretary");
                _filterList.Add("seeing");  //, splendidly street style forget challenging 
                _filterList.Add("splendidly");
                _filterList.Add("street");
                _filterList.Add("style");
                _filterList.Add("forget");
                _filterList.Add("challenging");
                _filterList.Add("no.");       //, delicate smart treating speak are 
                _filterList.Add("delicate");
                _filterList.Add("smart");
                _filterList.Add("treating");
                _filterList.Add("speak");
                _filterList.Add("are");
                _filterList.Add("all");       //, an i'll hear eyes if 
                _filterList.Add("an");
                _filterList.Add("i'll");
                _filterList.Add("hear");
                _filterList.Add("eyes");
                _filterList.Add("if");
                _filterList.Add("were");      //, may weigh your care the 
                _filterList.Add("may");
                _filterList.Add("weigh");
                _filterList.Add("your");
                _filterList.Add("care");
                _filterList.Add("the");
                _filterList.Add("we");        //, on you in here out 
                _filterList.Add("on");
                _filterList.Add("you");
                _filterList.Add("in");
                _filterList.Add("here");
                _filterList.Add("out");
                _filterList.Add("hear");     //, pull known your for door 
                _filterList.Add("pull");
                _filterList.Add("known");
                _filterList.Add("your");
                _filterList.Add("for");
                _filterList.Add("door");
                _filterList.Add("per");     //, sharp we'll were you'll deal 
                _filterList.Add("sharp");
                _filterList.Add("we'll");
                _filterList.Add("were");
                _filterList.Add("you'll");
                _filterList.Add("deal");
                _filterList.Add("four");    //, can tall care hang rate 
                _filterList.Add("can");
                _filterList.Add("tall");
                _filterList.Add("care");
                _filterList.Add("hang");
                _filterList.Add("rate");
                _filterList.Add("till");   //, cool met should keen watch 
                _filterList.Add("cool");
                _filterList.Add("met");
                _filterList.Add("should");
                _filterList.Add("keen");
                _filterList.Add("watch");
                _filterList.Add("york");   //, call heard suits wrap leg 
                _filterList.Add("call");
                _filterList.Add("heard");
                _filterList.Add("suits");
                _filterList.Add("wrap");
                _filterList.Add("leg");
                _filterList.Add("pop");    //, john shall down wait was 
                _filterList.Add("john");
                _filterList.Add("shall");
                _filterList.Add("down");
                _filterList.Add("wait");
                _filterList.Add("was");
                _filterList.Add("could");   //, fun drop side 
                _filterList.Add("fun");
                _filterList.Add("drop");
                _filterList.Add("side");
            }
            return _filterList;
        }

        /// <summary>
        /// Finishes native input at most once per session; evalAudioFinished is set on every path
        /// through the lock, so later calls return immediately. Code 8206 is only logged as a
        /// warning and keeps the instance, while any other failure records the code and destroys
        /// the instance.
        /// </summary>
        private void StopEval()
        {
            int nRet;

            lock (this.userObjLock)
            {
                if (this.evalAudioFinished)
                {
                    return;
                }

                // With no instance there is nothing to finish, but the flag is still set so
                // WaitEvalFinish stops polling.
                if (this.EvalInstance == IntPtr.Zero)
                {
                    LogUtil.Log.Info(string.Format("EseeEngine:StopEval, eval instance cleared."));
                    this.evalAudioFinished = true;
                    return;
                }
                nRet = EseeDllImporter.ISEInputFinish(this.EvalInstance, IntPtr.Zero);
                if (nRet != 0)
                {
                    if (nRet == 8206)
                    {
                        LogUtil.Log.Warn(string.Format("EseeEngine:StopEval, already called, {0}", this.EvalInstance));
                    }
                    else
                    {
                        this.evalResult.ErrorCode = nRet;
                        LogUtil.Log.Error(string.Format("EseeEngine:StopEval failed, result: {0}, instance: {1}.", nRet, this.EvalInstance));
                        this.DestroyInstance();
                    }
                }
                this.evalAudioFinished = true;
            }
        }

        /// <summary>
        /// Destroys the native instance and unloads any user model, then removes the completion
        /// event in finally, so the map entry goes even if a native call throws. The returned code
        /// is from the last native call made: the unload result when a model was loaded, otherwise
        /// the destroy result.
        /// </summary>
        private int DestroyInstance()
        {
            int nRet = 0;
            try
            {
                if (evalInstance != IntPtr.Zero)
                {
                    nRet = EseeDllImporter.ISEDestroyInstance(ref this.evalInstance);
                    if (nRet != 0)
                    {
                        LogUtil.Log.Error(string.Format("EseeEngine:DestroyInstance, DestroyInstance failed, result: {0}, instance: {1}", nRet, evalInstance));
                    }
                }
                if (hModelHandle != 0)
                {
                    nRet = EseeDllImporter.ISEUnloadUserModel(this.hModelHandle);
                    this.hModelHandle = 0;
                    if (nRet != 0)
                    {
                        LogUtil.Log.Error(string.Format("EseeEngine:DestroyInstance, ISEUnloadUserModel failed, result: {0}, instance: {1}", nRet, evalInstance));
                    }
                    else
                    {
                        LogUtil.Log.Warn(string.Format("EseeEngine:DestroyInstance, ISEUnloadUserModel unloaded, instance: {0}", evalInstance));
                    }
                }
            }
            finally
            {
                if (_evalEndEvents.ContainsKey(EvalInstance.ToString()))
                {
                    ManualResetEvent tmp;
                    _evalEndEvents.TryRemove(EvalInstance.ToString(), out tmp);
                }
            }
            // Zeroing the handle afterwards is what makes GetResult, SaveUserModel, AudioWrite and
            // Dispose treat the session as cleared.
            this.EvalInstance = IntPtr.Zero;

            return nRet;
        }

        /// <summary>
        /// Closes and clears the files and decoder opened in EvaluateBegin; each is checked for
        /// null so repeated calls do nothing.
        /// </summary>
        private void CleanUp()
        {
            if (rawAudioStream != null)
            {
                rawAudioStream.Close();
                rawAudioStream = null;
            }
            if (speexAudioStream != null)
            {
                speexAudioStream.Close();
                speexAudioStream = null;
            }
            if (this.AudioDecoder != null)
            {
                AudioDecoder.Close();
                AudioDecoder = null;
            }
        }

        #endregion

        /// <summary>
        /// Resolves the shared importer lazily on first use, which also covers the null left by
        /// deserialization.
        /// </summary>
        private EseeDllImporter EseeDllImporter
        {
            get
            {
                if (this.dllImporter == null)
                {
                    this.dllImporter = GetDllImporter();
                }
                return this.dllImporter;
            }
            set
            {
                this.dllImporter = value;
            }
        }

        /// <summary>
        /// Double-checked lookup: a lock-free read first, then a second check under objLock before
        /// loading. A new importer is assigned to the field before ISEInitialize runs, so
        /// ISEInitialize's use of the property finds it and does not recurse; the nested objLock is
        /// reentrant.
        /// </summary>
        private EseeDllImporter GetDllImporter()
        {
            if (_DllImporter.ContainsKey(this.EngineVersion))
            {
                dllImporter = _DllImporter[this.EngineVersion];
            }
            else
            {
                lock (objLock)
                {
                    if (_DllImporter.ContainsKey(this.EngineVersion))
                    {
                        dllImporter = _DllImporter[this.EngineVersion];
                    }
                    else
                    {
                        // Loads the DLL from GetEnginePath, initializes it and only then publishes
                        // it in the map for other sessions.
                        this.dllImporter = new EseeDllImporter(this.GetEnginePath());
                        ISEInitialize();
                        _DllImporter[this.EngineVersion] = this.dllImporter;
                    }
                }
            }
            return dllImporter;
        }

        /// <summary>
        /// Plain accessor over the non-serialized decoder field, used by EvaluateBegin, AudioWrite
        /// and CleanUp.
        /// </summary>
        private AudioDecoder AudioDecoder
        {
            get
            {
                return audioDecoder;
            }
            set
            {
                audioDecoder = value;
            }
        }
    }
}
