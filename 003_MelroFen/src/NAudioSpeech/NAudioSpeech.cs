/*
 * Plays and records speech through NAudio, with the output devices, file readers and an optional
 * input device supplied by MEF composition in the constructor. Playback chains a format plugin's
 * WaveStream through a volume channel, a peak meter and a start/end range into the
 * highest-priority available output device. A timer reports the position, and the stopped handler
 * releases everything and raises Played. Recording captures mono PCM into a WAV writer, reports
 * the RMS level of each block and progress, and stops itself once the requested number of bytes is
 * written. Stop, Pause and Resume act on whichever half is active through the shared state fields
 * that State reads; Stop only asks for an end, and the stopped handlers do the cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using MelroFen.NAudioSpeech;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace MelroFen.Speech
{
    /// <summary>
    /// ISpeech on NAudio. Output devices, input file formats and the input device come as MEF
    /// parts from the program's MelroFen*.dll files; the available output device with
    /// the highest priority plays.
    /// </summary>
    public class NAudioSpeech : ISpeech
    {
        /// <summary>
        /// Filled by ComposeParts in the constructor with every exported output plugin; PlayRange
        /// picks one per call by IsAvailable and Priority.
        /// </summary>
        [ImportMany]
        private IEnumerable<IOutputDevicePlugin> OutputDevicePlugins = null;

        /// <summary>
        /// Matched against the file name's ending in PlayRange and GetAudioLen; the first plugin in
        /// enumeration order whose extension matches is used.
        /// </summary>
        [ImportMany]
        private IEnumerable<IInputFileFormatPlugin> InputFileFormats = null;

        /// <summary>
        /// AllowDefault leaves this null when no IWaveIn is exported, and Record then creates a
        /// WaveInEvent for each recording; only those created devices are disposed in
        /// OnRecordingStopped.
        /// </summary>
        [Import(AllowDefault = true)]
        private IWaveIn WaveInDevice = null;

        private IWavePlayer waveOut;
        private WaveStream fileStream;
        /// <summary>
        /// Read on the timer's thread-pool thread by OnPlayProgress and by State; CloseFile resets
        /// it to Stopped.
        /// </summary>
        private PlayingState playingState = PlayingState.Stopped;
        private Timer progressTimer;

        private IWaveIn waveIn;
        private WaveFileWriter writer;
        /// <summary>
        /// Recording writes blocks, Monitoring only meters them, RequestedStop means a stop was
        /// asked for, and Stopped is set only once OnRecordingStopped has run.
        /// </summary>
        private RecordingState recordingState = RecordingState.Stopped;
        /// <summary>
        /// Target data length in bytes; OnDataAvailable stops the device once the writer's length
        /// reaches it.
        /// </summary>
        private long recordBytes;
        /// <summary>
        /// Writer length at which the next Recording event is due; it moves up by one
        /// ProgressInterval's worth of bytes each time.
        /// </summary>
        private long nextProgressBytes;

        private int _progressInterval = 1000;
        private int _playVolume = 100;

        public NAudioSpeech()
        {
            // Scans the application's base directory for MelroFen*.dll, so the plugin set is fixed
            // when the instance is built.
            var catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "MelroFen*.dll");
            var container = new CompositionContainer(catalog);
            container.ComposeParts(this);
        }

        #region player
        public event EventHandler<ProcValueChangedArgs> Playing;
        public event EventHandler Played;

        public void Play(string fileName)
        {
            float fileLength;
            // A value of -1 for end plays to the end of the file; the returned length is
            // discarded.
            PlayRange(fileName, 0, -1, out fileLength);
        }

        public void PlayMiniFile(string fileName)
        {
            Play(fileName);
        }

        /// <summary> end &lt; 0 plays to the end of the file. </summary>
        public void PlayRange(string fileName, float start, float end, out float fileLength)
        {
            // Stopping first asks any recording or playback to end before the shared fields are
            // given new resources.
            this.Stop();
            if (!File.Exists(fileName))
            {
                // Thrown before the try, so the caller gets a FileNotFoundException and not a
                // SpeechPlayException.
                throw new FileNotFoundException(fileName);
            }

            try
            {
                // The comparison ignores case, so "A.WAV" matches a plugin whose extension is
                // ".wav".
                var plugin = InputFileFormats.FirstOrDefault(p => fileName.EndsWith(p.Extension, StringComparison.OrdinalIgnoreCase));
                if (plugin == null)
                {
                    throw new NotSupportedException(Path.GetExtension(fileName));
                }
                fileStream = plugin.CreateWaveStream(fileName);
                // The length is that of the whole file, whatever start and end are.
                fileLength = (float)fileStream.TotalTime.TotalSeconds;

                // Volume is read once here (PlayVolume 80 gives 0.8), so a later change applies
                // from the next PlayRange; true makes NAudio's SampleChannel turn mono input into
                // stereo.
                var channel = new SampleChannel(fileStream, true) { Volume = _playVolume / 100f };
                var meter = new MeteringSampleProvider(channel);
                // Reports the largest channel peak of each block as a percent rounded up, e.g. a
                // peak of 0.423 gives 43.
                meter.StreamVolume += (s, e) => OnMeter((int)Math.Ceiling(e.MaxSampleValues.Max() * 100));
                // With start 2 and end 5 it skips 2 s and takes 3 s; a negative end sets no Take,
                // so playback runs to the end.
                var range = new OffsetSampleProvider(meter) { SkipOver = TimeSpan.FromSeconds(start) };
                if (end >= 0)
                {
                    range.Take = TimeSpan.FromSeconds(end - start);
                }

                // Takes the available device with the highest Priority; when none is available,
                // First throws and the catch turns that into a SpeechPlayException.
                var device = OutputDevicePlugins.Where(p => p.IsAvailable).OrderByDescending(p => p.Priority).First();
                // 300 is passed as the latency; WaveOutPlugin uses it as DesiredLatency in
                // milliseconds.
                waveOut = device.CreateDevice(300);
                // Subscribed before Play so that the end of the stream, or a Stop, reaches
                // OnPlaybackStopped.
                waveOut.PlaybackStopped += OnPlaybackStopped;
                waveOut.Init(new SampleToWaveProvider(range));
                playingState = PlayingState.Playing;
                waveOut.Play();
                // The first tick comes one interval after the start and then repeats every
                // interval on a thread-pool thread.
                progressTimer = new Timer(OnPlayProgress, null, ProgressInterval, ProgressInterval);
            }
            catch (Exception ex)
            {
                // Releases whatever was created before the failure and resets the state; the
                // wrapper keeps the original exception as its inner exception.
                CloseFile();
                throw new SpeechPlayException(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        private void OnPlayProgress(object state)
        {
            // The field is copied to a local so that a CloseFile on another thread that nulls it
            // between the check and the read cannot cause a NullReferenceException.
            var stream = fileStream;
            if (playingState == PlayingState.Playing && stream != null && Playing != null)
            {
                // Whole seconds of the file's own position, truncated (12.9 s gives 12), so a
                // range playback reports times that include the skipped start.
                Playing(this, new ProcValueChangedArgs((int)stream.CurrentTime.TotalSeconds));
            }
        }

        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            // Cleanup runs before Played is raised, so Played handlers see State as no longer
            // Play.
            CloseFile();
            if (Played != null)
            {
                Played(this, EventArgs.Empty);
            }
        }

        private void CloseFile()
        {
            // Set first so that a timer tick that is still running stops reporting progress.
            playingState = PlayingState.Stopped;
            if (progressTimer != null)
            {
                progressTimer.Dispose();
                progressTimer = null;
            }
            if (waveOut != null)
            {
                // Unsubscribing before Dispose keeps any later PlaybackStopped from this device
                // from reaching OnPlaybackStopped.
                waveOut.PlaybackStopped -= OnPlaybackStopped;
                waveOut.Dispose();
                waveOut = null;
            }
            if (fileStream != null)
            {
                fileStream.Dispose();
                fileStream = null;
            }
        }
        #endregion player

        #region recorder
        public event EventHandler<ProcValueChangedArgs> Recording;
        public event EventHandler Recorded;
        public event RecordDataCallback RecordDataCallBack;

        public void Record(string fileName, int recordLength)
        {
            // Records 8 kHz, 16-bit mono by default.
            this.Record(SpeechFileFormat.SFFT_0816, fileName, recordLength);
        }

        public void Record(SpeechFileFormat format, string fileName, int recordLength)
        {
            this.Stop();
            WaveFormat waveFormat;
            // Every format is mono; an unlisted value returns without recording and without
            // raising any event.
            switch (format)
            {
                case SpeechFileFormat.SFFT_1616:
                    waveFormat = new WaveFormat(16000, 16, 1);
                    break;
                case SpeechFileFormat.SFFT_1608:
                    waveFormat = new WaveFormat(16000, 8, 1);
                    break;
                case SpeechFileFormat.SFFT_0816:
                    waveFormat = new WaveFormat(8000, 16, 1);
                    break;
                case SpeechFileFormat.SFFT_0808:
                    waveFormat = new WaveFormat(8000, 8, 1);
                    break;
                default:
                    return;
            }

            try
            {
                // The imported device is reused for every recording; otherwise a new WaveInEvent
                // is made.
                waveIn = WaveInDevice ?? new WaveInEvent();
                waveIn.WaveFormat = waveFormat;
                writer = new WaveFileWriter(fileName, waveFormat);
                // Cast to long before multiplying so large lengths don't overflow int; e.g.
                // SFFT_0816 gives 16000 B/s, so 10 s gives 160000 bytes, and a length of 0 or less
                // stops after the first block.
                recordBytes = (long)recordLength * waveFormat.AverageBytesPerSecond;
                // With the default 1000 ms at 16000 B/s: 1000 × 16000 / 1000 = 16000 bytes before
                // the first Recording event.
                nextProgressBytes = (long)ProgressInterval * waveFormat.AverageBytesPerSecond / 1000;
                // Handlers are attached before StartRecording so that no block is missed.
                waveIn.DataAvailable += OnDataAvailable;
                waveIn.RecordingStopped += OnRecordingStopped;
                recordingState = RecordingState.Recording;
                waveIn.StartRecording();
            }
            catch (Exception ex)
            {
                throw new SpeechRecordException(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        private void OnDataAvailable(object sender, WaveInEventArgs e)
        {
            // Energy of the block: RMS of its samples, 0..100.
            bool is8Bit = waveIn.WaveFormat.BitsPerSample == 8;
            // 8-bit samples take one byte and 16-bit samples take two, so count is the number of
            // samples in the block.
            int count = is8Bit ? e.BytesRecorded : e.BytesRecorded / 2;
            double sum = 0;
            for (int i = 0; i < count; i++)
            {
                // 8-bit samples are unsigned and centred on 128, 16-bit ones signed; both are
                // scaled to about -1..1, e.g. 16-bit samples all at 16384 give 0.5, an RMS of 0.5
                // and a meter of 50.
                double sample = is8Bit ? (e.Buffer[i] - 128) / 128.0 : BitConverter.ToInt16(e.Buffer, i * 2) / 32768.0;
                sum += sample * sample;
            }
            // An empty block reports 0 instead of dividing by zero; metering comes before the
            // state check, so the level still shows while paused.
            OnMeter(count == 0 ? 0 : (int)Math.Ceiling(Math.Sqrt(sum / count) * 100));

            if (recordingState != RecordingState.Recording)
            {
                return;   // Monitoring: paused
            }
            writer.Write(e.Buffer, 0, e.BytesRecorded);
            if (RecordDataCallBack != null)
            {
                // Copies exactly BytesRecorded bytes, since e.Buffer can be longer than the data
                // in it.
                byte[] data = new byte[e.BytesRecorded];
                Buffer.BlockCopy(e.Buffer, 0, data, 0, e.BytesRecorded);
                RecordDataCallBack(data);
            }
            // The threshold moves up one interval per event; the > 0 check means a
            // ProgressInterval of 0 or less sends no Recording events at all, rather than one per
            // block.
            if (writer.Length >= nextProgressBytes && nextProgressBytes > 0)
            {
                nextProgressBytes += (long)ProgressInterval * writer.WaveFormat.AverageBytesPerSecond / 1000;
                if (Recording != null)
                {
                    Recording(this, new ProcValueChangedArgs((int)writer.TotalTime.TotalSeconds));
                }
            }
            // Checked after the write, so the file can exceed recordBytes by the rest of that
            // block, e.g. 160000 bytes asked for and 3200-byte blocks that end at 160000 exactly,
            // or 1000 more with uneven blocks.
            if (writer.Length >= recordBytes)
            {
                // RequestedStop makes any block that arrives before the device stops get metered
                // but not written.
                recordingState = RecordingState.RequestedStop;
                waveIn.StopRecording();
            }
        }

        private void OnRecordingStopped(object sender, StoppedEventArgs e)
        {
            // Detaching matters for the imported device, which outlives this recording and would
            // otherwise keep calling these handlers.
            waveIn.DataAvailable -= OnDataAvailable;
            waveIn.RecordingStopped -= OnRecordingStopped;
            // The imported device is kept for the next Record; only a device made in Record is
            // disposed.
            if (waveIn != WaveInDevice)
            {
                waveIn.Dispose();
            }
            waveIn = null;
            // Disposing the WaveFileWriter finalizes the WAV header lengths, so the file is
            // complete only after this point.
            writer.Dispose();
            writer = null;
            recordingState = RecordingState.Stopped;
            if (Recorded != null)
            {
                Recorded(this, EventArgs.Empty);
            }
        }
        #endregion recorder

        #region method
        /// <summary>
        /// Only asks the devices to stop; the resources are released in OnRecordingStopped and
        /// OnPlaybackStopped when the devices report the stop.
        /// </summary>
        public void Stop()
        {
            if (waveIn != null && recordingState != RecordingState.Stopped)
            {
                // RequestedStop is set first so that blocks still arriving are not written.
                recordingState = RecordingState.RequestedStop;
                waveIn.StopRecording();
            }
            if (waveOut != null)
            {
                waveOut.Stop();
            }
        }

        public void Pause()
        {
            // Playback is checked before recording; Paused is raised only when something was
            // actually paused.
            if (playingState == PlayingState.Playing)
            {
                waveOut.Pause();
                playingState = PlayingState.Paused;
            }
            else if (recordingState == RecordingState.Recording)
            {
                // Monitoring keeps the device running, so the meter still updates, but no bytes
                // are written, so the recording length is not used up while paused.
                recordingState = RecordingState.Monitoring;
            }
            else
            {
                return;
            }
            if (Paused != null)
            {
                Paused(this, EventArgs.Empty);
            }
        }

        public void Resume()
        {
            // Undoes whichever pause Pause set; no event is raised.
            if (playingState == PlayingState.Paused)
            {
                waveOut.Play();
                playingState = PlayingState.Playing;
            }
            else if (recordingState == RecordingState.Monitoring)
            {
                recordingState = RecordingState.Recording;
            }
        }

        public void Close()
        {
            this.Stop();
        }

        public event EventHandler Paused;

        /// <summary> Length in seconds. </summary>
        public float GetAudioLen(string fileName)
        {
            // Opens and disposes a stream on each call; First throws InvalidOperationException
            // when no plugin's extension matches.
            var plugin = InputFileFormats.First(p => fileName.EndsWith(p.Extension, StringComparison.OrdinalIgnoreCase));
            using (var stream = plugin.CreateWaveStream(fileName))
            {
                return (float)stream.TotalTime.TotalSeconds;
            }
        }

        public void ChangeWavToMp3(string wavFileName, string mp3FileName)
        {
            throw new NotSupportedException();
        }

        public void Reset()
        {
            this.Stop();
        }

        public void Dispose()
        {
            this.Stop();
            // CloseFile is called directly because the PlaybackStopped that Stop causes may arrive
            // later; a recording is only asked to stop.
            CloseFile();
        }
        #endregion method

        #region Meter
        public event EventHandler<ProcValueChangedArgs> MeterChanged;

        /// <summary>
        /// Shared by the playback peak meter and the recording RMS; the event is raised on
        /// whichever thread delivers the audio block.
        /// </summary>
        private void OnMeter(int value)
        {
            if (MeterChanged != null)
            {
                MeterChanged(this, new ProcValueChangedArgs(value));
            }
        }

        /// <summary>
        /// In milliseconds; the playback timer reads it once at start, while recording reads it at
        /// start and again at each progress step.
        /// </summary>
        public int ProgressInterval
        {
            get { return this._progressInterval; }
            set { this._progressInterval = value; }
        }
        #endregion Meter

        #region Property
        public SpeechStatus State
        {
            get
            {
                // Pause wins over the other states; RequestedStop counts as Idle.
                if (playingState == PlayingState.Paused || recordingState == RecordingState.Monitoring)
                {
                    return SpeechStatus.Pause;
                }
                if (playingState == PlayingState.Playing)
                {
                    return SpeechStatus.Play;
                }
                return recordingState == RecordingState.Recording ? SpeechStatus.Record : SpeechStatus.Idle;
            }
        }

        /// <summary> 0..100 </summary>
        public int PlayVolume
        {
            get { return _playVolume; }
            // Clamped to 0..100, e.g. 150 gives 100 and -5 gives 0.
            set { _playVolume = value < 0 ? 0 : value > 100 ? 100 : value; }
        }

        public int RecordVolume { get; set; }
        #endregion Property
    }
}
