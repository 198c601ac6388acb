using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Media;
using System.ComponentModel.Composition;

namespace MelroFen.Speech
{
    public class SpeechDLL : ISpeech, IDisposable, ISoundTest
    {
        internal static class Constants
        {
            public const int METER_INTERVAL = 300;
            public const int MILLISECONDS_PER_SECOND = 1000;
            public const int CONST_FQ_16_KHZ = 16000;
            public const int CONST_FQ_08_KHZ = 8000;
            public const int CONST_BPS_16_BIT = 16;
            public const int CONST_BPS_08_BIT = 8;
            public const int ABORT_THREAD_TIMEOUT = 3000;   // 3 seconds
        }

        private class ThreadWork
        {
            public object[] threadProcessArgs;
            public ThreadProcess threadProcess;

            public ThreadWork(ThreadProcess threadProcess, params object[] threadProcessArgs)
            {
                this.threadProcessArgs = threadProcessArgs;
                this.threadProcess = threadProcess;
            }
            public void DoWorK()
            {
                this.threadProcess.Invoke(this.threadProcessArgs);
            }
        }

        #region 声明变量和常量
        private string _recordFileName = string.Empty;
        // 定义进度刷新时间，单位为毫秒*300，默认为1000毫秒
        private int _progressInterval = 1000;
        private Thread _processThread;
        private delegate void ThreadProcess(params object[] threadProcessArgs);

        private CheckRecHandler _checkRecord;

        private PlayRecordDllImport.SoundInCallBackFun _soundInCallBackFun;
        private PlayRecordDllImport.EndPlayCallBackFun _endPlayCallBackFun;
        #endregion

        #region 构造方法
        public SpeechDLL()
        {
            this.Init();
        }

