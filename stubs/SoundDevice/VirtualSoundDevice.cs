// Stand-in for the PC's sound card as NAudio reaches it (winmm is not there under Mono): not a real
// device. Output plays the wave in real time to nowhere; input is the virtual device of
// stubs/native/SoundDevice (the microphone is the WAV file named by VIRTUAL_MIC_WAV).
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using MelroFen.NAudioSpeech;
using NAudio.Wave;

namespace MelroFen.SoundDevice
{
    [Export(typeof(IOutputDevicePlugin))]
    public class VirtualOutputDevicePlugin : IOutputDevicePlugin
    {
        public IWavePlayer CreateDevice(int latency) { return new VirtualWavePlayer(); }
        public string Name { get { return "Virtual sound device"; } }
        public bool IsAvailable { get { return true; } }
        public int Priority { get { return 0; } }
    }

    public class VirtualWavePlayer : IWavePlayer
    {
        IWaveProvider provider;
        Thread thread;
        volatile PlaybackState state = PlaybackState.Stopped;

        public event EventHandler<StoppedEventArgs> PlaybackStopped;
        public PlaybackState PlaybackState { get { return state; } }
        /// <summary>
        /// Volume is stored but never applied to the samples, unlike NAudio's players, which set
        /// the output level with it.
        /// </summary>
        public float Volume { get; set; } = 1;

        public void Init(IWaveProvider waveProvider) { provider = waveProvider; }

        public void Play()
        {
            if (state == PlaybackState.Paused) { state = PlaybackState.Playing; return; }
            state = PlaybackState.Playing;
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public void Pause() { if (state == PlaybackState.Playing) state = PlaybackState.Paused; }

        public void Stop()
        {
            state = PlaybackState.Stopped;
            if (thread != null && thread != Thread.CurrentThread) thread.Join();
        }

        public void Dispose() { Stop(); }

        // Reads the wave as fast as a sound card would take it: one block ahead of the clock.
        void Run()
        {
            var format = provider.WaveFormat;
            var buffer = new byte[format.AverageBytesPerSecond / 10 / format.BlockAlign * format.BlockAlign];
            var clock = new Stopwatch();
            long played = 0;
            bool ended = false;
            while (state != PlaybackState.Stopped)
            {
                if (state == PlaybackState.Paused) { clock.Stop(); Thread.Sleep(10); continue; }
                clock.Start();
                if (clock.ElapsedMilliseconds < played * 1000 / format.AverageBytesPerSecond) { Thread.Sleep(10); continue; }
                if (ended) break;
                // The bytes read are thrown away, so playback only paces the provider and nothing
                // is heard.
                int read = provider.Read(buffer, 0, buffer.Length);
                ended = read == 0;
                played += read;
            }
            state = PlaybackState.Stopped;
            PlaybackStopped?.Invoke(this, new StoppedEventArgs());
        }
    }

    [Export(typeof(IWaveIn))]
    public class VirtualWaveIn : IWaveIn
    {
        delegate int SoundInCallBackFun(IntPtr buffer, uint size, IntPtr userdata);
        [DllImport("PlayRecord.dll")] static extern int SetSoundInCallBackInfo(SoundInCallBackFun fun, IntPtr userdata);
        [DllImport("PlayRecord.dll")] static extern int RecordWithFormat(string fileName, int rate, int bits, int channels);
        [DllImport("PlayRecord.dll")] static extern int StopRecord();

        readonly SoundInCallBackFun soundIn;

        public VirtualWaveIn()
        {
            soundIn = OnSoundIn;
            WaveFormat = new WaveFormat(8000, 16, 1);
        }

        public WaveFormat WaveFormat { get; set; }
        public event EventHandler<WaveInEventArgs> DataAvailable;
        public event EventHandler<StoppedEventArgs> RecordingStopped;

        int OnSoundIn(IntPtr buffer, uint size, IntPtr userdata)
        {
            var data = new byte[size];
            Marshal.Copy(buffer, data, 0, (int)size);
            DataAvailable?.Invoke(this, new WaveInEventArgs(data, (int)size));
            return 0;
        }

        public void StartRecording()
        {
            SetSoundInCallBackInfo(soundIn, IntPtr.Zero);
            RecordWithFormat(null, WaveFormat.SampleRate, WaveFormat.BitsPerSample, WaveFormat.Channels);
        }

        public void StopRecording()
        {
            StopRecord();
            RecordingStopped?.Invoke(this, new StoppedEventArgs());
        }

        /// <summary>
        /// Does nothing here, so the native recording goes on unless StopRecording is called first.
        /// NAudio's WaveIn stops recording when disposed.
        /// </summary>
        public void Dispose() { }
    }
}
