/*
 * Drives the speech-evaluation engine through IrisHelper and turns its callbacks into .NET events.
 * StartRecord creates a per-session folder, builds the engine parameter JSON and begins evaluation
 * with MsgCallback. The engine then reports volume, errors and finished results through
 * OnMsgCallback, which parses them and posts EvalResulted or MeterChanging through syncCtx.
 * Session state lives in evalTmpDir, evalId and evalParam; StartRecord overwrites it and Stop
 * clears the id. imiResultArgs keeps the reference pitch and bounds from OnGenPaper so later
 * results carry them. A handler that throws is unsubscribed.
 */
using System.Text;
using MelroFen.Common;
using MelroFen.QISEEngine;
using MelroFen.EngineService.Interface;
using MelroFen.EngineService.Model.EmbdEval;
using MelroFen.EngineService.Model;
using System;
using System.IO;
using Newtonsoft.Json;

namespace MelroFen.EmbdEvalService
{
    public class MspEvalServiceImpl : HostService, IEmbdEvalService
    {
        /// <summary>
        /// These names are joined to the session folder, so each session keeps its own recording,
        /// options and result files.
        /// </summary>
        private const string REC_FILE = "rec.wav";//用于存放原始音频
        private const string EVAL_PARAM = "option.txt";//用于存放用户选项，以json形式保存
        private const string EVAL_RESULT = "result.txt";//用于存放评测结果

        /// <summary>
        /// StartRecord sets this and the result callbacks read it; a new StartRecord changes it for
        /// all later callbacks.
        /// </summary>
        private string evalTmpDir = string.Empty;
        private Guid evalId;
        private EmbdEvalEngineParam evalParam;
        /// <summary>
        /// Holds the standard pitch and bounds that OnEvalResult attaches to every evaluation
        /// result. Until OnGenPaper replaces Pitch, results get the lists of this initial
        /// PitchResult.
        /// </summary>
        private EmbdEvalResultArgs imiResultArgs = new EmbdEvalResultArgs(Guid.Empty)
        {
            EventType = EventType.Pitch,
            Pitch = new PitchResult()
        };

        #region events

        public event EventHandler<ValueChangedArgs> MeterChanging;
        public event EventHandler<EmbdEvalResultArgs> EvalResulted;

        #endregion

        /// <summary>
        /// Each constructor call overwrites this static field. StartRecord on any instance
        /// therefore hands the engine the OnMsgCallback of the most recently constructed instance.
        /// </summary>
        public static IrisEventHandler MsgCallback = null;

        public MspEvalServiceImpl()
        {
            MsgCallback = OnMsgCallback;
  
            Console.WriteLine("MspEvalService constructor call...");
        }

        /// <summary>
        /// Maps the function style to the engine's evaluation category; an unknown style gives an
        /// empty string.
        /// </summary>
        private string GetEvalType(int emdType)
        {
            string evalType = string.Empty;
            if (emdType == (int) EMBD_EVAL_STYLE.Word)
            {
                evalType = "read_word";
            }
            else if (emdType == (int) EMBD_EVAL_STYLE.Sentence)
            {
                evalType = "read_sentence";
            }
            else if (emdType == (int) EMBD_EVAL_STYLE.Paragraph)
            {
                evalType = "read_chapter";
            }
            else if (emdType == (int)EMBD_EVAL_STYLE.ImiSentence)
            {
                evalType = "sentence_imitation"; //模仿句子
            }
            return evalType;
        }

        private string GetRecFile(string evalTmpDir)
        {
            return Path.Combine(evalTmpDir,REC_FILE);
        }

        private string GetEvalOptionFile(string evalTmpDir)
        {
            return Path.Combine(evalTmpDir, EVAL_PARAM);
        }

        private string GetEvalResultFile(string evalTmpDir)
        {
            return Path.Combine(evalTmpDir, EVAL_RESULT);
        }

