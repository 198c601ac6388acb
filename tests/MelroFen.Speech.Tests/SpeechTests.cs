/*
 * Tests for recording, playback and the microphone check of SpeechDLL and NAudioSpeech on a
 * virtual sound device. Each test generates sine-wave WAVs in a private temporary folder.
 * Completion events set a ManualResetEventSlim, and the test waits on it with a timeout. The
 * results are then checked against the output file, the elapsed time or the callbacks. Parallel
 * runs are disabled because the tests share the process-wide VIRTUAL_MIC_WAV variable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NAudio.Wave;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelroFen.Speech.Tests
{
    /// <summary> Jobs on the virtual sound device: the microphone is the WAV named by VIRTUAL_MIC_WAV. </summary>
    public class SpeechTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID folder per test instance keeps the WAV files of separate tests apart.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "speechtests_" + Guid.NewGuid().ToString("N"));

        public SpeechTests() { Directory.CreateDirectory(dir); }

        /// <summary>
        /// Clears the microphone variable so a later test does not record from this test's WAV,
        /// then removes the folder.
        /// </summary>
        public void Dispose() { Environment.SetEnvironmentVariable("VIRTUAL_MIC_WAV", null); Directory.Delete(dir, true); }

        /// <summary> A 16 kHz 16-bit mono sine of the given amplitude (0..1). </summary>
        string MakeWav(string name, double seconds, double amplitude)
        {
            string path = Path.Combine(dir, name);
            // Writes seconds × 16000 samples of a 440 Hz tone, e.g. 2 s gives 32000 samples;
            // WriteSample converts each float into a 16-bit value.
            using (var w = new WaveFileWriter(path, new WaveFormat(16000, 16, 1)))
                for (int i = 0; i < seconds * 16000; i++)
                    w.WriteSample((float)(amplitude * Math.Sin(i * 2 * Math.PI * 440 / 16000)));
            return path;
        }

        /// <summary>
        /// Fails the test if the event is not set within 5 seconds, so a lost callback cannot hang
        /// the run.
        /// </summary>
        static void Wait(ManualResetEventSlim done) { Assert.True(done.Wait(5000), "timed out"); }

        [Fact]
        public void RecordWritesTheAskedFormatAndHandsOnSamples()
        {
            Environment.SetEnvironmentVariable("VIRTUAL_MIC_WAV", MakeWav("mic.wav", 2, 0.5));
            string file = Path.Combine(dir, "rec.wav");
            // The data callback may arrive on another thread, so the byte total is summed with
            // Interlocked.
            long handed = 0; int meter = 0; var done = new ManualResetEventSlim();
            using (var speech = new SpeechDLL { ProgressInterval = 300 })
            {
                speech.RecordDataCallBack += data => Interlocked.Add(ref handed, data.Length);
                speech.MeterChanged += (s, e) => meter = Math.Max(meter, e.Value);
                speech.Recorded += (s, e) => done.Set();
                // The assertions below expect this format to produce an 8 kHz, 8-bit file lasting
                // between 1.0 and 1.6 s.
                speech.Record(SpeechFileFormat.SFFT_0808, file, 1);
                Wait(done);
            }
            using (var r = new WaveFileReader(file))
            {
                Assert.Equal(8000, r.WaveFormat.SampleRate);
                Assert.Equal(8, r.WaveFormat.BitsPerSample);
                Assert.InRange(r.TotalTime.TotalSeconds, 1.0, 1.6);
                // Every data byte in the file must have passed through RecordDataCallBack, no more
                // and no fewer.
                Assert.Equal(r.Length, handed);
            }
            Assert.InRange(meter, 30, 40);   // RMS of a 0.5 sine is 35 %
        }

        [Fact]
        public void PlayRangeEndsAtTheRangeEnd()
        {
            string file = MakeWav("play.wav", 3, 0.5);
            var done = new ManualResetEventSlim();
            using (var speech = new SpeechDLL { ProgressInterval = 300 })
            {
                speech.Played += (s, e) => done.Set();
                var clock = Stopwatch.StartNew();
                float length;
                // The range is 1.0 to 1.8 s, so playback should end after about 800 ms; the window
                // allows 800 to 1400 ms.
                speech.PlayRange(file, 1.0f, 1.8f, out length);
                Wait(done);
                Assert.InRange(clock.ElapsedMilliseconds, 800, 1400);
                // GetAudioLen reports milliseconds: a 3 s file gives 3000.
                Assert.Equal(3000f, speech.GetAudioLen(file));
            }
        }

        [Fact]
        public void PlayedHandlerCanPlayAgain()
        {
            string file = MakeWav("play.wav", 0.5, 0.5);
            int ends = 0; var done = new ManualResetEventSlim();
            using (var speech = new SpeechDLL { ProgressInterval = 300 })
            {
                float length;
                // Starting a new playback from inside Played must work. The first two ends start
                // Play and then PlayRange, and the third releases the test, so exactly three ends
                // are expected.
                speech.Played += (s, e) =>
                {
                    ends++;
                    if (ends == 1) speech.Play(file);
                    else if (ends == 2) speech.PlayRange(file, 0.1f, 0.4f, out length);
                    else done.Set();
                };
                speech.Play(file);
                Wait(done);
            }
            Assert.Equal(3, ends);
        }

        [Fact]
        public void PauseHoldsPlayingAndStopEndsIt()
        {
            string file = MakeWav("play.wav", 2, 0.5);
            var done = new ManualResetEventSlim();
            using (var speech = new SpeechDLL { ProgressInterval = 300 })
            {
                speech.Played += (s, e) => done.Set();
                speech.Play(file);
                // Lets playback get under way before pausing.
                Thread.Sleep(300);
                speech.Pause();
                Assert.Equal(SpeechStatus.Pause, speech.State);
                // Two seconds is longer than the rest of the 2 s file, so Played would have fired
                // by now if the pause did not hold.
                Thread.Sleep(2000);
                Assert.False(done.IsSet);
                speech.Resume();
                Assert.Equal(SpeechStatus.Play, speech.State);
                // Stop must raise Played too, which releases the wait, and return the state to
                // Idle.
                speech.Stop();
                Wait(done);
                Assert.Equal(SpeechStatus.Idle, speech.State);
            }
        }

        /// <summary>
        /// A silent microphone (amplitude 0.0) gives Result 1, and a loud one (0.8) gives Result 0.
        /// </summary>
        [Theory]
        [InlineData(0.0, 1)]
        [InlineData(0.8, 0)]
        public void MicrophoneCheckReportsTheInputLevel(double amplitude, int expected)
        {
            Environment.SetEnvironmentVariable("VIRTUAL_MIC_WAV", MakeWav("mic.wav", 2, amplitude));
            SoundTestedArgs result = null; var done = new ManualResetEventSlim();
            using (var speech = new SpeechDLL { ProgressInterval = 300 })
            {
                speech.SoundDeviceAutoTested += (s, e) => { result = e; done.Set(); };
                // The path is given without an extension; the check writes test.wav there.
                speech.SoundDeviceAutoTest(Path.Combine(dir, "test"), 1, null);
                Wait(done);
            }
            Assert.Equal(expected, result.Result);
            Assert.True(File.Exists(Path.Combine(dir, "test.wav")));
        }

        [Fact]
        public void NAudioSpeechRecordsAndPlaysOnTheDevice()
        {
            Environment.SetEnvironmentVariable("VIRTUAL_MIC_WAV", MakeWav("mic.wav", 2, 0.5));
            string file = Path.Combine(dir, "rec.wav");
            long handed = 0; var recorded = new ManualResetEventSlim(); var played = new ManualResetEventSlim();
            using (var speech = new NAudioSpeech())
            {
                speech.RecordDataCallBack += data => Interlocked.Add(ref handed, data.Length);
                speech.Recorded += (s, e) => recorded.Set();
                speech.Played += (s, e) => played.Set();
                // Asks for 16 kHz 16-bit; after recording, the same file is played back and timed.
                speech.Record(SpeechFileFormat.SFFT_1616, file, 1);
                Wait(recorded);
                var clock = Stopwatch.StartNew();
                speech.Play(file);
                Wait(played);
                // About one second of audio was recorded, so playback should take 900 to 1500 ms.
                Assert.InRange(clock.ElapsedMilliseconds, 900, 1500);
            }
            using (var r = new WaveFileReader(file))
            {
                Assert.Equal(16000, r.WaveFormat.SampleRate);
                Assert.InRange(r.TotalTime.TotalSeconds, 1.0, 1.2);
                Assert.Equal(r.Length, handed);
            }
        }
    }
}