        [HandleProcessCorruptedStateExceptions]
        private void Init()
        {
            try
            {
                _soundInCallBackFun = new PlayRecordDllImport.SoundInCallBackFun(SoundInCallBackFun);
                _endPlayCallBackFun = new PlayRecordDllImport.EndPlayCallBackFun(EndPlayCallBackFun);
                PlayRecordDllImport.SetSoundInCallBackInfo(_soundInCallBackFun, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw new InvalidProgramException("SpeechDLL constructor failed!");
            }
        }

        private int SoundInCallBackFun(IntPtr buffer, uint buffSize, IntPtr userdata)
        {
            byte[] buff = new byte[buffSize];
            Marshal.Copy(buffer, buff, 0, (int)buffSize);
            if (RecordDataCallBack != null)
            {
                RecordDataCallBack(buff);
            }
            return 0;
        }
        private int EndPlayCallBackFun(IntPtr UserData)
        {
            return 0;
        }
        #endregion

        #region 放音相关

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="fileName"></param>
        public void Play(string fileName)
        {
            this.Stop();

            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }

            if (_processThread != null && _processThread != Thread.CurrentThread)
            {
                _processThread.Join();
            }
            try
            {
                PlayRecordDllImport.Play(fileName);

                int totalMillSeconds = GetAudioLength(fileName);
                _processThread = null;
                _processThread = new Thread(new ThreadWork(PlayProcess, totalMillSeconds).DoWorK);
                _processThread.Start();

            }
            catch (Exception ex)
            {
                throw new SpeechPlayException(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }
        /// <summary>
        /// 区间播放
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="fileLength"></param>
        public void PlayRange(string fileName, float start, float end, out float fileLength)
        {
            this.Stop();

            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }

            if (_processThread != null && _processThread != Thread.CurrentThread)
            {
                _processThread.Join();
            }
            try
            {
                fileLength = end - start;
                PlayRecordDllImport.PlayRange(fileName, (int)(start * 1000), (int)(end * 1000),
                    Play_Index_Kind.PosByMs);
                _processThread = null;
                _processThread = new Thread(new ThreadWork(PlayProcess, (end - start)).DoWorK);
                _processThread.Start();

            }
            catch (Exception ex)
            {
                throw new SpeechPlayException(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }
        /// <summary>
        /// 播放事件,可获得播放进度
        /// </summary>
        public event EventHandler<ProcValueChangedArgs> Playing;
        /// <summary>
        /// 播放完成事件
        /// </summary>
        public event EventHandler Played;

        /// <summary>
        /// 使用另一个播放，主要是为了不播放提示音
        /// </summary>
        /// <param name="fileName"></param>
        public void PlayMiniFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }

            try
            {
                SoundPlayer fileSoundPlayer = new SoundPlayer();   //实例化SoundPlayer类
                fileSoundPlayer.SoundLocation = fileName;   //也可赋值为WAV文件的Url
                fileSoundPlayer.Play();  //播放声音文件
            }
            catch (Exception ex)
            {
                throw new SpeechException(string.Format("PlayMiniFile Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }

        }

        /// <summary>
        /// 进度线程
        /// </summary>
        /// <param name="threadProcessArgs"></param>
        private void PlayProcess(params object[] threadProcessArgs)
        {
            // 计算sleep次数
            int sleepCount = this.ProgressInterval / Constants.METER_INTERVAL;
            try
            {
                while (State == SpeechStatus.Play || State == SpeechStatus.Pause)
                {
                    if (SpeechStatus.Play == State)
                    {
                        for (int i = 0; i < sleepCount; i++)
                        {
                            Thread.Sleep(Constants.METER_INTERVAL);
                            if (this.MeterChanged != null)
                            {
                                this.MeterChanged(
                                    this,
                                    new ProcValueChangedArgs((int)Math.Ceiling(GetEnergy())));
                            }
                        }

                        // 发出播放进度事件
                        if (this.Playing != null)
                        {
                            this.Playing(this, new ProcValueChangedArgs(this.GetPlayPosInMS() / 1000));
                        }
                    }
                    else
                    {
                        Thread.Sleep(Constants.METER_INTERVAL);
                    }
                }

                if (this.Played != null)
                {
                    this.Played(this, new EventArgs());
                }
            }
            catch (ThreadAbortException)
            {
#if DEBUG
                Console.WriteLine("Abort SpeechDLL PlayProcess.");
#endif
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// 播放进度，单位为ms
        /// </summary>
        /// <returns></returns>
        private int GetPlayPosInMS()
        {
            int pos = 0;
            var now = PlayRecordDllImport.GetStatus();
            if (now == PlayRecordState.Playing || now == PlayRecordState.PlayPaused)
            {
                pos = PlayRecordDllImport.GetPlayPosInMS();
            }

            return pos;
        }

        /// <summary>
        /// 获取音频能量
        /// </summary>
        /// <returns>
        /// 状态为Playing或Recording时返回能量值，否则返回0
        /// </returns>
        private float GetEnergy()
        {
            float energy = 0;
            var now = PlayRecordDllImport.GetStatus();
            if (now == PlayRecordState.Playing ||
                now == PlayRecordState.Recording)
            {
                energy = PlayRecordDllImport.GetEnergy();
            }

            return energy;
        }

        #endregion

        #region 录音相关

        /// <summary>
        /// 录音
        /// </summary>
        /// <param name="fileName">录音文件</param>
        /// <param name="recordLength">录音时长</param>
        public void Record(string fileName, int recordLength)
        {
            this.Record(SpeechFileFormat.SFFT_0816, fileName, recordLength);
        }

        public void Record(SpeechFileFormat format, string fileName, int recordLength)
        {
            this.Stop();

            if (_processThread != null)
            {
                _processThread.Abort();
            }

            try
            {
                _recordFileName = fileName;

                this.RecordWithFormat(_recordFileName, format);
                _processThread = null;
                _processThread = new Thread(new ThreadWork(RecordProcess, recordLength).DoWorK);
                _processThread.Start();
            }
            catch (Exception ex)
            {
                throw new SpeechRecordException(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }
        /// <summary>
        /// 录音格式
        /// </summary>
        /// <param name="recordFileFormat"></param>
        private void RecordWithFormat(string fileName, SpeechFileFormat recordFileFormat)
        {
            switch (recordFileFormat)
            {
                case SpeechFileFormat.SFFT_1616:
                    PlayRecordDllImport.RecordWithFormat(fileName, 16000, 16, 1);
                    break;
                case SpeechFileFormat.SFFT_1608:
                    PlayRecordDllImport.RecordWithFormat(fileName, 16000, 8, 1);
                    break;
                case SpeechFileFormat.SFFT_0816:
                    PlayRecordDllImport.RecordWithFormat(fileName, 8000, 16, 1);
                    break;
                case SpeechFileFormat.SFFT_0808:
                    PlayRecordDllImport.RecordWithFormat(fileName, 8000, 8, 1);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// 开始录制进度事件
        /// </summary>
        public event EventHandler<ProcValueChangedArgs> Recording;
        /// <summary>
        /// 录制完成事件
        /// </summary>
        public event EventHandler Recorded;

        /// <summary>
        /// 录音进度线程
        /// </summary>
        /// <param name="threadProcessArgs"></param>
        private void RecordProcess(params object[] threadProcessArgs)
        {
            // 转化为毫秒
            int recordLength = (int)(threadProcessArgs[0]) * Constants.MILLISECONDS_PER_SECOND;

            // 计算sleep次数
            int sleepCount = this.ProgressInterval / Constants.METER_INTERVAL;

            int now = 0;
            int startTime = Environment.TickCount;

            try
            {
                SpeechStatus curStatus = SpeechStatus.Idle;
                while (now < recordLength)
                {
                    curStatus = this.State;
                    if (curStatus == SpeechStatus.Pause)
                    {
                        Thread.Sleep(Constants.METER_INTERVAL);
                        recordLength += Constants.METER_INTERVAL;
                        continue;
                    }
                    else if (curStatus != SpeechStatus.Record)
                    {
                        break;
                    }

                    for (int i = 0; i < sleepCount; i++)
                    {
                        Thread.Sleep(Constants.METER_INTERVAL);
                        if (this.MeterChanged != null)
                        {
                            this.MeterChanged(
                                this,
                                new ProcValueChangedArgs((int)Math.Ceiling(this.GetEnergy())));
                        }
                    }

                    now = Environment.TickCount - startTime;
                    if (this.Recording != null)
                    {
                        this.Recording(this, new ProcValueChangedArgs(now / Constants.MILLISECONDS_PER_SECOND));
                    }
                }

                PlayRecordDllImport.StopRecord();
                if (this.Recorded != null)
                {
                    this.Recorded(this, new EventArgs());
                }
            }
            catch (ThreadAbortException)
            {
#if DEBUG
                Console.WriteLine("Abort SpeechDLL RecordProcess.");
#endif
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace));
            }
        }

        #endregion

        #region   声音设备自动测试

        /// <summary>
        /// 自动测试
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="recordLength"></param>
        /// <param name="checkRec"></param>
        public void SoundDeviceAutoTest(string fileName, int recordLength, CheckRecHandler checkRec)
        {
            this.SoundDeviceAutoTest(fileName, recordLength, checkRec, true); 
        }

        /// <summary>
        /// 自动测试
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="recordLength"></param>
        /// <param name="checkRec"></param>
        /// <param name="isAutoTuneUp"></param> 
        public void SoundDeviceAutoTest(string fileName, int recordLength, CheckRecHandler checkRec, bool isAutoTuneUp)
        {
            this.Stop();

            if (_processThread != null)
            {
                _processThread.Join();
            }
            try
            {
                _checkRecord = checkRec;
                _recordFileName = fileName;
                if (!_recordFileName.EndsWith(".wav", StringComparison.CurrentCultureIgnoreCase))
                {
                    _recordFileName += ".wav";
                }
                PlayRecordDllImport.SetSoundInCallBackWithVolInfo(GainControlDllImport.GetSoundInCallBackWithVolInfo());

                int len = 1024;
                StringBuilder sbMixerDevId = new StringBuilder(len);
                PlayRecordDllImport.GetParam("m_WaveInMixerDevId", sbMixerDevId, ref len);

                GainControlDllImport.SetParam("m_WaveInMixerDevId", sbMixerDevId.ToString(), len);
                GainControlDllImport.SetParam("InitMicBoostStatus", "1", "1".Length); //不会被调小
                GainControlDllImport.SetParam("InitRecordVolume", "40000", "40000".Length); //当前默认采集音量为40%
                GainControlDllImport.SetParam("CanTryVolChangeBoostStatus", "0", "0".Length);
                GainControlDllImport.BeginGain(_recordFileName);

                PlayRecordDllImport.Record("");

                _processThread = null;
                _processThread = new Thread(new ThreadWork(SoundDeviceAutoTestProcess, recordLength).DoWorK);
                _processThread.Start();
            }
            catch (Exception ex)
            {
                throw new SpeechTestSoundException(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

				/// <summary>
				/// 自动测试进度信号
				/// </summary>
				public event EventHandler<ProcValueChangedArgs> SoundDeviceAutoTesting;

				/// <summary>
				/// 自动检测结束信号
				/// </summary>
				public event EventHandler<SoundTestedArgs> SoundDeviceAutoTested;

				
				/// <summary>
        ///  是否自动调节增益
        /// </summary>
        /// <param name="flag"></param>
        public void AutoTuneUp(bool flag)
        {
            try
            {
                if (flag)
                {
                    PlayRecordDllImport.SetParam("SetAGCEnabled", "1", "1".Length);
                }
                else
                {
                    PlayRecordDllImport.SetParam("SetAGCEnabled", "0", "0".Length);
                }
            }
            catch (Exception ex)
            {
                throw new SpeechException(string.Format("AutoTuneUp Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        private void SoundDeviceAutoTestProcess(params object[] threadProcessArgs)
        {
            // 转化为毫秒
            int recordLength = (int)(threadProcessArgs[0]) * Constants.MILLISECONDS_PER_SECOND;

            // 计算sleep次数
            int sleepCount = this.ProgressInterval / Constants.METER_INTERVAL;
            int now = 0;
            int startTime = Environment.TickCount;

            try
            {
                while (now < recordLength)
                {
                    for (int i = 0; i < sleepCount; i++)
                    {
                        Thread.Sleep(Constants.METER_INTERVAL);
                        if (this.MeterChanged != null)
                        {
                            this.MeterChanged(
                                this,
                                new ProcValueChangedArgs((int)Math.Ceiling(this.GetEnergy())));
                        }
                    }

                    now = Environment.TickCount - startTime;

                    if (State != SpeechStatus.Record)
                    {
                        break;
                    }

                    if (this.SoundDeviceAutoTesting != null)
                    {
                        this.SoundDeviceAutoTesting(this, new ProcValueChangedArgs(now / Constants.MILLISECONDS_PER_SECOND));
                    }
                }

                int ret = 1;
                int check = 0;

                PlayRecordDllImport.StopRecord();
                GainControlDllImport.EndGain();

                FileStream fsSpeech = new FileStream(_recordFileName, FileMode.Open);
                int length = (int)fsSpeech.Length;
                byte[] buffer = new byte[length];
                float fMicDBVolume = 0;
                fsSpeech.Seek(0, SeekOrigin.Begin);
                fsSpeech.Read(buffer, 0, length);
                IntPtr ptr = Marshal.AllocHGlobal(length); //分配空间
                Marshal.Copy(buffer, 0, ptr, length);
                ret = GainControlDllImport.iSECheckRec(ptr, length, ref fMicDBVolume, IntPtr.Zero);
                Marshal.FreeHGlobal(ptr);
                check = ret;
                fsSpeech.Close();

                if (SoundDeviceAutoTested != null)
                {
                    SoundDeviceAutoTested(this, new SoundTestedArgs(ret, check));
                }
            }
            catch (ThreadAbortException)
            {
#if DEBUG
                Console.WriteLine("Abort SpeechDLL SoundDeviceAutoTestProcess.");
#endif
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace));
            }
        }

        #endregion

        #region 播放、录音、测试公用相关接口

        /// <summary>
        /// 结束当前播放、录制或测试
        /// </summary>
        public void Stop()
        {
            try
            {
                while (PlayRecordDllImport.GetStatus() != PlayRecordState.Idle
                    && PlayRecordDllImport.GetStatus() != PlayRecordState.Paused)
                {

                    switch (PlayRecordDllImport.GetStatus())
                    {
                        case PlayRecordState.Recording:
                        case PlayRecordState.RecordPaused:
                            PlayRecordDllImport.StopRecord();
                            break;
                        case PlayRecordState.Playing:
                        case PlayRecordState.PlayPaused:
                            PlayRecordDllImport.StopPlay();
                            break;
                    };
                    Console.WriteLine("speech status:{0}", PlayRecordDllImport.GetStatus());
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                throw new SpeechException(string.Format("Stop Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            try
            {
                var status = this.State;
                if (status == SpeechStatus.Record)
                {
                    PlayRecordDllImport.PauseRecord();

                    if (this.Pausing != null)
                    {
                        this.Pausing(this, new EventArgs());
                    }
                }
                else if (status == SpeechStatus.Play)
                {
                    PlayRecordDllImport.PausePlay();

                    if (this.Pausing != null)
                    {
                        this.Pausing(this, new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                throw new SpeechException(string.Format("Pause Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        /// <summary>
        /// 继续播放或录制
        /// </summary>
        public void Resume()
        {
            try
            {
                var status = PlayRecordDllImport.GetStatus();
                if (status == PlayRecordState.PlayPaused)
                {
                    PlayRecordDllImport.ResumePlay();

                    if (this.Paused != null)
                    {
                        this.Paused(this, new EventArgs());
                    }
                }
                else if (status == PlayRecordState.RecordPaused)
                {
                    PlayRecordDllImport.ResumeRecord();

                    if (this.Paused != null)
                    {
                        this.Paused(this, new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                throw new SpeechException(string.Format("Resume Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        /// <summary>
        /// 暂停事件
        /// </summary>
        public event EventHandler Pausing;
        /// <summary>
        /// 恢复当前播放或录制事件
        /// </summary>
        public event EventHandler Paused;


        /// <summary>
        /// 得到录音播放文件的长度
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public int GetAudioLength(string fileName)
        {
            try
            {
                int length = 200;
                StringBuilder sb = new StringBuilder(200);
                PlayRecordDllImport.GetAutioParamNew(fileName, "audio_len_mini_second", sb, ref length);
                try
                {
                    return (int)(float.Parse(sb.ToString()) / 1000);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw new SpeechException(string.Format("GetAudioLength Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        /// <summary>
        /// 取得音频播放文件长度（毫秒）
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public float GetAudioLen(string fileName)
        {
            try
            {
                int length = 200;
                StringBuilder sb = new StringBuilder(200);
                PlayRecordDllImport.GetAutioParamNew(fileName, "audio_len_mini_second", sb, ref length);
                try
                {
                    return float.Parse(sb.ToString());
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw new SpeechException(string.Format("GetAudioLength Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }
        /// <summary>
        /// 将的Wav格式转换为MP3格式
        /// </summary>
        /// <param name="wavFileName"></param>
        /// <param name="mp3FileName"></param>
        public void ChangeWavToMp3(string wavFileName, string mp3FileName)
        {

            if (!File.Exists(wavFileName))
            {
                throw new FileNotFoundException(wavFileName);
            }

            if (_processThread != null)
            {
                _processThread.Join();
            }
            try
            {
                PlayRecordDllImport.ChangeWavToMP3(wavFileName, mp3FileName);
            }
            catch (Exception ex)
            {
                throw new SpeechException(string.Format("ChangeWavToMp3 Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }


        /// <summary>
        /// 当前状态
        /// </summary>
        public SpeechStatus State
        {
            get
            {
                SpeechStatus status = SpeechStatus.Idle;
                try
                {
                    var audioStatus = PlayRecordDllImport.GetStatus();
                    switch (audioStatus)
                    {
                        case PlayRecordState.Recording:
                            status = SpeechStatus.Record;
                            break;
                        case PlayRecordState.Playing:
                            status = SpeechStatus.Play;
                            break;
                        case PlayRecordState.PlayPaused:
                        case PlayRecordState.Paused:
                        case PlayRecordState.RecordPaused:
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
        /// 进度事件
        /// </summary>
        public event EventHandler<ProcValueChangedArgs> MeterChanged;

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool Visible
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        /// <summary>
        /// 进度条显示时间
        /// </summary>
        public int ProgressInterval
        {
            get { return this._progressInterval; }
            set { this._progressInterval = (value / Constants.METER_INTERVAL) * Constants.METER_INTERVAL; }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            if (_processThread != null)
            {
                _processThread.Abort();
            }
            this.Stop();
        }


        /// <summary>
        /// 录音数据回调
        /// </summary>
        public event RecordDataCallback RecordDataCallBack;
        #endregion

        #region 放/录音参数相关接口


        /// <summary>
        /// 播放音量设置 0～100
        /// </summary>
        public int PlayVolume
        {
            set
            {
                try
                {
                    value = value < 0 ? 0 : value > 100 ? 100 : value;
                    string volume = string.Format("{0:D}",value *65535/100);
                    PlayRecordDllImport.SetParam("PlayVolume", volume, volume.Length);
                }
                catch (Exception ex)
                {
                    throw new SpeechException(string.Format("Set PlayVolume Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
                }
            }
            get
            {
                int playVolume = 0;
                try
                {
                    StringBuilder sb = new StringBuilder(10);
                    int length = 10;
                    PlayRecordDllImport.GetParam("PlayVolume", sb, ref length);
                    playVolume = int.Parse(sb.ToString());
                    playVolume = (int)( playVolume / 65535f * 100);
                }
                catch (Exception ex)
                {
                    throw new SpeechException(string.Format("Set PlayVolume Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
                }

                return playVolume;
            }
        }

        /// <summary>
        /// 录音音量设置 0～100
        /// </summary>
        public int RecordVolume
        {
            set
            {
                try
                {
                    value = value < 0 ? 0 : value > 100 ? 100 : value;
                    string volume =string.Format("{0:D}", value *65535/100);
                    PlayRecordDllImport.SetParam("RecordVolume", volume, volume.Length);
                }
                catch (Exception ex)
                {
                    throw new SpeechException(string.Format("Set RecordVolume Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
                }
            }

            get
            {
                int record = 0;
                try
                {
                    StringBuilder sb = new StringBuilder(10);
                    int length = 10;
                    PlayRecordDllImport.GetParam("RecordVolume", sb, ref length);
                    record = int.Parse(sb.ToString());
                    record = (int)(record / 65535f * 100);
                }
                catch (Exception ex)
                {
                    throw new SpeechException(string.Format("Set RecordVolume Fail,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
                }

                return record;
            }
        }
        #endregion

        /// <summary>
        /// 关闭回放设备
        /// </summary>
        public void Close()
        {
        }


        public void Dispose()
        {
            try
            {
                if (_processThread != null && _processThread.IsAlive)
                {
                    _processThread.Abort();
                    WaitForThreadStop(_processThread, Constants.ABORT_THREAD_TIMEOUT);
                }
                this.Stop();
            }

            catch (Exception ex)
            {
                throw new SpeechException(string.Format("Speech Dispose,{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        private static int WaitForThreadStop(Thread thread, int timeout)
        {
            int currTimeout = 0;
            while (currTimeout < timeout && thread.ThreadState != System.Threading.ThreadState.Stopped)
            {
                currTimeout += 100;
                Thread.Sleep(100);
            }

            return (currTimeout < timeout ? 0 : 1);
        }

        #region 其他

        private static string StrOutput = String.Empty;

        /// <summary>  
        /// Runs a process and waits for it to exit  
        /// </summary>  
        /// <param name="FileName">File to execute (EXE name)</param>  
        /// <param name="Args">Command line arguments (if applicable)</param>  
        /// <param name="Style">Window style of the started process</param>  
        /// <returns>True if it was able to launch and complete the process, otherwise False.</returns>  
        public static bool WinExecAndWait32(string FileName, String Args, ProcessWindowStyle Style)
        {
            string OutPut = string.Empty;
            int ExitCode = -1;
            return WinExecAndWait32(FileName, Args, Style, ref OutPut, ref ExitCode);
        }

        /// <summary>  
        /// Runs a process, waits for it to exit, collects +      
        /// returns the data sent to StdOut and sets the result in the passed variable "ExitCode".      
        /// </summary>  
        /// <param name="FileName">File to execute (EXE name)</param>  
        /// <param name="Args">Command line arguments (if applicable)</param>  
        /// <param name="Style">What style to make the window if any</param>  
        /// <returns>True if it was able to launch and complete the process, otherwise False.</returns>  
        public static bool WinExecAndWait32(string FileName, String Args, ProcessWindowStyle Style,
            ref string OutPut, ref int ExitCode)
        {
            bool ReturnValue = false;

            ProcessStartInfo si = new ProcessStartInfo();
            si.FileName = FileName;
            si.Arguments = Args;
            si.WorkingDirectory = "C:\\";
            si.RedirectStandardOutput = true;
            si.UseShellExecute = false;
            si.WindowStyle = Style;
            si.CreateNoWindow = true;

            Process cp = new Process();
            cp.StartInfo = si;
            cp.OutputDataReceived += new DataReceivedEventHandler(OutputHandler);

            StrOutput = string.Empty;
            OutPut = string.Empty;
            ExitCode = 65535;

            try
            {
                cp.Start();
                cp.BeginOutputReadLine();

                // Waits + Blocks current program until the process is finished.  
                cp.WaitForExit();
                ExitCode = cp.ExitCode;

                OutPut = StrOutput;
                cp.Close();

                ReturnValue = true;

            }
            catch (Win32Exception w32Ex)
            {
                ReturnValue = false;
                OutPut = w32Ex.Message;
            }

            return ReturnValue;
        }

        private static void OutputHandler(System.Object sendingProcess, DataReceivedEventArgs outLine)
        {
            if (!String.IsNullOrEmpty(outLine.Data))
            {
                StrOutput = string.Format("{0}{1}\r\n", StrOutput, outLine.Data);
            }
        }



        #endregion


    }

}