        private void SaveEvalOption(string evalOptionFile, EmbdEvalEngineParam param)
        {
            File.WriteAllText(evalOptionFile, JsonConvert.SerializeObject(param));
        }

        /// <summary>
        /// Overwrites an existing destination. A failed copy is logged and swallowed, so result
        /// delivery goes on.
        /// </summary>
        private void SafeCopy(string src, string dst)
        {
            try
            {
                File.Copy(src, dst, true);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Warn(ex);
            }
        }
        private void SaveEvalResult(string resultFile, string result)
        {
            File.WriteAllText(resultFile, result);
        }

        #region 评测引擎设置参数

        /// <summary>
        /// Word mode splits the paper on single spaces and writes one trimmed word per line under a
        /// [word] header, so "cat dog" gives [word], cat, dog on three lines. Repeated spaces
        /// produce empty lines. The other known modes pass the text through, and an unknown mode
        /// gives an empty string.
        /// </summary>
        public string GetPaperByEvalType(int emdType, string paper)
        {
            string eval_paper = string.Empty;
            if (emdType == (int)EMBD_EVAL_STYLE.Word)
            {
                var array = paper.Split(' ');
                var sb = new StringBuilder();
                sb.AppendLine("[word]");
                foreach (var word in array)
                {
                    sb.AppendLine(word.Trim());
                }
                eval_paper = sb.ToString();
            }
            else if (emdType == (int)EMBD_EVAL_STYLE.Sentence)
            {
                eval_paper = paper;//单句评测,多行文本，一行一句
            }
            else if (emdType == (int)EMBD_EVAL_STYLE.Paragraph)
            {
                eval_paper = paper;//全文评测，分段符[para],分句符[sentence]
            }
            else if (emdType == (int)EMBD_EVAL_STYLE.ImiSentence)
            {
                eval_paper = paper; //模仿句子
            }
            
            return eval_paper;
        }
        #endregion

