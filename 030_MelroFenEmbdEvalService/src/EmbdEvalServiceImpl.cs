/*
 * Records speech for an embedded evaluation engine, keeps each run's files in its own data
 * directory, and passes engine and meter events to subscribers through syncCtx. Initialize must
 * run before StartRecord. StartRecord writes the run's options as JSON to option.txt, keeps the
 * directory and parameters in shared fields, starts the engine and records to rec.wav. When the
 * engine asks recording to stop, the recording's energy is adjusted. On an EvalResult event,
 * rec.wav is copied to the caller's RecordFile and the result is written as JSON to result.txt.
 * Any subscriber whose handler throws is removed.
 */
using System;
using System.IO;
using MelroFen.AiETEngine;
using MelroFen.Speech;
using System.Threading;
using MelroFen.EngineService.Interface;
using MelroFen.EngineService.Model;
using MelroFen.EngineService.Model.EmbdEval;
using Newtonsoft.Json;
using MelroFen.Common;

namespace MelroFen.EmbdEvalService
{
    public partial class EmbdEvalServiceImpl : HostService, IEmbdEvalService
    {
        /// <summary>
        /// Raised on syncCtx with each meter value from speech.
        /// </summary>
        public event EventHandler<ValueChangedArgs> MeterChanging;

        /// <summary>
        /// File names inside each evaluation's data directory, built by the Get*File helpers.
        /// </summary>
        private const string REC_FILE = "rec.wav";
        private const string EVAL_PARAM = "option.txt";
        private const string EVAL_RESULT = "result.txt";

        private object synObj = new object();
        /// <summary>
        /// Directory of the latest StartRecord call; empty until then, and replaced by each new
        /// call.
        /// </summary>
        private string evalTmpDir=string.Empty;

        private bool isInitSuccess = false;
        public bool IsInitSuccess
        {
            get { return isInitSuccess; }
        }

        public event EventHandler<EmbdEvalResultArgs> EvalResulted;

        private string _engineServiceBinPaht = string.Empty;


        #region IEvalService Members

