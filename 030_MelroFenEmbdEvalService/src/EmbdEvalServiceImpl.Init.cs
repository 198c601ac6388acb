/*
 * Builds and tears down the service's recorder and engine. Init runs under synObj and returns at
 * once after an earlier success, but it can run again after a failure. Dispose calls UnInitialize
 * first, then unhooks and disposes the recorder.
 */
using System;
using MelroFen.Common;
using MelroFen.Speech;

namespace MelroFen.EmbdEvalService
{
    public partial class EmbdEvalServiceImpl
    {
        /// <summary>
        /// Creates the recorder and the embedded engine and wires them: recorded PCM goes to the
        /// engine, the engine's stop and results come back here.
        /// </summary>
        private void Init(object state)
        {
            lock (synObj)
            {
                // Makes repeated Init calls harmless once the engine has started.
                if (isInitSuccess)
                    return;

                try
                {
                    speech = new SpeechDLL();
                    speech.MeterChanged += speech_MeterChanged;
                    speech.RecordDataCallBack += speech_RecordDataCallBack;

                    engine = new MelroFen.AiETEngine.AiETEngine();
                    engine.StopRecord += engine_StopRecord;
                    engine.EvalResulted += engine_EvalResulted;

                    // Success depends only on the engine's own Init with EngineServiceBinPath.
                    isInitSuccess = engine.Init(EngineServiceBinPath);
                }
                catch (Exception ex)
                {
                    // Any exception while building or wiring the objects leaves the service marked
                    // as not initialized, so a later Init tries again.
                    isInitSuccess = false;
                    LogUtil.Log.Error("Init failed!", ex);
                }
            }
        }

        private void speech_RecordDataCallBack(byte[] recordData)
        {
            // Each recorded buffer is handed straight to the engine.
            engine.InputAudioData(recordData);
        }

        public void Dispose()
        {
            UnInitialize();

            // Null when Init never got as far as creating the recorder.
            if (speech != null)
            {
                speech.RecordDataCallBack -= speech_RecordDataCallBack;
                speech.MeterChanged -= speech_MeterChanged;
                speech.Dispose();
            }
        }
    }
}
