/*
 * Runs speech evaluation end to end against a microphone that replays a WAV file. The constructor
 * writes a 16 kHz, 16-bit mono recording and names it in VIRTUAL_MIC_WAV. Evaluate starts one take
 * and blocks until that take's awaited event or an error arrives, then the tests check the scores,
 * the word bounds and the files written.
 */
using System;
using System.IO;
using System.Threading;
using EngineServiceClient;
using MelroFen.EmbdEvalService;
using MelroFen.EngineService.Interface;
using EngineType = MelroFen.EngineService.Interface.EngineType;
using MelroFen.EngineService.Model.EmbdEval;
using NAudio.Wave;
using Xunit;

namespace EvalService.Tests
{
    /// <summary> The microphone is the virtual sound device's: the WAV named by VIRTUAL_MIC_WAV, then silence. </summary>
    public class EnglishEvalTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "evaltests_" + Guid.NewGuid().ToString("N"));

        public EnglishEvalTests()
        {
            Directory.CreateDirectory(dir);
            string mic = Path.Combine(dir, "mic.wav");
            byte[] pcm = Audio.Bursts(0.3, 0.3);
            using (var w = new WaveFileWriter(mic, new WaveFormat(16000, 16, 1)))
                w.Write(pcm, 0, pcm.Length);
            // Read by the virtual sound device and cleared again in Dispose.
            Environment.SetEnvironmentVariable("VIRTUAL_MIC_WAV", mic);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("VIRTUAL_MIC_WAV", null);
            // A folder still in use is left behind rather than failing the test.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        EmbdEvalResultArgs Evaluate(IEmbdEvalService svc, int style, string paper, EventType until, EmbdEvalServiceEventSink sink = null)
        {
            EmbdEvalResultArgs result = null;
            var done = new ManualResetEventSlim();
            var param = new EmbdEvalEngineParam(Guid.NewGuid()) { nFunctionStyle = style, nVadWaitTimeWord = 1000, Paper = paper, RecordFile = Path.Combine(dir, "user.wav") };
            // Results are matched by EvalID, so events of earlier takes are ignored. An Error
            // event also ends the wait, so a failing engine returns at once instead of timing out.
            EventHandler<EmbdEvalResultArgs> handler = (s, e) => { if (e.EvalID == param.EvalID && (e.EventType == until || e.EventType == EventType.Error)) { result = e; done.Set(); } };
            // When a sink is given, results are expected on the sink's EvalResulted rather than on
            // the service's own.
            if (sink != null) sink.EvalResulted += handler; else svc.EvalResulted += handler;
            // A take that the engine refuses reports its error and is not started.
            Assert.Equal(until != EventType.Error, svc.StartRecord(param));
            // Gives up after 30 s.
            Assert.True(done.Wait(30000), "no result of this take");
            return result;
        }

        /// <summary> As the cards reach it: the engine manager starts the host programs; the one of EmbdEvalSvc serves the
        /// cloud engine, the one of EvalSvc refuses to record without the dongle. </summary>
        [Fact]
        public void CloudEngine_ScoresEachWord_ThroughTheHostProgram()
        {
            // The install path is set to the parent of the test binaries' folder.
            Model.DirectoryStructure.InstallPath = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            IEngineServiceManager mgr = EngineSvcClient.Instance.GetEngine();
            EmbdEvalResultArgs r;
            try
            {
                // Polls every 200 ms, up to 150 times (30 s), until the host program reports the
                // engine ready.
                for (int i = 0; i < 150 && !mgr.IsReady(EngineType.EmbdEval); i++) Thread.Sleep(200);
                r = Evaluate(mgr.EmbdEvalSvc, 3, "cat dog", EventType.EvalResult, mgr.EmbdEvalSvcEventSink);
                bool? started = null;
                // Retries while the call throws, up to 30 s. started stays null only if every
                // attempt throws, and then Assert.False fails.
                for (int i = 0; i < 150 && started == null; i++)
                    try { started = mgr.EvalSvc.StartRecord(new EvalParam { Paper = new byte[3], RecordFile = Path.Combine(dir, "cn.wav") }); }
                    catch (Exception) { Thread.Sleep(200); }
                Assert.False(started);
            }
            finally { mgr.Dispose(); }
            Assert.Equal(2, r.WordScoreList.Count);
            Assert.InRange(r.AllScore.nOralScore, 50, 100);
            Assert.Equal(2, r.Pitch.UserBounds.Count);
            Assert.True(File.Exists(Path.Combine(dir, "user.wav")));
            // The result's additional info names a history folder, which must hold result.txt.
            Assert.True(File.Exists(Path.Combine((string)r.GetAdditionalInfo()["HistoryFilePath"], "result.txt")));
        }

        [Fact]
        public void CloudEngine_ReportsItsErrors()
        {
            var r = Evaluate(new MspEvalServiceImpl(), 5, "cat", EventType.Error);
            // An unsupported style 5 must end as an Error event with ErrCode 10109.
            Assert.Equal(10109, r.ErrCode);
        }

        [Fact]
        public void EmbeddedEngine_ScoresEachWordAndEndsAfterSilence()
        {
            using (var svc = new EmbdEvalServiceImpl())
            {
                // The test requires IsInitSuccess to be true after Initialize(false) before it
                // evaluates anything.
                svc.Initialize(false);
                Assert.True(svc.IsInitSuccess);
                var r = Evaluate(svc, 3, "cat dog", EventType.EvalResult);
                Assert.Equal(2, r.WordScoreList.Count);
                Assert.InRange(r.AllScore.nOralScore, 50, 100);
                Assert.True(File.Exists(Path.Combine(dir, "user.wav")));
                // A take right after it hears only its own audio: its first word starts with the first burst, at 0.3 s.
                Assert.Equal(30, Evaluate(svc, 3, "cat dog", EventType.Pitch).Pitch.UserBounds[0].nBegPos);
            }
        }
    }
}