        public bool StartRecord(EmbdEvalEngineParam param)
        {
            // The folder is keyed by today's date and the evaluation id and is created if missing;
            // all of the session's files go there.
            evalTmpDir = UserFileCache.GenerateDataDir(DateTime.Now, param.EvalID.ToString());
            evalParam = param;
            evalId = param.EvalID;

            IrisEngineParam irisEngineParam = new IrisEngineParam();
            irisEngineParam.autoRecording = "true";
            irisEngineParam.autoTrack = "true";
            //转速率5.3k，参数 speex-wb;7  转速率8k的，参数 speex-wb;10  转速率16k的，参数 speex-wb;7
            irisEngineParam.evalParams = "sub=see,ssm=1,sst=0,aue=speex-wb;7,auf=audio/L16;rate=16000,vad_speech_tail=2000,snd_id=bbt";
            irisEngineParam.engineCategory = "ets";
            irisEngineParam.evalText =  GetPaperByEvalType(param.nFunctionStyle, param.Paper) ;
            irisEngineParam.evalType = GetEvalType(param.nFunctionStyle);
            irisEngineParam.resultFormat = "complete";
            irisEngineParam.retReqInterval = "200";
            irisEngineParam.retReqTimeout = "10000";
            irisEngineParam.silenceTime = "2000";
            irisEngineParam.trackType = "easy";
            irisEngineParam.vadEnable = "true";
            irisEngineParam.xmlResultType = "entirety";
            // The engine writes the raw recording into the session folder, and OnEvalResult later
            // copies it to param.RecordFile.
            irisEngineParam.recFile = GetRecFile(evalTmpDir);
            irisEngineParam.imiFile = param.TemplateWave;
            Console.WriteLine(JsonConvert.SerializeObject(irisEngineParam));

            // StartRecord reports true only when BeginEvaluate returns 0.
            int ret = IrisHelper.BeginEvaluate(JsonConvert.SerializeObject(irisEngineParam), MsgCallback);
            if (ret != 0)
            {
                LogUtil.Log.Warn(string.Format("BeginEvaluate failed, ret:{0}", ret));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Dispatches engine events by type. RECORD_FINISHED, EVALUATION_STARTED and any unlisted
        /// type are ignored. The handlers parse the data on this call and post delivery through
        /// syncCtx.
        /// </summary>
        private void OnMsgCallback(IrisEventType evt, String data)
        {
            LogUtil.Log.Debug(string.Format("eventtype:{0}, OnMsgCallback :{1}",evt.ToString(),data));
            switch (evt)
            {
                case IrisEventType.RECORD_FINISHED:
                case IrisEventType.EVALUATION_STARTED:
                    break;
                case IrisEventType.RECORD_VOLUME:
                    OnRecordVolume(data);
                    break;
                case IrisEventType.EVALUATION_ERROR:
                    OnError(data);
                    break;
                case IrisEventType.EVALUATION_FINISHED:
                    OnEvalResult(data);
                    break;
            }
        }

        private void OnError(string data)
        {
            //评测错误,不管是跟音频检测的交互错误，还是引擎返回的评测结果错误，都需要转换后透传给外部参数
            //外部需要根据错误号来作出相应的界面提示和处理
            var anyType_errorInfo = new
            {
                errorCode = string.Empty,
                msg = string.Empty,
                type = string.Empty
            }; //replace the string with an object.
            // The error data must be JSON whose errorCode is a numeric string. A missing or
            // non-numeric code makes int.Parse throw before anything is posted.
            var DataJsonObject = JsonConvert.DeserializeAnonymousType(data, anyType_errorInfo);

            var arg = new EmbdEvalResultArgs(evalId);
            arg.EventType = EventType.Error;
            arg.ErrCode = int.Parse(DataJsonObject.errorCode);
            arg.ErrDetail = DataJsonObject.msg;

            // Delivery is posted rather than invoked, so handlers run through syncCtx instead of
            // inside the engine callback.
            syncCtx.Post(delegate
            {
                if (EvalResulted == null)
                    return;
                // Each handler is called on its own, so one that throws is logged and unsubscribed
                // without stopping the rest.
                var handlers = EvalResulted.GetInvocationList();
                foreach (EventHandler<EmbdEvalResultArgs> handler in handlers)
                {
                    try
                    {
                        handler(this, arg);
                    }
                    catch
                    {
                        LogUtil.Log.Warn("Unable to raise event on Client machine, Removing registration!");
                        EvalResulted -= handler;
                    }
                }

            }, null);
        }

        private void OnEvalResult(string data)
        {
            //由于评测结果是以Speex编码的音频解析而来，所以出现第一帧评测结果为空的情况，也可能数据为空，忽略,直接跳出
            var arg = EvalResultConverter.ToEmbdEvalResultArg(data);
            if (arg == null) return;

            // Stamps the current session id, which is Guid.Empty again after Stop.
            arg.EvalID = this.evalId;
            // Attaches the reference pitch and bounds stored by OnGenPaper, so receivers get the
            // user and standard data in one argument.
            arg.Pitch.StdPitch = imiResultArgs.Pitch.StdPitch;
            arg.Pitch.StdBounds = imiResultArgs.Pitch.StdBounds;
            // The session's folder and parameters are read when the result arrives, not when the
            // posted callback runs.
            string tmpDir = evalTmpDir;
            EmbdEvalEngineParam param = evalParam;

            syncCtx.Post(delegate
            {
                if (EvalResulted == null)
                    return;
        
                // Only EvalResult results save audio and XML. ParseImitation returns Pitch, so
                // imitation results are never copied or saved here.
                if (arg.EventType == EventType.EvalResult)
                {
                    arg.GetAdditionalInfo()["HistoryFilePath"] = tmpDir; //结果保存路径传给外部
                    //拷贝录音文件到外部指定的路径
                    SafeCopy(GetRecFile(tmpDir), param.RecordFile);
                    // The raw XML is saved beside the recording, as result.txt in the session
                    // folder.
                    SaveEvalResult(GetEvalResultFile(tmpDir), data);
                }
                var handlers = EvalResulted.GetInvocationList();
                foreach (EventHandler<EmbdEvalResultArgs> handler in handlers)
                {
                    try
                    {
                        handler(this, arg);
                    }
                    catch
                    {
                        LogUtil.Log.Warn("Unable to raise event on Client machine, Removing registration!");
                        EvalResulted -= handler;
                    }
                }

            }, null);

         }

        /// <summary>
        /// Stores the reference pitch in imiResultArgs before posting, so later OnEvalResult calls
        /// pick it up. ParseStdSentence returns Pitch, so the EvalResult branch does not run for its
        /// output.
        /// </summary>
        private void OnGenPaper(string data)
        {
            var arg = GenPaperResultConverter.ToEmbdEvalResultArg(data);
            if (arg == null) return;

            // imiResultArgs.Pitch is replaced here, before posting, so results parsed after this
            // line already carry the new reference.
            arg.EvalID = this.evalId;
            imiResultArgs.EvalID = this.evalId;
            imiResultArgs.Pitch = arg.Pitch;

            syncCtx.Post(delegate
            {
                if (EvalResulted == null)
                    return;
                if (arg.EventType == EventType.EvalResult)
                {
                    // Unlike OnEvalResult, this reads evalTmpDir when the posted delegate runs,
                    // not when the data arrived.
                    arg.GetAdditionalInfo()["HistoryFilePath"] = evalTmpDir; //结果保存路径传给外部
                    SaveEvalResult(GetEvalResultFile(evalTmpDir), data);
                }
                var handlers = EvalResulted.GetInvocationList();
                foreach (EventHandler<EmbdEvalResultArgs> handler in handlers)
                {
                    try
                    {
                        handler(this, arg);
                    }
                    catch
                    {
                        LogUtil.Log.Warn("Unable to raise event on Client machine, Removing registration!");
                        EvalResulted -= handler;
                    }
                }

            }, null);

        }

        private void OnRecordVolume(string data)
        {
            // Empty data is dropped; otherwise the payload is JSON with RecordVolume as a string.
            if (string.IsNullOrEmpty(data))
                return;
            //replace the string with an object.
            var anyType = new
            {
                RecordVolume = string.Empty
            }; 
            var jsonObject = JsonConvert.DeserializeAnonymousType(data, anyType);

            syncCtx.Post(delegate
            {
                if (MeterChanging == null)
                    return;
                var handlers = MeterChanging.GetInvocationList();
                foreach (EventHandler<ValueChangedArgs> handler in handlers)
                {
                    try
                    {
                        // Parsing happens inside each handler's try, so a volume that is not an
                        // integer sends that handler to the catch, which unsubscribes it.
                        var volume = int.Parse(jsonObject.RecordVolume);
                        handler(this, new ValueChangedArgs(volume));
                    }
                    catch
                    {
                        LogUtil.Log.Warn("Unable to raise event on Client machine, Removing registration!");
                        MeterChanging -= handler;
                    }
                }

            }, null);
        }

        /// <summary>
        /// Ends the engine session and clears evalId; results that still arrive afterwards are sent
        /// with an empty id. evalTmpDir and evalParam stay set.
        /// </summary>
        public void Stop()
        {
            IrisHelper.EndEvaluate(0);
            evalId = Guid.Empty;
        }

        /// <summary>
        /// Always reports success, since Initialize has no work to do.
        /// </summary>
        public bool IsInitSuccess
        {
            get
            {
                return true;
            }
        }

        public string EngineServiceBinPath
        {
            get; set;
        }

        public void Initialize(bool isAsync)
        {
            //目前无需初始化步骤
        }

        public void UnInitialize()
        {
            //目前无需反初始化步骤
        }

        #region IDisposable Members
        public void Dispose()
        {
            //目前无需释放
        }
        #endregion
    }
}