        /// <summary>
        /// Returns at once after a successful init. With isAsync, Init runs on a pool thread and
        /// this call returns before it finishes.
        /// </summary>
        public void Initialize(bool isAsync)
        {
            if (isInitSuccess)
            {
                return;
            }

            LogUtil.Log.Debug("EmbdEval Engine Initializing...");

            if (isAsync)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(Init));
            }
            else
            {
                Init(null);
            }
        }

        private ISpeech speech;
        private IAiETEngine engine;
        private EmbdEvalEngineParam evalParam;

        /// <summary>
        /// Calls each subscriber on its own, so one that throws does not stop the rest; each gets a
        /// new ValueChangedArgs carrying e.Value.
        /// </summary>
        private void speech_MeterChanged(object sender, ProcValueChangedArgs e)
        {            
            syncCtx.Post((obj) =>
            {
                if (MeterChanging == null)
                {
                    return; 
                }

                Delegate[] handlers = MeterChanging.GetInvocationList();

                foreach (Delegate del in handlers)
                {
                    EventHandler<ValueChangedArgs> handler = (EventHandler<ValueChangedArgs>)del;
                    try
                    {
                        handler(this, new ValueChangedArgs(e.Value));
                    }
                    catch
                    {
                        LogUtil.Log.Warn("Unable to raise event on Client machine, Removing registration!");
                        // Unsubscribing inside the loop is fine, since the loop walks the array
                        // copied by GetInvocationList.
                        MeterChanging -=  handler;
                    }
                }
            }, null);
        }

        /// <summary>
        /// Stops the recording first; the energy of rec.wav is adjusted only after a StartRecord
        /// has set evalParam. Errors are logged, not rethrown.
        /// </summary>
        private void engine_StopRecord(object sender, EventArgs e)
        {
            try
            {
                speech.Stop();
                if (evalParam != null)
                {
                    WavEnergy.AdjustEnergy(this.GetRecFile(evalTmpDir));
                }
            }
            catch (Exception ex) { LogUtil.Log.Warn(ex); }
        }

        private void engine_EvalResulted(object sender, EmbdEvalResultArgs e)
        {            
            // evalTmpDir and evalParam are read when the engine raises the event, not when the
            // posted callback runs.
            string tmpDir = evalTmpDir;
            EmbdEvalEngineParam param = evalParam;
            syncCtx.Post((obj) =>
            {
                if (EvalResulted == null)
                {
                    return;
                }

                // Only EvalResult copies the recording and writes result.txt; other event
                // types go straight to the handlers.
                if (e.EventType == EventType.EvalResult)
                {
                    // Lets subscribers find the run's directory with rec.wav, option.txt and
                    // result.txt.
                    e.GetAdditionalInfo()["HistoryFilePath"] = tmpDir;
                    // Copy errors are logged and swallowed, so result.txt is still written and
                    // handlers still run.
                    SafeCopy(this.GetRecFile(tmpDir), param.RecordFile);
                    SaveEvalResult(this.GetEvalResultFile(tmpDir), e);
                }

                Delegate[] handlers = EvalResulted.GetInvocationList();

                foreach (Delegate del in handlers)
                {
                    EventHandler<EmbdEvalResultArgs> handler = (EventHandler<EmbdEvalResultArgs>)del;
                    try
                    {
                        handler(this, e);
                    }
                    catch
                    {
                        LogUtil.Log.Warn("Unable to raise event on Client machine, Removing registration!");
                        EvalResulted -=  handler;
                    }

                }
            }, null);
        }

        public void UnInitialize()
        {
            if (engine != null)
            {
                engine.UnInit();
            }
        }

        /// <summary>
        /// Writes option.txt before any check, so it exists even when recording fails. Any current
        /// recording is stopped before the engine starts, and recording begins only if engine.Start
        /// accepts the parameters. Returns false if rec.wav can't be written, the engine refuses,
        /// or an exception is thrown. For example, EvalID 42 gives the directory from
        /// GenerateDataDir(now, "42") and records to that directory's rec.wav.
        /// </summary>
        public bool StartRecord(EmbdEvalEngineParam param)
        {
            evalTmpDir = UserFileCache.GenerateDataDir(DateTime.Now, param.EvalID.ToString());
            string recfile = this.GetRecFile(evalTmpDir);
            string paramFile = this.GetEvalOptionFile(evalTmpDir);
            SaveEvalOption(paramFile, param);

            evalParam = param;

            LogUtil.Log.Debug("EmbdEvalService start record...");
            speech.Stop();
            try
            {
                if (!FileHelper.CanWrite(recfile))
                {
                    LogUtil.Log.ErrorFormat("{0} can not write! record failed!", recfile);
                    return false;
                }
                
                if (engine.Start(param))
                {
                    speech.Record(SpeechFileFormat.SFFT_1616, recfile, 2000);
                    return true;
                }
            }
            catch(Exception ex)
            {
                LogUtil.Log.Error("start record exception:{0}",ex);
            }

            return false;
        }

        /// <summary>
        /// Stops speech capture before the engine.
        /// </summary>
        public void Stop()
        {
            speech.Stop();
            engine.Stop();
        }
        #endregion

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
        /// Takes the directory as an argument so event handlers can pass their own copy instead of
        /// the field.
        /// </summary>
        private string GetRecFile(string evalTmpDir)
        {
            return Path.Combine(evalTmpDir, REC_FILE);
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

        private void SaveEvalResult(string resultFile, EmbdEvalResultArgs result)
        {
            File.WriteAllText(resultFile, JsonConvert.SerializeObject(result));
        }

        /// <summary>
        /// Overwrites dst if it exists.
        /// </summary>
        private void SafeCopy(string src, string dst)
        {
            try
            {
                File.Copy(src, dst, true);
            }
            catch (Exception e)
            {
                LogUtil.Log.Warn(e);
            }
        }
    }
}
