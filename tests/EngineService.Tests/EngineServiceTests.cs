/*
 * These are integration tests for the TTS engine service. They start the engine manager against
 * the test output folder, which holds the host executable and its engines, and wait for the TTS
 * engine to report ready. They then exercise synthesis, the cache, playback events, pinyin
 * spelling and recovery after the host process is killed. Three of the five tests end in Stop,
 * which expects exactly one host and waits for it to exit. Parallel runs are disabled for the
 * assembly because the tests share the host process, the engine folder's cache and a static
 * install path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CALLANIX.Model;
using EngineServiceClient;
using MelroFen.Common;
using MelroFen.EngineService;
using MelroFen.EngineService.Interface;
using MelroFen.EngineService.Model;
using MelroFen.TTSEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EngineService.Tests
{
    public class EngineServiceTests
    {
        // The test output is the engine folder: the manager, MelroFen.TTSHost.exe and its engines.
        static readonly string EngineDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');

        /// <summary>
        /// Polls every 200 ms until the condition holds or the time runs out. The first check runs
        /// at once, so a 30000 ms wait makes about 150 checks before it returns false.
        /// </summary>
        static bool WaitFor(Func<bool> condition, int ms)
        {
            for (var sw = Stopwatch.StartNew(); sw.ElapsedMilliseconds < ms; Thread.Sleep(200))
                if (condition()) return true;
            return false;
        }

        static Process[] Hosts() => CommonFunction.FindProcess("MelroFen.TTSHost");

        static EngineServiceManager StartManager()
        {
            // The binary path has to be set before ConnectService, and Ready is requested only
            // after connecting. The 30 s wait covers starting the host and loading its engine.
            var mgr = new EngineServiceManager { EngineServiceBinPath = EngineDir };
            mgr.ConnectService(true);
            mgr.Ready(EngineType.TTS);
            Assert.True(WaitFor(() => mgr.IsReady(EngineType.TTS), 30000));
            return mgr;
        }

        // Stops the heartbeat; the host must leave on its own.
        static void Stop(IEngineServiceManager mgr)
        {
            // Single throws when there are no hosts or more than one. A host leaking from an
            // earlier test therefore fails this one before dispose.
            Process host = Hosts().Single();
            mgr.Dispose();
            Assert.True(host.WaitForExit(15000));
        }

        /// <summary>
        /// Each call gives a new unique path in the temp folder. These files are not deleted by the
        /// tests.
        /// </summary>
        static string TempWav() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");

        [Fact]
        public void GetEngine_StartsTtsHost_WhichLeavesWhenClientStops()
        {
            Model.DirectoryStructure.InstallPath = Path.GetDirectoryName(EngineDir);
            IEngineServiceManager mgr = EngineSvcClient.Instance.GetEngine();

            Assert.True(WaitFor(() => mgr.IsReady(EngineType.TTS), 30000));
            Assert.False(mgr.CheckDongleExist());
            Stop(mgr);
        }

        [Fact]
        public void TTSService_SynthesisesCachesAndPlaysThroughHost()
        {
            EngineServiceManager mgr = StartManager();
            // The tick count makes the text new on every run, so the first synthesis cannot be
            // answered from the cache.
            string text = "你好。Hello world " + DateTime.Now.Ticks + "!";
            var p = new SynthParams { SynthText = text, AudioPath = TempWav(), Speed = WordSpeed.Medium };
            TTSSentences sens = mgr.TTSSvc.SynthText(p);

            // "你好。" is three characters, so Substring(3) is the rest, "Hello world <ticks>!". The
            // text is expected to split into exactly these two sentences.
            Assert.Equal(new[] { "你好。", text.Substring(3) }, sens.Sentences.Select(s => s.Text));
            Assert.True(sens.Sentences[0].ET > 0 && sens.Sentences[1].ST >= sens.Sentences[0].ET);
            byte[] wav = File.ReadAllBytes(p.AudioPath);
            // In a standard 44-byte RIFF header, bytes 24 to 27 hold the sample rate, which must
            // be 16000 Hz.
            Assert.Equal(16000, BitConverter.ToInt32(wav, 24));
            // 32000 bytes per second is 16000 samples of 2 bytes each. A second sentence ending at
            // 2.5 s, for example, needs at least 80000 data bytes after the header.
            Assert.True(wav.Length - 44 >= sens.Sentences[1].ET * 32000);

            // The same text again comes from the cache: no new entry, the same sound.
            int entries = Directory.GetFiles(Path.Combine(EngineDir, "ttscache")).Length;
            var again = new SynthParams { SynthText = text, AudioPath = TempWav(), Speed = WordSpeed.Medium };
            Assert.Equal(2, mgr.TTSSvc.SynthText(again).Sentences.Count);
            Assert.Equal(entries, Directory.GetFiles(Path.Combine(EngineDir, "ttscache")).Length);
            Assert.Equal(wav, File.ReadAllBytes(again.AudioPath));

            // Text2Speech plays it: progress, pause/resume and end reach the client's sink.
            var progress = new ManualResetEventSlim(); var paused = new ManualResetEventSlim(); var ended = new ManualResetEventSlim();
            mgr.TTSSvcEventSink.Processing += (s, e) => progress.Set();
            mgr.TTSSvcEventSink.Paused += (s, e) => paused.Set();
            mgr.TTSSvcEventSink.PlayEnded += (s, e) => ended.Set();
            SynthErrorArgs error;
            Assert.True(mgr.TTSSvc.Text2Speech(p, out error));
            Assert.True(progress.Wait(10000));
            mgr.TTSSvc.Pause();
            // Pause and Resume are called back to back. The Paused event may arrive after Resume,
            // so the wait comes afterwards and gives it up to 10 s.
            mgr.TTSSvc.Resume();
            Assert.True(paused.Wait(10000));
            mgr.TTSSvc.Stop();
            Assert.True(ended.Wait(10000));

            // Spelling joins pinyin/<vowel>.wav and pinyin/<consonant>.wav before the word.
            Directory.CreateDirectory(Path.Combine(EngineDir, "pinyin"));
            string[] parts = { "a", "b", "ba" };
            // Each part is synthesised straight into pinyin/<part>.wav, and its data length
            // without the 44-byte header is recorded.
            long[] lengths = parts.Select(t => { var q = new SynthParams { SynthText = t, AudioPath = Path.Combine(EngineDir, "pinyin", t + ".wav") }; mgr.TTSSvc.SynthText(q); return new FileInfo(q.AudioPath).Length - 44; }).ToArray();
            var spell = new SynthParams { SynthText = "<spell><vowel>a</vowel><consonant>b</consonant><word>ba</word></spell>", IsPinyinSpelling = true, AudioPath = TempWav() };
            Assert.NotNull(mgr.TTSSvc.SynthText(spell));
            // The spelled file must be the three data blocks joined under one header. With data
            // lengths of 10000, 12000 and 20000, for example, it would be 42044 bytes.
            Assert.Equal(lengths.Sum() + 44, new FileInfo(spell.AudioPath).Length);
            Stop(mgr);
        }

        [Fact]
        public void Manager_RestartsAndReconnects_WhenHostDies()
        {
            EngineServiceManager mgr = StartManager();
            Process host = Hosts().Single();
            // After the kill, the manager has to start a new host on its own. The differing
            // process id shows that it is not the old one.
            host.Kill();
            Assert.True(host.WaitForExit(5000));

            Assert.True(WaitFor(() => Hosts().Length == 1 && mgr.IsReady(EngineType.TTS), 30000));
            Assert.NotEqual(host.Id, Hosts().Single().Id);
            // A synthesis after the restart checks that the manager reconnected to the new host,
            // not only that a process exists.
            Assert.NotNull(mgr.TTSSvc.SynthText(new SynthParams { SynthText = "again " + DateTime.Now.Ticks, AudioPath = TempWav() }));
            Stop(mgr);
        }

        [Fact]
        public void MSPTTSEngine_SynthesisesOneSessionAfterAnother()
        {
            // The engine is used in-process, with no manager or host. The test checks that a
            // second session works after the first one finishes.
            ITTSEngine engine = new MSPTTSEngine();
            Assert.True(engine.Init(string.Empty));
            foreach (string text in new[] { "你好。", "Hello world!" })
            {
                var p = new SynthParams { SynthText = text, AudioPath = TempWav() };
                TTSSentences sens = engine.SynthTxtAndDownLoad(p);
                Assert.Equal(text, sens.Sentences.Single().Text);
                Assert.True(new FileInfo(p.AudioPath).Length - 44 >= sens.Sentences[0].ET * 32000);
            }
            engine.Dispose();
        }

        [Fact]
        public void TTSCache_KeysOnWhatIsSynthesisedNotOnTheOutputFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var cache = new TTSCache(dir);
            var p = new SynthParams { SynthText = "你好", AudioPath = Path.Combine(dir, "a.wav") };
            // Three placeholder bytes stand in the audio file. The test only checks that the cache
            // copies them, not that they are real sound.
            File.WriteAllBytes(p.AudioPath, new byte[] { 1, 2, 3 });
            var sens = new TTSSentences();
            sens.Sentences.Add(new TTSSentence { Text = "你好", ET = 0.5 });
            // The entry is saved with true. The lookups below show it is found with true and not
            // with false.
            cache.SaveTTSCache(p, sens, true);

            // Only the output path changes here. The cache still hits, and it writes the cached
            // bytes to the new file b.wav.
            p.AudioPath = Path.Combine(dir, "b.wav");
            Assert.Equal("你好", cache.GetTTSCache(p, true).Sentences.Single().Text);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(p.AudioPath));
            Assert.Null(cache.GetTTSCache(p, false));
            // Changing the speed changes what is synthesised, so the same text is no longer found
            // in the cache.
            p.Speed = WordSpeed.Fast;
            Assert.Null(cache.GetTTSCache(p, true));
        }
    }
}
