/*
 * Runs whole evaluation sessions through the engine service. A paper is built from a words line
 * and a syllables line, synthetic 16 kHz PCM is written in 3200-byte slices, and the JSON result
 * is read back. The instance string from EvaluateBegin names the session, and AudioWrite,
 * GetResult and SaveUserModel each look it up in the service's pool. Once a session has left the
 * pool, those calls return "" or -1. The Audio helper makes the tone bursts and slices that stand
 * in for a reader's voice.
 */
using System;
using System.IO;
using System.Text;
using Evaluater;
using MelroFen.EngineService;
using MelroFen.EngineService.Interface;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvalService.Tests
{
    public class ChineseEvalTests
    {
        /// <summary>
        /// Lays out the paper as a header line, two empty lines, the words and then the syllables,
        /// each ending in CRLF. The bytes pass through EvalParam's Paper property before being
        /// returned. "你好|我" pairs with "ni3|hao3|wo3", which the result assertions below rely on.
        /// </summary>
        static byte[] Paper(string words, string syllables)
        {
            return new EvalParam { Paper = Encoding.UTF8.GetBytes("<customizer: interphonic>\r\n\r\n\r\n" + words + "\r\n" + syllables + "\r\n") }.Paper;
        }

        /// <summary> The job from behind the dongle check: what EvaluateServiceImpl does once Init passed it. </summary>
        [Fact]
        public void Reading_IsScoredThroughTheSessionPool()
        {
            var service = new lanmeNo.EngineService();
            Assert.True(service.Init());
            var options = new EvalOptions { EngineVersion = "SEE41_cn", EvalType = "read_word", Id = "pupil" };
            // EvaluateBegin returns "" when it cannot open a session, so a non-empty instance
            // shows the pool took it.
            string instance = service.EvaluateBegin(options, Paper("你好|我", "ni3|hao3|wo3"));
            Assert.NotEqual("", instance);

            // Bursts(0.25, 0.25, 0.25) gives 4800 + 3 × (4000 + 1600) + 3200 = 24800 samples, or
            // 49600 bytes. The loop sends 15 full 3200-byte slices of 0.1 s each, then a last
            // slice of 1600 bytes at offset 48000, and every write must return 0.
            byte[] pcm = Audio.Bursts(0.25, 0.25, 0.25);
            for (int i = 0; i < pcm.Length; i += 3200)
                Assert.Equal(0, service.AudioWrite(instance, 2, Audio.Slice(pcm, i, 3200), Math.Min(3200, pcm.Length - i)));
            // In each session here, a final AudioWrite with 4 and no bytes comes before GetResult.
            service.AudioWrite(instance, 4, null, 0);
            var result = JsonConvert.DeserializeObject<EvaluatingResult>(service.GetResult(instance));

            // The first sentence must hold both words, and the first word the first two syllables,
            // grouped as Paper laid them out.
            Assert.InRange(result.Score, 50, 100);
            Assert.Equal(new[] { "你好", "我" }, result.Sentences[0].DV.ConvertAll(w => w.T));
            Assert.Equal(new[] { "ni3", "hao3" }, result.Sentences[0].DV[0].DV.ConvertAll(s => s.T));
            // The history folder comes from the result's additional info; both the recording and
            // the XML there are named after the instance.
            string dir = (string)result.GetAdditionalInfo()["HistoryFilePath"];
            Assert.True(File.Exists(Path.Combine(dir, instance + ".wav")) && File.Exists(Path.Combine(dir, instance + ".xml")));
            Assert.Equal("", service.GetResult(instance));   // the session has left the pool
        }

        [Fact]
        public void AdaptSession_ThatFailsToBeginAgainLeavesThePool()
        {
            var service = new lanmeNo.EngineService();
            Assert.True(service.Init());
            var options = new EvalOptions { EngineVersion = "SEE41_cn", EvalType = "read_syllable", Id = "adapter" };
            // UserAdaptMode travels as a user field; with it set, SaveUserModel returns 0 here.
            options.GetUserFields()["UserAdaptMode"] = "true";
            string instance = service.EvaluateBegin(options, Paper("我", "wo3"));
            Assert.NotEqual("", instance);
            service.AudioWrite(instance, 4, null, 0);
            Assert.Equal(0, service.SaveUserModel(instance));   // saving ends the engine's instance

            var again = new EvalOptions { EngineVersion = "SEE41_cn", EvalType = "read_word", Id = "adapter" };
            again.GetUserFields()["UserAdaptMode"] = "true";
            // EvalInstance points the new begin at the saved session. That begin fails, and the -1
            // from AudioWrite shows the old instance is also gone from the pool.
            again.GetUserFields()["EvalInstance"] = instance;
            Assert.Equal("", service.EvaluateBegin(again, Paper("我", "wo3")));
            Assert.Equal(-1, service.AudioWrite(instance, 2, new byte[2], 2));
        }

        [Fact]
        public void Pool_RefusesUnknownSessionsAndMissingIds()
        {
            var service = new lanmeNo.EngineService();
            // Init is never called in this test; an empty Id gives "", and the unknown instance
            // "42" gives -1 and "".
            Assert.Equal("", service.EvaluateBegin(new EvalOptions { Id = "" }, Paper("我", "wo3")));
            Assert.Equal(-1, service.AudioWrite("42", 2, new byte[2], 2));
            Assert.Equal("", service.GetResult("42"));
        }
    }

    static class Audio
    {
        /// <summary> 16 kHz 16-bit PCM: 0.3 s of silence, then a 440 Hz burst of each length with 0.1 s gaps, then silence. </summary>
        public static byte[] Bursts(params double[] seconds)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // Each call appends s × 16000 little-endian 16-bit samples of a 440 Hz sine scaled by
            // amp. So amp 0 writes silence, and 8000 stays well inside the short range.
            Action<double, double> add = (s, amp) => { for (int i = 0; i < s * 16000; i++) w.Write((short)(amp * Math.Sin(i * 2 * Math.PI * 440 / 16000))); };
            add(0.3, 0);
            foreach (double s in seconds) { add(s, 8000); add(0.1, 0); }
            add(0.2, 0);
            return ms.ToArray();
        }

        public static byte[] Slice(byte[] a, int from, int count)
        {
            // The length is clipped to what remains after from, so the last slice is shorter
            // instead of reading past the end.
            var b = new byte[Math.Min(count, a.Length - from)];
            Array.Copy(a, from, b, 0, b.Length);
            return b;
        }
    }
}
