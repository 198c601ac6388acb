/*
 * Drives an ActiveX audio editor control for playback, recording, pausing, WAV-to-MP3 conversion
 * and a microphone self-test. Each start method (Play, PlayRange, Record, SoundDeviceAutoTest)
 * first joins the previous worker thread, then starts the control and launches one new worker.
 * That worker polls the control every 300 ms and raises meter and progress events from that
 * background thread. The play worker runs until State leaves Play or Pause. The record and test
 * workers run until their time is up or State leaves Record, then stop the control and save to
 * _recordFileName. State is read live from the control, so every loop and guard here depends on
 * the control's CurrentStatus.
 */
using System;
using System.IO;
using System.Media;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using AxIAUDIOX2Lib;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Composition;


namespace MelroFen.Speech
{
    public class SpeechImp : ISpeech, IDisposable, ISoundTest
    {

        #region 成员
        /// <summary>
        /// The single control every operation goes through; it is built by the parameterless
        /// constructor or supplied by the caller.
        /// </summary>
        private AxIAUDIOX2Lib.AxiAudioX2 _audioEditor;

        /// <summary>
        /// Milliseconds between progress events. Workers divide it by 300 to get how many 300 ms
        /// sleeps run between events, so the default 1000 gives 3 sleeps, about 900 ms.
        /// </summary>
        private int _progressInterval = 1000;
        /// <summary>
        /// The one worker thread; each start method joins it before replacing it, so only one
        /// worker runs at a time.
        /// </summary>
        private Thread _processThread;
        /// <summary>
        /// The last format applied, which lets SetRecordFileFormat skip reprogramming the control
        /// when the same format is requested again.
        /// </summary>
        private SpeechFileFormat _recordFileFormat;
        /// <summary>
        /// Set by Record and SoundDeviceAutoTest; both the worker's finish step and Stop save the
        /// recording to this path.
        /// </summary>
        private string _recordFileName;
        /// <summary>
        /// Set by SoundDeviceAutoTest and called by its worker after saving, to judge the test
        /// recording.
        /// </summary>
        private CheckRecHandler _checkRecord;
        /// <summary>
        /// A 1x1 hidden form that only hosts the control created by the parameterless constructor.
        /// </summary>
        private Form _hostForm;
        /// <summary>
        /// True only when this instance created the control itself; Dispose disposes the control
        /// only in that case.
        /// </summary>
        private bool AudioEditorCreate;
        /// <summary>
        /// 进程委托
        /// </summary>
        /// <param name="threadProcessArgs">不定参数</param>
        private delegate void ThreadProcess(params object[] threadProcessArgs);
        /// <summary>
        /// Collects the lines captured by OutputHandler. It is static, so every instance and every
        /// call of WinExecAndWait32 shares it.
        /// </summary>
        private static string StrOutput = string.Empty;
        /// <summary>
        /// 线程工作类
        /// </summary>
        private class ThreadWork
        {
            /// <summary>
            /// 构造
            /// </summary>
            /// <param name="threadProcess">进程</param>
            /// <param name="threadProcessArgs">不定参数数组</param>
            public ThreadWork(ThreadProcess threadProcess, params object[] threadProcessArgs)
            {
                // DoWorK later passes this array as the delegate's params. For example, new
                // ThreadWork(RecordProcess, 5) stores { 5 }, which the worker reads as
                // threadProcessArgs[0].
                this.threadProcessArgs = threadProcessArgs;
                this.threadProcess = threadProcess;
            }
            /// <summary>
            /// 不定参数
            /// </summary>
            public object[] threadProcessArgs;
            /// <summary>
            /// 线程处理函数
            /// </summary>
            public ThreadProcess threadProcess;
            /// <summary>
            /// Gives Thread a parameterless entry point; it runs the stored delegate with the
            /// stored arguments on the new thread.
            /// </summary>
            public void DoWorK()
            {
                threadProcess(threadProcessArgs);
            }
        }
        #endregion

        #region 构造，使用OCX

