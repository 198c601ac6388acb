// Stand-in for MelroFen.QISEEngine, the client of the cloud evaluation engine: not the real engine.
// BeginEvaluate records the microphone (MelroFen.Speech's sound device) into recFile and posts the
// volume; the evaluation ends on EndEvaluate, or by itself after silenceTime ms of silence once
// speech was heard (vadEnable). It then spreads the paper's words over the voiced span of the
// recording: a word's score (0-5) is the voiced share of its 10 ms frames in its slot, its pitch the
// zero-crossing rate of those frames; the result is posted as the engine's XML (xml_result/<evalType>/
// rec_paper/...). Errors are posted as {"errorCode","msg","type"}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using MelroFen.Speech;
using Newtonsoft.Json;

namespace MelroFen.QISEEngine
{
    public enum IrisEventType
    {
        RECORD_FINISHED,
        EVALUATION_STARTED,
        RECORD_VOLUME,
        EVALUATION_ERROR,
        EVALUATION_FINISHED
    }

    public delegate void IrisEventHandler(IrisEventType evt, string data);

    public class IrisEngineParam
    {
        public string autoRecording, autoTrack, evalParams, engineCategory, evalText, evalType, resultFormat,
            retReqInterval, retReqTimeout, silenceTime, trackType, vadEnable, xmlResultType, recFile, imiFile;
    }

    public static class IrisHelper
    {
        private static readonly object sync = new object();
        private static IrisEngineParam param;
        private static IrisEventHandler handler;
        private static SpeechDLL speech;
        private static List<short> pcm;
        private static int silentMs, session;
        private static bool heard;

        public static int BeginEvaluate(string jsonParam, IrisEventHandler callback)
        {
            Finish(false, -1);
            lock (sync)
            {
                param = JsonConvert.DeserializeObject<IrisEngineParam>(jsonParam);
                handler = callback;
                if (string.IsNullOrEmpty(param.evalType) || Words().Length == 0)
                {
                    Error("10109", "invalid evalType or evalText");
                    return 10109;
                }
                pcm = new List<short>();
                heard = false;
                silentMs = 0;
                int id = ++session;
                speech = new SpeechDLL();
                speech.RecordDataCallBack += data => OnAudio(id, data);
                speech.MeterChanged += (s, e) => Post(IrisEventType.RECORD_VOLUME, "{\"RecordVolume\":\"" + e.Value + "\"}");
                speech.Record(SpeechFileFormat.SFFT_1616, param.recFile, 2000);
                Post(IrisEventType.EVALUATION_STARTED, "");
                return 0;
            }
        }

        public static int EndEvaluate(int reason)
        {
            return Finish(true, -1);
        }

        private static void OnAudio(int id, byte[] data)
        {
            lock (sync)
            {
                if (id != session || pcm == null)
                    return;
                for (int i = 0; i + 1 < data.Length; i += 2)
                    pcm.Add(BitConverter.ToInt16(data, i));
                bool voiced = Voiced(pcm, pcm.Count - data.Length / 2, data.Length / 2);
                heard |= voiced;
                silentMs = voiced ? 0 : silentMs + data.Length / 32;
                int silenceTime;
                if (heard && param.vadEnable == "true" && int.TryParse(param.silenceTime, out silenceTime) && silentMs >= silenceTime)
                    ThreadPool.QueueUserWorkItem(_ => Finish(true, id));
            }
        }

        /// <summary> Stops the recording (of session id, or any) and, if asked, evaluates it. </summary>
        private static int Finish(bool evaluate, int id)
        {
            SpeechDLL recorder;
            lock (sync)
            {
                recorder = speech;
                if (recorder == null || (id >= 0 && id != session))
                    return 0;
                speech = null;
                session++;
            }
            recorder.Stop();
            recorder.Dispose();
            Post(IrisEventType.RECORD_FINISHED, "");
            if (evaluate)
            {
                if (!pcm.Where((s, i) => i % 160 == 0).Select((s, i) => Voiced(pcm, i * 160, 160)).Any(v => v))
                    Error("10118", "no speech in the recording");
                else
                    Post(IrisEventType.EVALUATION_FINISHED, Evaluate());
            }
            return 0;
        }

        private static string[] Words()
        {
            return (param.evalText ?? "").Split(new[] { ' ', '\r', '\n', '\t', ',', '.', '!', '?' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(w => !w.StartsWith("[")).ToArray();
        }

        private static bool Voiced(List<short> s, int from, int count)
        {
            double e = 0;
            for (int i = from; i < from + count && i < s.Count; i++) e += (double)s[i] * s[i];
            return count > 0 && Math.Sqrt(e / count) > 300;
        }

        private static string Evaluate()
        {
            string[] words = Words();
            int frames = pcm.Count / 160, first = -1, last = 0, voicedCount = 0;
            for (int f = 0; f < frames; f++)
                if (Voiced(pcm, f * 160, 160)) { if (first < 0) first = f; last = f; voicedCount++; }
            var x = new StringBuilder();
            double total = 0;
            for (int w = 0; w < words.Length; w++)
            {
                int a = first + (last + 1 - first) * w / words.Length, z = first + (last + 1 - first) * (w + 1) / words.Length, v = 0;
                var pitch = new List<int>();
                for (int f = a; f < z; f++)
                    if (Voiced(pcm, f * 160, 160))
                    {
                        v++;
                        int zc = 0;
                        for (int k = f * 160 + 1; k < f * 160 + 160; k++) zc += (pcm[k - 1] < 0) != (pcm[k] < 0) ? 1 : 0;
                        pitch.Add(zc * 50);
                    }
                double score = z > a ? 5.0 * v / (z - a) : 0;
                total += score / words.Length;
                string word = string.Format(CultureInfo.InvariantCulture, "<word beg_pos=\"{0}\" end_pos=\"{1}\" content=\"{2}\" index=\"{3}\" total_score=\"{4:0.00}\" pitch=\"{5}\"/>",
                    a, z, words[w], w, score, pitch.Count > 0 ? string.Join(" ", pitch) : "0");
                if (param.evalType == "read_word")
                    x.AppendFormat("<sentence beg_pos=\"{0}\" end_pos=\"{1}\" content=\"{2}\" index=\"{3}\">{4}</sentence>", a, z, words[w], w, word);
                else
                    x.Append(word);
            }
            string inner = param.evalType == "read_word" ? "read_word" : "read_chapter";
            if (inner == "read_chapter")
                x.Insert(0, string.Format("<sentence beg_pos=\"{0}\" end_pos=\"{1}\" index=\"0\">", first, last + 1)).Append("</sentence>");
            return string.Format(CultureInfo.InvariantCulture,
                "<?xml version=\"1.0\" ?><xml_result><{0} lan=\"en\" type=\"study\"><rec_paper><{1} beg_pos=\"{2}\" end_pos=\"{3}\" total_score=\"{4:0.00}\" fluency_score=\"{5:0.00}\">{6}</{1}></rec_paper></{0}></xml_result>",
                param.evalType, inner, first, last + 1, total, 5.0 * voicedCount / (last + 1 - first), x);
        }

        private static void Error(string code, string msg)
        {
            Post(IrisEventType.EVALUATION_ERROR, JsonConvert.SerializeObject(new { errorCode = code, msg = msg, type = param.evalType }));
        }

        private static void Post(IrisEventType evt, string data)
        {
            if (handler != null)
                handler(evt, data);
        }
    }
}
