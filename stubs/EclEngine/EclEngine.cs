// Stand-in for the ecl.Engine SDK, the local ViVi text-to-speech engine that ViViTTSEngine (041)
// calls. This is a stand-in, not the engine: like the msc stand-in it "speaks" each syllable as a
// short tone (16 kHz, mono, 16-bit PCM WAV) and reports one sentence with a phrase per word.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using CALLANIX.Model;

namespace ecl.Engine.TTSImpl
{
    public static class iFlyTTS
    {
        public static void InitializeDLL() { }
    }
}

namespace ecl.Engine.Services
{
    public class EngineServiceProxy
    {
        const int Rate = 16000;

        public TTSSentences Text2Wave(ReadOptions options, object callback, object state)
        {
            string text = Regex.Replace(options.SynthText, "<.*?>", "");
            // Syllable length follows Speed (-300 .. 300): 250 ms at 0.
            int sylSamples = Rate * (250 - options.Speed / 3) / 1000;
            var pcm = new List<short>();
            var sen = new TTSSentence { Text = text };
            foreach (Match m in Regex.Matches(text, @"[\u2e80-\u2fff\u3040-\ufaff]|[A-Za-z0-9']+"))
            {
                double begin = (double)pcm.Count / Rate;
                int syl = m.Length == 1 && m.Value[0] > 0x2e80 ? 1 : Math.Max(1, Regex.Matches(m.Value, "[aeiouyAEIOUY]+").Count);
                for (int k = 0; k < syl; k++)
                {
                    double freq = 180 + (m.Value[0] * 37 + k * 53) % 220;
                    for (int i = 0; i < sylSamples; i++)
                        pcm.Add((short)(8000 * Math.Min(1.0, Math.Min(i, sylSamples - i) / 160.0) * Math.Sin(2 * Math.PI * freq * i / Rate)));
                }
                sen.Phrases.Add(new TTSPhrase { PT = m.Value, OT = string.Empty, PY = m.Value, TG = begin + "," + (double)pcm.Count / Rate });
            }
            sen.ET = sen.Dur = (double)pcm.Count / Rate;
            var result = new TTSSentences();
            result.ReadOption = options.Clone(true);
            result.ReadOption.AudioFile = Path.Combine(Path.GetTempPath(), "ecl_" + Guid.NewGuid().ToString("N") + ".wav");
            using (var w = new BinaryWriter(File.Create(result.ReadOption.AudioFile)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + pcm.Count * 2); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(pcm.Count * 2);
                foreach (short s in pcm) w.Write(s);
            }
            if (pcm.Count > 0) result.Sentences.Add(sen);
            return result;
        }
    }
}