        /// <summary>
        /// 构造函数
        /// </summary>
        public SpeechImp()
        {
            try
            {
                // Runs before the control is created, so the control can be registered when it is
                // found under the Addin folder.
                AutoInstall();
                _hostForm = new Form();
                _hostForm.ShowInTaskbar = false;
                _hostForm.Enabled = false;
                _hostForm.FormBorderStyle = FormBorderStyle.None;
                // The host form is hidden, disabled, borderless and 1x1, so nothing usable appears
                // even while it is shown for a moment below.
                _hostForm.Width = 1;
                _hostForm.Height = 1;
                _audioEditor = new AxiAudioX2();
                _audioEditor.Parent = _hostForm;
                // Showing and then hiding the form makes its window and the child control get
                // created, while leaving nothing on screen.
                _hostForm.Show();
                _hostForm.Hide();
                _audioEditor.Visible = false;
                // Waveform drawing stays off while the control is invisible; the Visible property
                // turns it on and off together with visibility.
                _audioEditor.IsDrawWav = 0;
                _audioEditor.NewDataComing += new _DiAudioX2Events_NewDataComingEventHandler(_audioEditor_NewDataComing);
                AudioEditorCreate = true;
            }
            catch (Exception ex)
            {
                // Any setup failure, including a registration or creation error, comes out as
                // SpeechException, with the inner message and stack trace in the text.
                throw new SpeechException(string.Format("Speech Init Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        /// <summary>
        /// 构造函数(用已存在的音频编辑器)
        /// </summary>
        public SpeechImp(AxIAUDIOX2Lib.AxiAudioX2 audioEditor)
        {
            // No host form is built on this path and AudioEditorCreate stays false, so the caller
            // keeps ownership of the control.
            _audioEditor = audioEditor;
            _audioEditor.NewDataComing += new _DiAudioX2Events_NewDataComingEventHandler(_audioEditor_NewDataComing);
            AudioEditorCreate = false;
        }

        /// <summary>
        /// For each buffer the control reports, this allocates GetRecBufferSize bytes and wraps
        /// them in a VariantWrapper so the control can fill them by ref. It asks for index e.bufNum
        /// - 1 and forwards the array left in rec_data to RecordDataCallBack subscribers.
        /// </summary>
        void _audioEditor_NewDataComing(object sender, _DiAudioX2Events_NewDataComingEvent e)
        {
            int bufferSize =  _audioEditor.GetRecBufferSize();
            byte[] bytes=new byte[bufferSize];
            object rec_data = new VariantWrapper(bytes);
            _audioEditor.GetRecData(e.bufNum-1,ref rec_data);
           
            if (RecordDataCallBack != null)
            {
                RecordDataCallBack((byte[])rec_data);
            }
        }
        #endregion

        #region 自动加载OCX
        /// <summary>
        /// 自动加载OCX
        /// </summary>
        private void AutoInstall()
        {
            // Steps up from the base directory. With a base ending in a separator, such as
            // D:\Prog\bin\, the first cut gives D:\Prog\bin and the second gives D:\Prog, so the
            // path becomes D:\Prog\Addin\AudioEditor.ocx.
            string str = AppDomain.CurrentDomain.BaseDirectory;
            str = str.Substring(0, str.LastIndexOf('\\'));
            str = str.Substring(0, str.LastIndexOf('\\'));
            string name = Path.Combine(str, @"Addin\AudioEditor.ocx");
            if (File.Exists(name))
            {
                try
                {
                    // Registers the control silently with regsvr32 /s and waits for it to exit.
                    // The path is quoted so spaces survive, and any exception is swallowed, so a
                    // failed registration surfaces later as a creation error.
                    WinExecAndWait32("regsvr32", "\"" + name + "\" /s", ProcessWindowStyle.Hidden);
                }
                catch { }
            }
        }
        #endregion


        /// <summary>
        /// 设置录音文件格式
        /// </summary>
        private void SetRecordFileFormat(SpeechFileFormat recordFileFormat)
        {
            // Reprograms the control only when the format differs from the last one applied.
            if (_recordFileFormat != recordFileFormat)
            {
                _recordFileFormat = recordFileFormat;
                switch (recordFileFormat)
                {
                    // Each case sets the sample rate and sample width; for example, SFFT_0816
                    // gives 8000 samples per second at 16 bits. Any other value is stored but
                    // leaves the control unchanged.
                    case SpeechFileFormat.SFFT_1616:
                        {
                            _audioEditor.RecSamplesPerSec = 16000;
                            _audioEditor.SampleWidth=16;
                            break;
                        }
                    case SpeechFileFormat.SFFT_1608:
                        {
                            _audioEditor.RecSamplesPerSec = 16000;
                            _audioEditor.SampleWidth = 8;
                            break;
                        }
                    case SpeechFileFormat.SFFT_0816:
                        {
                            _audioEditor.RecSamplesPerSec = 8000;
                            _audioEditor.SampleWidth = 16;
                            break;
                        }
                    case SpeechFileFormat.SFFT_0808:
                        {
                            _audioEditor.RecSamplesPerSec = 8000;
                            _audioEditor.SampleWidth = 8;
                            break;
                        }
                }
            }
        }

        #region ISpeech 成员

        public void Play(string fileName)
        {
            // A current playback or pause is stopped first; a running recording is not stopped
            // here.
            if (State == SpeechStatus.Play || State == SpeechStatus.Pause)
            {
                Stop();
            }

            if (!File.Exists(fileName))
                throw new FileNotFoundException(fileName);

            // Waits for the previous worker to end. If a recording or test is running, this blocks
            // until its time is up or it is stopped.
            if (_processThread != null)
            {
                _processThread.Join();
            }
            try
            {
                _audioEditor.OpenFile(fileName);
                int len = (int)Math.Truncate(_audioEditor.AudioLength);
                // Playback starts before the worker starts, so the worker's first State check sees
                // Play and enters its loop.
                _audioEditor.Play();
                _processThread = null;
                _processThread = new Thread(new ThreadWork(new ThreadProcess(PlayProcess), len).DoWorK);
                _processThread.Start();
            }
            catch (Exception ex)
            {
                throw new SpeechPlayException(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        /// <summary>
        /// start and end are in seconds: each is multiplied by the file's samples per second to get
        /// a sample index. At 16000 Hz, start 1.5 and end 3 select samples 24000 to 48000.
        /// fileLength returns the control's AudioLength for the opened file.
        /// </summary>
        public void PlayRange(string fileName, float start, float end, out float fileLength)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException(fileName);

            // Only a paused operation is stopped. If a playback is running, the Join below blocks
            // until it ends on its own.
            if (State == SpeechStatus.Pause)
            {
                Stop();
            }
            if (_processThread != null)
            {
                _processThread.Join();
            }
            try
            {
                _audioEditor.OpenFile(fileName);
                int selSample = _audioEditor.nSamplesPerSec;
                fileLength = _audioEditor.AudioLength;
                _audioEditor.SetSelectRange((int)Math.Truncate(selSample * start), (int)Math.Truncate(selSample * end));
                _audioEditor.Play();
                _processThread = null;
                _processThread = new Thread(new ThreadWork(new ThreadProcess(PlayProcess), end - start).DoWorK);
                _processThread.Start();
            }
            catch (Exception ex)
            {
                throw new SpeechPlayException(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        public event EventHandler<ProcValueChangedArgs> Playing;
        public event EventHandler Played;

        /// <summary>
        /// Plays through SoundPlayer, separately from the control and the worker thread, so State
        /// and the playback events are not affected. SoundPlayer.Play returns without waiting for
        /// the sound to finish.
        /// </summary>
        public void PlayMiniFile(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException(fileName);
            try
            {
                SoundPlayer soundPlayer = new SoundPlayer();
                soundPlayer.SoundLocation = fileName;
                soundPlayer.Play();
            }
            catch (Exception ex)
            {
                throw new SpeechException(string.Format("PlayMiniFile Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }
        /// <summary>
        /// 播放进程
        /// </summary>
        /// <param name="threadProcessArgs">不定参数</param>
        private void PlayProcess(params object[] threadProcessArgs)
        {
            // While State is Play, each round makes procInterval sleeps of 300 ms, raising
            // MeterChanged with the energy rounded up after each sleep, then raises Playing with
            // the position truncated. While paused, it only sleeps 300 ms per round.
            int procInterval = ProgressInterval / 300;
            try
            {
                while (State == SpeechStatus.Play || State == SpeechStatus.Pause)
                {
                    if (State == SpeechStatus.Play)
                    {
                        for (int i = 0; i < procInterval; i++)
                        {
                            Thread.Sleep(300);

                            if (MeterChanged != null)
                            {
                                MeterChanged(this, new ProcValueChangedArgs((int)Math.Ceiling(_audioEditor.CurAudioEnergy)));
                            }
                        }
                        if (Playing != null)
                        {
                            Playing(this, new ProcValueChangedArgs((int)Math.Truncate(_audioEditor.CurrentPosition)));
                        }
                    }
                    else
                    {
                        Thread.Sleep(300);
                    }
                }
                // Played is raised whenever the state leaves Play and Pause, whether playback
                // ended on its own or through Stop.
                if (Played != null)
                {
                    Played(this, new EventArgs());
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {

                Trace.WriteLine(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// 开始录音
        /// </summary>
        /// <param name="format">保存文件格式</param>
        /// <param name="fileName">保存文件名</param>
        /// <param name="recordLength">录音长度,以秒为单位</param>
        public void Record(SpeechFileFormat format, string fileName, int recordLength)
        {
            // Only a paused operation is stopped before recording; an active playback makes the
            // Join below wait until it ends.
            if (State == SpeechStatus.Pause)
            {
                Stop();
            }
            if (_processThread != null)
            {
                _processThread.Join();
            }
            try
            {
                // The file name is stored before the worker starts, because both the worker and
                // Stop save to it.
                _recordFileName = fileName;
                SetRecordFileFormat(format);
                _audioEditor.Recorder();
                _processThread = null;
                // recordLength is in seconds; the worker converts it to milliseconds.
                _processThread = new Thread(new ThreadWork(new ThreadProcess(RecordProcess), recordLength).DoWorK);
                _processThread.Start();
            }
            catch (Exception ex)
            {
                throw new SpeechRecordException(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        /// <summary>
        /// 录音
        /// </summary>
        public void Record(string fileName, int recordLength)
        {
            // Uses SFFT_0816, which SetRecordFileFormat maps to 8000 samples per second at 16
            // bits.
            Record(SpeechFileFormat.SFFT_0816, fileName, recordLength);
        }
        public event EventHandler<ProcValueChangedArgs> Recording;
        public event EventHandler Recorded;

        private void RecordProcess(params object[] threadProcessArgs)
        {
            // The limit is in milliseconds: 5 seconds gives 5000. Elapsed time is checked only
            // after each block of sleeps. With the default 900 ms blocks, a 5-second recording
            // ends after about six blocks, roughly 5400 ms.
            int len = (int)threadProcessArgs[0] * 1000;
            int procInterval = ProgressInterval / 300;
            int curLen = 0;
            int startTick = System.Environment.TickCount;
            try
            {
                while (curLen < len)
                {
                    for (int i = 0; i < procInterval; i++)
                    {
                        Thread.Sleep(300);

                        if (MeterChanged != null)
                        {
                            MeterChanged(this, new ProcValueChangedArgs((int)Math.Ceiling(_audioEditor.CurAudioEnergy)));
                        }
                    }
                    curLen = System.Environment.TickCount - startTick;

                    // Leaving Record for any other state ends the loop early. This happens after
                    // Stop, and after Pause if the control then reports a status other than 0.
                    if (State != SpeechStatus.Record)
                        break;

                    if (Recording != null)
                    {
                        // Progress reports whole seconds elapsed, for example 1800 ms gives 1.
                        Recording(this, new ProcValueChangedArgs(curLen / 1000));
                    }
                }
                // Finishing always stops the control and saves to _recordFileName, even when Stop
                // already saved, and then raises Recorded.
                _audioEditor.StopRecord();
                _audioEditor.SaveFile(this._recordFileName);
                if (Recorded != null)
                {
                    Recorded(this, new EventArgs());
                }

            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {

                Trace.WriteLine(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace));
            }
        }



        /// <summary>
        /// 自动检测麦克风与硬件是否正常
        /// </summary>
        public void SoundDeviceAutoTest(string fileName, int recordLength, CheckRecHandler checkRec)
        {
            // Runs the test with automatic gain tuning turned on.
            SoundDeviceAutoTest(fileName, recordLength, checkRec, true);
        }

        /// <summary>
        /// Unlike Record, this does not stop a paused operation first; it only joins the previous
        /// worker. The test always records at SFFT_1616, which is 16000 samples per second at 16
        /// bits, after selecting the microphone and applying or clearing tuning.
        /// </summary>
        public void SoundDeviceAutoTest(string fileName, int recordLength, CheckRecHandler checkRec, bool isAutoTuneUp)
        {
            if (_processThread != null)
            {
                _processThread.Join();
            }
            try
            {
                _checkRecord = checkRec;
                _recordFileName = fileName;
                _audioEditor.SelectMicphone();
                AutoTuneUp(isAutoTuneUp);
                SetRecordFileFormat(SpeechFileFormat.SFFT_1616);
                _audioEditor.Recorder();
                _processThread = null;
                _processThread = new Thread(new ThreadWork(new ThreadProcess(SoundDeviceAutoTestProcess), recordLength).DoWorK);
                _processThread.Start();
            }
            catch (Exception ex)
            {
                throw new SpeechTestSoundException(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        public event EventHandler<ProcValueChangedArgs> SoundDeviceAutoTesting;
        public event EventHandler<SoundTestedArgs> SoundDeviceAutoTested;





        /// <summary>
        /// true turns on the Accu feature and AGC with fixed settings; false turns both off. The
        /// test worker calls this with false after each test, so tuning does not carry into later
        /// recordings.
        /// </summary>
        public void AutoTuneUp(bool flag)
        {
            try
            {
                if (flag)
                {
                    //开启AGC
                    _audioEditor.SetAccuEnabled(1);
                    _audioEditor.SetAccuAttackTime(100);
                    _audioEditor.SetAccuAttackLevel(-45);
                    _audioEditor.SetAGCEnabled(1);//设置开启AGC
                    _audioEditor.SetAGCLowLevel(64); //最低
                    _audioEditor.SetAGCHighLevel(68);//最高
                    _audioEditor.SetAGCAttackTime(250);//攻击时间
                }
                else
                {
                    _audioEditor.SetAccuEnabled(0);
                    _audioEditor.SetAGCEnabled(0);
                }
            }
            catch (Exception ex)
            {
                throw new SpeechException(string.Format("AutoTuneUp Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        private void SoundDeviceAutoTestProcess(params object[] threadProcessArgs)
        {
            // Uses the same timing loop as RecordProcess, but raises SoundDeviceAutoTesting with
            // the whole seconds elapsed.
            int len = (int)threadProcessArgs[0] * 1000;
            int procInterval = ProgressInterval / 300;
            int curLen = 0;
            int startTick = System.Environment.TickCount;
            try
            {
                while (curLen < len)
                {
                    for (int i = 0; i < procInterval; i++)
                    {
                        Thread.Sleep(300);

                        if (MeterChanged != null)
                        {
                            MeterChanged(this, new ProcValueChangedArgs((int)Math.Ceiling(_audioEditor.CurAudioEnergy)));
                        }
                    }
                    curLen = System.Environment.TickCount - startTick;

                    if (State != SpeechStatus.Record)
                        break;

                    if (SoundDeviceAutoTesting != null)
                    {
                        SoundDeviceAutoTesting(this, new ProcValueChangedArgs(curLen / 1000));
                    }
                }
                // Without a callback the result is code 1 and min 0. Otherwise the callback judges
                // the saved file and returns the code, with min through its out parameter.
                int resultCode = 1;
                int min = 0;
                _audioEditor.StopRecord();
                _audioEditor.SaveFile(this._recordFileName);
                if (this._checkRecord != null)
                {
                    resultCode=this._checkRecord(this._recordFileName, out min);
                }
                // If any step before this throws, the error only goes to Trace: tuning stays as
                // set and no SoundDeviceAutoTested event is raised.
                AutoTuneUp(false);

                if (this.SoundDeviceAutoTested != null)
                {

                    SoundDeviceAutoTested(this, new SoundTestedArgs(resultCode,min));
                }

            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {

                Trace.WriteLine(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// 停止当前录音或播放操作，直接关闭录音或播放文件；（如果是录音操作，会自动保存录音到文件）
        /// </summary>
        public void Stop()
        {
            try
            {
                // A recording is stopped and saved. Playback or a pause is stopped without saving.
                // In any other state nothing happens. The worker sees the state change on its next
                // check and finishes.
                if (State == SpeechStatus.Record)
                {
                    _audioEditor.StopRecord();
                    _audioEditor.SaveFile(this._recordFileName);
                }
                else if (State == SpeechStatus.Play
                    || State == SpeechStatus.Pause)
                {
                    _audioEditor.StopPlay();
                }
            }
            catch (ThreadAbortException Ex)
            {
                Console.WriteLine("ThreadAbortException:{0}", Ex.Message);
            }
            catch (Exception ex)
            {

                throw new SpeechException(string.Format("Stop Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        /// <summary>
        /// 暂停当前录音或播放操作，转入暂停状态
        /// </summary>
        public void Pause()
        {
            try
            {
                if (State == SpeechStatus.Record)
                {
                    // Both branches raise Pausing after the control pauses. For a recording, the
                    // worker ends and saves once the control stops reporting status 0.
                    _audioEditor.PauseRecorder();
                    if (Pausing != null)
                    {
                        Pausing(this, new EventArgs());
                    }
                }
                else if (State == SpeechStatus.Play)
                {
                    _audioEditor.PausePlay();
                    if (Pausing != null)
                    {
                        Pausing(this, new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {

                throw new SpeechException(string.Format("Pause Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        /// <summary>
        /// 从暂停中回复播放操作
        /// </summary>
        public void Resume()
        {
            try
            {

                // The test is true only when State is Pause; only playback is resumed, and the
                // event raised after resuming is Paused.
                if (State != SpeechStatus.Record
                    && State == SpeechStatus.Pause)
                {
                    _audioEditor.ResumePlay();
                    if (Paused != null)
                    {
                        Paused(this, new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {

                throw new SpeechException(string.Format("Resume Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        public event EventHandler Pausing;
        public event EventHandler Paused;

        /// <summary>
        /// 获取音频长度
        /// </summary>
        public int GetAudioLength(string fileName)
        {
            // Works only when idle, because opening a file here replaces whatever file the control
            // holds.
            if (State != SpeechStatus.Idle)
            {
                throw new NotSupportedException();
            }

            try
            {

                _audioEditor.OpenFile(fileName);
                // The control's length is truncated to an integer.
                return (int)Math.Truncate(_audioEditor.AudioLength);
            }
            catch (Exception ex)
            {
                throw new SpeechException(string.Format("GetAudioLength Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        /// <summary>
        /// 把Wav文件转换成Mp3文件
        /// </summary>
        public void ChangeWavToMp3(string wavFileName, string mp3FileName)
        {
            if (!File.Exists(wavFileName))
                throw new FileNotFoundException(wavFileName);

            // A paused operation is stopped and any worker joined before the file is opened. The
            // control is closed after conversion, so it holds no file afterwards.
            if (State == SpeechStatus.Pause)
            {
                Stop();
            }
            if (_processThread != null)
            {
                _processThread.Join();
            }
            try
            {
                _audioEditor.OpenFile(wavFileName);
                _audioEditor.ChangeToMp3(mp3FileName);
                _audioEditor.Close();
            }
            catch (Exception ex)
            {
                throw new SpeechException(string.Format("ChangeWavToMp3 Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }


        /// <summary>
        /// 表头变更事件
        /// </summary>
        public event EventHandler<ProcValueChangedArgs> MeterChanged;

        /// <summary>
        /// Visibility and waveform drawing are switched together.
        /// </summary>
        public bool Visible { get { return _audioEditor.Visible; } set { _audioEditor.Visible = value; if (_audioEditor.Visible) _audioEditor.IsDrawWav = 1; else _audioEditor.IsDrawWav = 0; } }

        public int ProgressInterval
        {
            get { return _progressInterval; }
            // Rounds down to a multiple of 300: 1000 becomes 900 and 700 becomes 600.
            set { _progressInterval = (value / 300) * 300; }
        }

        public SpeechStatus State
        {
            get
            {
                SpeechStatus status = SpeechStatus.Idle;
                try
                {
                    // Maps the control's status codes: 0 to Record, 1 to Play, 2 to Pause,
                    // anything else to Idle. If reading the status throws, the result is Idle,
                    // which also ends every worker loop.
                    switch (_audioEditor.CurrentStatus)
                    {
                        case 0:
                            status = SpeechStatus.Record;
                            break;
                        case 1:
                            status = SpeechStatus.Play;
                            break;
                        case 2:
                            status = SpeechStatus.Pause;
                            break;
                        default:
                            status = SpeechStatus.Idle;
                            break;
                    }
                }
                catch { }
                return status;
            }
        }

        /// <summary>
        /// 重置，停止当前操作，并且松开句柄占用
        /// </summary>
        public void Reset()
        {
            if (_processThread != null)
            {
                // The worker is aborted before Stop, so its finish steps (saving, Recorded,
                // Played, the test result) do not run. Stop then saves a recording or stops
                // playback.
                _processThread.Abort();
            }
            Stop();
        }

        /// <summary>
        /// 设置录音回调函数
        /// </summary>
        public event RecordDataCallback RecordDataCallBack;

        /// <summary>
        /// PlayVolume 
        /// </summary>
        public int PlayVolume
        {
            // Maps 0–100 to the control's 0–65535 range with integer division. Setting 50 stores
            // 32767; reading that back gives 3276700 / 65535 = 49.
            get { return _audioEditor.Volume * 100 / 65535; }
            set { _audioEditor.Volume = 65535 * value / 100; }
        }

        public int RecordVolume
        {
            get
            {

                return 0;
            }
            set
            {
            }
        }

        public void Close()
        {
            // Closes the file held by the control; the worker thread is neither checked nor
            // stopped.
            _audioEditor.Close();
        }
        #region IDisposable 成员


        public void Dispose()
        {
            try
            {
                // A live worker is aborted, then polled for up to 3000 ms; the wait result is not
                // used.
                if (_processThread != null)
                {
                    if (_processThread.IsAlive)
                    {
                        _processThread.Abort();
                        WaitForThreadStop(_processThread, 3000);
                    }
                }
                Stop();
                // A new delegate for the same target and method compares equal to the one added,
                // so this removal takes effect.
                this._audioEditor.NewDataComing -= new _DiAudioX2Events_NewDataComingEventHandler(_audioEditor_NewDataComing);
                // A control supplied by the caller is left undisposed.
                if (AudioEditorCreate)
                {
                    this._audioEditor.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including from Stop, is rethrown as SpeechException.
                throw new SpeechException(string.Format("Speech Dispose,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }

        }
        /// <summary>
        /// 等待线程退出，如果超过指定时间，则返回1
        /// </summary>
        /// <param name="thread"></param>
        /// <param name="timeout">指定时间</param>
        /// <returns>线程退出返回0，否则返回1</returns>
        private static int WaitForThreadStop(Thread thread, int timeout)
        {
            // Polls every 100 ms, and i counts the milliseconds slept. If the thread stops during
            // the fifth sleep, the loop exits with i = 500 and returns 0. If it is still running
            // after 30 sleeps with timeout 3000, i = 3000 and the result is 1.
            int i = 0;
            while (i < timeout && thread.ThreadState != System.Threading.ThreadState.Stopped)
            {
                i += 100;
                Thread.Sleep(100);
            }
            return (i < timeout ? 0 : 1);
        }
        #endregion




        /// <summary>
        /// 运行cmd命令，并结束命令返回值
        /// </summary>
        /// <param name="FileName">指令，如：ping</param>
        /// <param name="Args">参数</param>
        /// <param name="Style">指定启动进程的窗口状态窗口状态，此处使用 Hidden 隐藏该任务。</param>
        public static bool WinExecAndWait32(string FileName, string Args, ProcessWindowStyle Style)
        {
            // Discards the output and exit code; the result is only whether the process started
            // and was waited for.
            string OutPut = string.Empty;
            int ExitCode = -1;
            return WinExecAndWait32(FileName, Args, Style, ref OutPut, ref ExitCode);
        }


        /// <summary>
        /// 运行cmd命令，并结束命令返回值（重载）
        /// </summary>
        /// <param name="FileName">指令，如：ping</param>
        /// <param name="Args">参数</param>
        /// <param name="Style">指定启动进程的窗口状态窗口状态，此处使用 Hidden 隐藏该任务。</param>
        /// <param name="OutPut">输出执行结果</param>
        /// <param name="ExitCode">执行命令的退出代码</param>
        public static bool WinExecAndWait32(string FileName, string Args, ProcessWindowStyle Style, ref string OutPut, ref int ExitCode)
        {
            // Output redirection requires UseShellExecute false. The working directory is fixed at
            // C:\, and each output line goes to the shared StrOutput through OutputHandler.
            bool RunResult = false;
            ProcessStartInfo start = new ProcessStartInfo();
            start.FileName = FileName;
            start.Arguments = Args;
            start.WorkingDirectory = @"C:\";
            start.RedirectStandardOutput = true; //  重定向输出
            start.UseShellExecute = false;//输入false，不启用操作系统外壳程序启动进程
            start.WindowStyle = Style;  //窗口状态
            start.CreateNoWindow = true; //启动进程时不会显示新窗口

            Process p = new Process();
            p.StartInfo = start;
            //获取输出信息
            p.OutputDataReceived += new DataReceivedEventHandler(OutputHandler);
            StrOutput = string.Empty;
            OutPut = string.Empty;
            // 65535 stays as the exit code when the process cannot be started.
            ExitCode = 65535;

            try
            {
                p.Start();           //启动进程
                p.BeginOutputReadLine(); //开始 异步读取 操作
                // WaitForExit with no timeout also waits for the asynchronous output events to
                // finish, so StrOutput holds the full output when it is copied.
                p.WaitForExit();  //等待关联进程退出。

                ExitCode = p.ExitCode;
                OutPut = StrOutput;
                p.Close();
                RunResult = true;
            }
            catch (Win32Exception In)
            {
                RunResult = false;
                OutPut = In.Message;
            }
            return RunResult;
        }

        /// <summary>
        /// 捕获输出
        /// </summary>
        private static void OutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            // Skips null lines, which mark the end of the stream, and empty lines; each kept line
            // is appended with CRLF.
            if (!String.IsNullOrEmpty(outLine.Data))
            {
                StrOutput = String.Format("{0}{1}\r\n", StrOutput, outLine.Data);
            }
        }


        #endregion

        #region ISpeech成员


        public void SetPlayVolume(int value)
        {
        }

        public float GetAudioLen(string fileName)
        {
            return 0;
        }

        #endregion
    }
}
