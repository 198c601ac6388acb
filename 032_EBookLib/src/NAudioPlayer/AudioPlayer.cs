using System;
using System.Collections.Generic;
using NAudio.Wave;

namespace EBookLib.NAudioPlayer
{
    /// <summary>
    /// Plays one audio file through NAudio. Tempo changes the speed but not the pitch. PlayEnded is
    /// raised when the file has played to its end, not on Stop.
    /// </summary>
    public class AudioPlayer : IDisposable
    {
        private readonly AudioFileReader _reader;
        private readonly TimeStretchSampleProvider _stretch;
        private readonly IWavePlayer _waveOut;

        public event EventHandler PlayEnded;

        public AudioPlayer(string file)
        {
            _reader = new AudioFileReader(file);
            _stretch = new TimeStretchSampleProvider(_reader);
            _waveOut = new WaveOutEvent();
            _waveOut.Init(_stretch);
            _waveOut.PlaybackStopped += WaveOutPlaybackStopped;
            State = AudioState.Prepared;
        }

        public AudioState State { get; private set; }

        public float Tempo
        {
            get { return _stretch.Tempo; }
            set { _stretch.Tempo = value; }
        }

        public TimeSpan CurrentPlayTime
        {
            get { return _reader.CurrentTime; }
            set
            {
                _reader.CurrentTime = value;
                _stretch.Reset();
            }
        }

        public TimeSpan TotalTime
        {
            get { return _reader.TotalTime; }
        }

        public void Play()
        {
            State = AudioState.Playing;
            _waveOut.Play();
        }

        public void Pause()
        {
            State = AudioState.Pausing;
            _waveOut.Pause();
        }

        /// <summary>
        /// Stops and goes back to the start. A stopped (or disposed) player is left as it is.
        /// </summary>
        public void Stop()
        {
            if (State == AudioState.Stopped)
            {
                return;
            }
            State = AudioState.Stopped;
            _waveOut.Stop();
            CurrentPlayTime = TimeSpan.Zero;
        }

        public void Dispose()
        {
            Stop();
            _waveOut.Dispose();
            _reader.Dispose();
        }

        private void WaveOutPlaybackStopped(object sender, StoppedEventArgs e)
        {
            // Only the end of the file while playing counts; Stop has already left Playing.
            if (State != AudioState.Playing)
            {
                return;
            }
            State = AudioState.Stopped;
            if (PlayEnded != null)
            {
                PlayEnded(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Overlap-add time stretch: frames of SEQUENCE_MS are taken every SEQUENCE_MS × Tempo of the
    /// source and cross-faded over OVERLAP_MS, so the speed changes and the pitch stays. At Tempo 1
    /// the output is the source itself.
    /// </summary>
    class TimeStretchSampleProvider : ISampleProvider
    {
        private const int SEQUENCE_MS = 40;
        private const int OVERLAP_MS = 10;

        private readonly ISampleProvider _source;
        private readonly int _channels;
        private readonly int _sequence;
        private readonly int _overlap;
        private readonly List<float> _input = new List<float>();
        private float[] _output;
        private int _outputPos;
        private double _inputFrame;
        private float[] _tail;
        private bool _ended;

        public TimeStretchSampleProvider(ISampleProvider source)
        {
            _source = source;
            _channels = source.WaveFormat.Channels;
            _sequence = source.WaveFormat.SampleRate * SEQUENCE_MS / 1000 * _channels;
            _overlap = source.WaveFormat.SampleRate * OVERLAP_MS / 1000 * _channels;
            Tempo = 1.0f;
            Reset();
        }

        public float Tempo { get; set; }

        public WaveFormat WaveFormat
        {
            get { return _source.WaveFormat; }
        }

        public void Reset()
        {
            lock (_input)
            {
                _input.Clear();
                _output = new float[0];
                _outputPos = 0;
                _inputFrame = 0;
                _tail = null;
                _ended = false;
            }
        }

        public int Read(float[] buffer, int offset, int count)
        {
            lock (_input)
            {
                int written = 0;
                while (written < count && (_outputPos < _output.Length || NextFrame()))
                {
                    int n = Math.Min(count - written, _output.Length - _outputPos);
                    Array.Copy(_output, _outputPos, buffer, offset + written, n);
                    _outputPos += n;
                    written += n;
                }
                return written;
            }
        }

        /// <summary>
        /// Fades the head of the next frame in over the previous frame's tail and keeps this
        /// frame's last OVERLAP_MS as the next tail. False once the source is used up.
        /// </summary>
        private bool NextFrame()
        {
            int start = (int)_inputFrame * _channels;
            float[] chunk = new float[_sequence + _overlap];
            while (!_ended && _input.Count < start + chunk.Length)
            {
                int read = _source.Read(chunk, 0, chunk.Length);
                _ended = read == 0;
                for (int i = 0; i < read; i++)
                {
                    _input.Add(chunk[i]);
                }
            }
            int available = Math.Min(chunk.Length, _input.Count - start);
            if (available <= _overlap || _tail == null && _output.Length > 0)
            {
                return false;
            }
            bool full = available == chunk.Length;
            int length = full ? _sequence : available;
            _output = new float[length];
            _outputPos = 0;
            for (int i = 0; i < length; i++)
            {
                float w = _tail != null && i < _overlap ? (float)i / _overlap : 1;
                _output[i] = _input[start + i] * w + (w < 1 ? _tail[i] * (1 - w) : 0);
            }
            _tail = full ? _input.GetRange(start + _sequence, _overlap).ToArray() : null;
            _input.RemoveRange(0, start);
            _inputFrame += _sequence / _channels * Tempo - start / _channels;
            return true;
        }
    }
}
