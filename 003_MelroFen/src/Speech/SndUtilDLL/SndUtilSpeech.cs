/*
 * Wraps the native SndUtilDLL library behind the ISpeech interface. The constructor registers two
 * managed callbacks with the DLL through string-keyed SetParam calls. After that, play, record,
 * range, pause and volume requests are forwarded as key/value or JSON parameters, and an
 * unexpected return code becomes an exception. NotifyCallback receives the DLL's notifications and
 * turns them into status changes and the Playing, Played, Recorded and MeterChanged events.
 * Meanwhile, a worker thread started by Record raises Recording once per progress interval. The
 * status field is shared by both paths, and AudioFileLength, set by the last Play, scales range
 * positions and progress values.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace MelroFen.Speech.SndUtilDLL
{
    public class SndUtilSpeech : ISpeech
    {
        private const char SPLIT_WAVEFORMNOTIFY = '|';                  // 分割波形通知字符串分隔符
        private const string SND_SOUNDDATA = "datastream";              // 录音通知方式
        private const string SND_NOTIFYKEY = "notify";                  // 事件通知方式
        private const string SND_NOTIFY_WAVEFORM = "notify_waveform";   // 波形通知方式
        private const string SND_MANUAL_CLOSE = "manual_close";         // 自动关闭通知方式
        private const string SND_RANGE_PLAY = "range_play";             // 范围播放标志
        private const string SND_BEGINPOS = "beginpos";                 // 范围开始标志
        private const string SND_ENDPOS = "endpos";                     // 范围结束标志
        private const string SND_PAUSE = "pause";                       // 暂停当前播放
        private const string SND_CONTINUE = "continue";                 // 继续播放
        private const string SND_PLAY_PARAM = "play_param";             // 播放类型通知
        private const string SND_NOTIFY_ENERGY = "notify_energy";       // 音幅通知

        /// <summary>
        /// The delegates are kept in fields so they stay referenced while the DLL holds the
        /// function pointers made from them in Initialize. If a delegate were collected, the DLL
        /// would be left calling a dead pointer.
        /// </summary>
        private SndUtilDllImport.NotifyCallbackDel notifyHandle;
        private SndUtilDllImport.RecordDataCallbackDel soundDataHandle;    //录音文件回调事件

        /// <summary>
        /// Waveform samples from scan notifications. The list is cleared when a scan begins, so it
        /// holds only the points of the latest scan.
        /// </summary>
        List<short> _samplePoints = new List<short>();                      // 波形采样点

        /// <summary>
        /// Milliseconds between Recording events. The default of 1000 bypasses the setter's
        /// rounding, which gives RecordProcess 1000/300 = 3 sleeps of 300 ms per event.
        /// </summary>
        private int _progressInterval = 1000;   // 进度条事件执行间隔

        /// <summary>
        /// Length the DLL reported for the last Play or PlayRange file. Its unit is ten times the
        /// unit GetAudioLen returns, which is why range positions and progress values multiply or
        /// divide by 10.
        /// </summary>
        private int AudioFileLength;

        /// <summary>
        /// Written both by the public methods and by NotifyCallback as the DLL reports begin and
        /// end events.
        /// </summary>
        private SpeechStatus _status = SpeechStatus.Idle;

        public SndUtilSpeech()
        {
            Initialize();
        }

        private void Initialize()
        {
            notifyHandle = new SndUtilDllImport.NotifyCallbackDel(NotifyCallback);
            soundDataHandle = new SndUtilDllImport.RecordDataCallbackDel(SoundInCallBackFun);

            // Function pointers are passed to the DLL as decimal strings, because SetParam only
            // takes text.
            IntPtr ptrNotify = Marshal.GetFunctionPointerForDelegate(notifyHandle);
            IntPtr ptrSpacedata = Marshal.GetFunctionPointerForDelegate(soundDataHandle);

            SetParam(SND_NOTIFYKEY, ptrNotify.ToString());      // 设置通知事件函数的指针 必须设置此项
            SetParam("notify_curplaypos", "1");                 // 设置是否通知当前播放位置状态		
            // Produces {"manual_close":"1"}. The doubled braces are string.Format escapes.
            string json = string.Format("{{\"{0}\":\"{1}\"}}", SND_MANUAL_CLOSE, "1");
            SetParam(SND_PLAY_PARAM, json);                     // 设置播放类型为手动关闭
            SetParam(SND_NOTIFY_ENERGY, "1");                   // 设置通知音能量
            // Registers the recording data callback. If any SetParam in this method fails, the
            // exception propagates out of the constructor.
            SetParam(SND_SOUNDDATA, ptrSpacedata.ToString());
            AudioFileLength = 0;
        }
        #region player
        /// <summary>
        /// 播放状态变化
        /// </summary>
        public event EventHandler<ProcValueChangedArgs> Playing;

        /// <summary>
        /// 播放结束
        /// </summary>
        public event EventHandler Played;

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="fileName"></param>
        public void Play(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }

            int iAudioLen = 0;
            int iRet = 0;
            iRet = SndUtilDllImport.Play(fileName, out iAudioLen, IntPtr.Zero);
            // The length is stored before the return code is checked, so even a failed call
            // replaces the value used for scaling.
            AudioFileLength = iAudioLen;
            if (iRet != 1)
            {
                throw new Exception("SndUtilImport,Play Failed");
            }
        }

        /// <summary>
        /// 当播放的文件是在小于或等于3秒时使用此接口
        /// </summary>
        /// <param name="fileName"></param>
        public void PlayMiniFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }

            // Uses SyncPlay instead of Play, and neither AudioFileLength nor status is updated
            // here.
            int iErrCode = SndUtilDllImport.SyncPlay(fileName);
            if (iErrCode != 1)
            {
                throw new Exception("SndUtilImport,SyncPlay Failed");
            }
        }

        /// <summary>
        /// 范围播放
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="startPos">起始位置</param>
        /// <param name="endPos">结束位置</param>
        /// <param name="fileLength">文件长度</param>
        public void PlayRange(string fileName, float startPos, float endPos, out float fileLength)
        {
            int iRet = 0;
            int iAudioLen = 0;
            // The whole file is started first so its length is known. The range is then sent as a
            // second parameter.
            iRet = SndUtilDllImport.Play(fileName, out iAudioLen, IntPtr.Zero);
            fileLength = iAudioLen;
            AudioFileLength = iAudioLen;
            if (iRet != 1)
            {
                throw new Exception("SndUtilImport,RangePlay Failed");
            }
            PlayRange(startPos, endPos);
        }

        /// <summary>
        ///　范围播放
        /// </summary>
        /// <param name="startPos"></param>
        /// <param name="endPos"></param>
        public void PlayRange(float startPos, float endPos)
        {
            // Equal start and end values are accepted; only a reversed range throws.
            if (startPos > endPos)
            {
                throw new Exception("Param Error!");
            }
            // Start is floored at 0 and end is capped at AudioFileLength before both are turned
            // into fractions.
            startPos = startPos < 0 ? 0 : startPos;
            endPos = endPos > AudioFileLength ? AudioFileLength : endPos;

            int iRet = 0;
            // Positions become fractions of the file. With AudioFileLength 300, start 6 and end 15
            // give beginpos 0.2 and endpos 0.5. If AudioFileLength is 0, float division yields NaN
            // or infinity rather than an exception.
            string playParam = string.Format("{{\"{0}\":\"{1}\",\"{2}\":\"{3}\",\"{4}\":\"{5}\"}}", SND_RANGE_PLAY, "1", SND_BEGINPOS, startPos * 10f / AudioFileLength, SND_ENDPOS, endPos * 10f / AudioFileLength);
            iRet =SndUtilDllImport.SetParam(SND_PLAY_PARAM, playParam);
            if (iRet != 1)
            {
                throw new Exception("SndUtilImport,SetParam Failed");
            }

        }
        #endregion player

        #region recorder
        /// <summary>
        /// 录音状态变化
        /// </summary>
        public event EventHandler<ProcValueChangedArgs> Recording;

        #region copyThead
        #region record thread


        /// <summary>
        /// Runs on the thread that Record starts, raising Recording with whole elapsed seconds
        /// until the limit passes or the status leaves Record. The argument is the length after
        /// Record has multiplied it by 10, so Record(file, 5) passes 50 and the limit here is 50000
        /// ms.
        /// </summary>
        private void RecordProcess(params object[] threadProcessArgs)
        {
            int iRecordLength = (int)threadProcessArgs[0] * 1000;
            // With the default interval of 1000 this is 3, so each pass sleeps 900 ms. A
            // ProgressInterval under 300 gives 0, and the loop then polls without sleeping.
            int iCount = this.ProgressInterval / 300;             //300ms是系统的播放精度
            int iCurTime = 0;
            int iStartTime = System.Environment.TickCount;
            SpeechStatus iState = SpeechStatus.Idle; // 达到最大状态则停止


            try
            {
                while (iCurTime < iRecordLength)
                {
                    iState = this.State;
                    // While paused, each 300 ms wait also adds 300 ms to the limit. This keeps
                    // paused time from counting against a length that is measured from iStartTime.
                    if (iState == SpeechStatus.Pause)
                    {
                        System.Threading.Thread.Sleep(Constants.METER_INTERVAL);// 如果暂停则进入等待状态
                        iRecordLength += Constants.METER_INTERVAL;        // 如果暂停则进入等待状态，且时间延长
                        continue;
                    }
                    // Any status other than Pause or Record ends the loop early, such as Idle
                    // after a record-end notification.
                    if (iState != SpeechStatus.Record)
                    {
                        break;
                    }
                    for (int i = 0; i < iCount; i++)                    // 按进度间隔发一次进度事件
                    {
                        System.Threading.Thread.Sleep(Constants.METER_INTERVAL);
                    }
                    // Elapsed time comes from the tick count rather than from the number of
                    // sleeps. Integer division turns 1800 ms into 1 second.
                    iCurTime = System.Environment.TickCount - iStartTime;
                    System.Console.WriteLine((iCurTime / 1000).ToString());
                    if (Recording != null)
                    {
                        Recording(this, new ProcValueChangedArgs(iCurTime / 1000));
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including those thrown by Recording handlers, end the thread after
                // being written to trace output.
                System.Diagnostics.Trace.WriteLine(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace));
            }
        }


        private delegate void ThreadProcess(params object[] threadProcessArgs);

        /// <summary>
        /// Thread entry points take no arguments, so this class stores the delegate and its
        /// arguments, and DoWorK replays the call. Record passes one boxed int, which RecordProcess
        /// casts back.
        /// </summary>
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
                threadProcess(threadProcessArgs);
            }
        }
        #endregion record thread
        #endregion copyThead
        /// <summary>
        /// 录音结束
        /// </summary>
        public event EventHandler Recorded;

        /// <summary>
        /// 录音
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="recordLength">录制长度</param>
        public void Record(string fileName, int recordLength)
        {
            int iRet = 0;
            // The DLL receives ten times the requested length, the same factor that ScanFile
            // divides by.
            recordLength *= 10;
            IntPtr dataProcFun = IntPtr.Zero;
            iRet = SndUtilDllImport.Record(fileName, recordLength, dataProcFun);
            // Status is set to Record without waiting for the record-begin notification, so the
            // thread's first check already sees Record.
            _status = SpeechStatus.Record;

            // The progress thread starts before the return code is checked. On failure, the
            // exception is therefore thrown with status Record and the thread already running.
            ThreadProcess proc = new ThreadProcess(RecordProcess);
            ThreadWork w = new ThreadWork(proc, recordLength);
            Thread threadRecord = new Thread(new ThreadStart(w.DoWorK));    //开线程处理事件
            threadRecord.Start();
            if (iRet != 1)
            {
                throw new Exception("SndUtilImport,Record Failed");
            }
        }
        /// <summary>
        /// 录音
        /// </summary>
        /// <param name="format"></param>
        /// <param name="fileName"></param>
        /// <param name="recordLength">录制长度</param>
        public void Record(SpeechFileFormat format, string fileName, int recordLength)
        {
            Record(fileName, recordLength);
        }
        #endregion recorder
        /// <summary>
        /// 停止播放或者录音
        /// </summary>
        public void Stop()
        {
            int iErrCode = 0;
            // Close, Reset and Dispose all route through here, so each of them throws when the DLL
            // returns anything but 1. Status is not changed by this method.
            iErrCode = SndUtilDllImport.Stop();
            if (iErrCode != 1)
            {
                throw new Exception("SndUtilImport,Stop Failed");
            }
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        public void Pause()
        {
            // Only acts while playing; when recording or idle, the call does nothing.
            if (_status == SpeechStatus.Play)
            {
                string strrReturn = string.Empty;
                string json = string.Format("{{\"{0}\":\"{1}\"}}", SND_PAUSE, "1");
                // The pause request is sent through GetParam so the DLL's reply can be checked.
                // The reply must contain both the key and a 1.
                strrReturn = GetParam(SND_PLAY_PARAM, json);

                if (!strrReturn.Contains(SND_PAUSE) || !strrReturn.Contains("1"))
                {
                    throw new Exception("SndUtilImport,Pause Failed");
                }
                else
                {
                    _status = SpeechStatus.Pause;
                }
            }
        }

        /// <summary>
        /// 继续播放
        /// </summary>
        public void Resume()
        {
            // Only acts when the status is Pause; otherwise the call does nothing.
            if (_status == SpeechStatus.Pause)
            {
                string strrReturn = string.Empty;
                string json = string.Format("{{\"{0}\":\"{1}\"}}", SND_CONTINUE, "1");
                strrReturn = GetParam(SND_PLAY_PARAM, json);
                if (!strrReturn.Contains(SND_CONTINUE) || !strrReturn.Contains("1"))
                {
                    throw new Exception("SndUtilImport,Resume Failed");
                }

                else
                {
                    // Paused is raised here, on a successful resume, before the status returns to
                    // Play.
                    if (Paused != null)
                    {
                        Paused(this, new EventArgs());
                    }
                    _status = SpeechStatus.Play;
                }
            }
        }

        public void Close()
        {
            Stop();
        }

        /// <summary>
        /// 暂停状态变化
        /// </summary>
        public event EventHandler Paused;

        #region Property
        /// <summary>
        /// Throws on any return other than 1. It is used by Initialize, NotifyCallback and the
        /// volume setters.
        /// </summary>
        private void SetParam(string key, string value)
        {
            int iErrCode = 0;
            iErrCode = SndUtilDllImport.SetParam(key, value);
            if (iErrCode != 1)
            {
                throw new Exception("SndUtilImport,SetParam Failed");
            }
        }

        /// <summary>
        /// Reads a parameter into an 8 KB buffer. ByteLen is treated as a count of UTF-16
        /// characters, so a value of 5 decodes 10 bytes. Unlike the other wrappers, this call
        /// counts a return of 0 as success.
        /// </summary>
        private string GetParam(string key)
        {
            string strrReturn = string.Empty;

            int iErrCode = 0;
            byte[] buff = new byte[8 * 1024];  //8k
            int ByteLen = 0;
            iErrCode = SndUtilDllImport.GetParam(key, buff, out ByteLen);
            strrReturn = Encoding.Unicode.GetString(buff, 0, ByteLen * 2);

            if (iErrCode != 0)
            {
                throw new Exception("SndUtilImport,GetParam Failed");
            }
            return strrReturn;
        }

        /// <summary>
        /// Follows the same return rule as GetParam(key): any nonzero result throws, but only after
        /// the reply has been decoded.
        /// </summary>
        private string GetParam(string key, string value)
        {
            int iErrCode = 0;
            byte[] buff = new byte[8 * 1024];   //8k
            // The encoded request is copied into the start of the 8 KB array, and the reply that
            // comes back in it is decoded by ByteLen.
            byte[] request = System.Text.Encoding.Unicode.GetBytes(value);
            Array.Copy(request, buff, request.Length);
            int ByteLen = 0;

            iErrCode = SndUtilDllImport.GetParam(key, buff, out ByteLen);
            value = Encoding.Unicode.GetString(buff, 0, ByteLen * 2);

            if (iErrCode != 0)
            {
                throw new Exception("SndUtilImport,GetParam Failed");
            }
            return value;
        }
        #endregion Property

        #region scanfile

        public float GetAudioLen(string fileName)
        {
            return ScanFile(fileName);
        }

        /// <summary>
        /// 文件扫描
        /// 获取文件长度,包括WAV,MP3
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public float ScanFile(string fileName)
        {
            int iFileLen = 0;
            int iErrCode = 0;
            IntPtr iPointer = Marshal.StringToHGlobalUni(fileName);
            iErrCode = SndUtilDllImport.Scanfile(fileName, out iFileLen, iPointer);
            if (iErrCode != 1)
            {
                throw new Exception("SndUtilImport,Scanfile Failed");
            }
            // The DLL's length is divided by 10, so 253 becomes 25.3.
            return (float)iFileLen / 10;
        }
        #endregion

        #region Convertfile

        public void ChangeWavToMp3(string wavFileName, string mp3FileName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 音频文件格式转换
        /// </summary>
        /// <param name="srcFileName">源文件名
        /// <TD WIDTH="20%">Mp3</TD>
        /// <TD WIDTH="20%">SCW</TD>
        /// <TD WIDTH="20%">Wav</TD>
        /// </param>
        /// <param name="destFileName">目标文件名
        /// <TD WIDTH="20%">Mp3</TD>
        /// <TD WIDTH="20%">SCW</TD>
        /// <TD WIDTH="20%">Wav</TD></param>
        public void Convertfile(string srcFileName, string destFileName)
        {
            int iErrCode = 0;
            // Neither file name is checked before the call. Only a return of 1 from the DLL counts
            // as success.
            iErrCode = SndUtilDllImport.Convertfile(srcFileName, destFileName);
            if (iErrCode != 1)
            {
                throw new Exception("SndUtilImport,Convertfile Failed");
            }
        }
        #endregion

        #region Meter

        /// <summary>
        /// 获取音幅变化值
        /// </summary>
        public event EventHandler<ProcValueChangedArgs> MeterChanged;

        #endregion Meter

        #region Property

        /// <summary>
        /// 播放或者录音进度通知信息 
        /// </summary>
        public int ProgressInterval
        {
            get
            {
                return _progressInterval;
            }
            set
            {
                // Rounds down to a multiple of 300 by integer division, so 1000 becomes 900 and
                // 250 becomes 0.
                _progressInterval = value / Constants.METER_INTERVAL * Constants.METER_INTERVAL;
            }
        }

        public SpeechStatus State
        {
            get
            {
                return _status;
            }
        }
        #endregion Property

        public void Reset()
        {
            this.Stop();
        }

        public event RecordDataCallback RecordDataCallBack;
        void SoundInCallBackFun(IntPtr buffer, uint buffSize, IntPtr userdata)
        {
            // The data is copied into a new managed array, so handlers do not read the native
            // buffer. Empty buffers, and any buffer arriving outside Record status, are dropped.
            byte[] RecordData = new byte[buffSize];
            if (buffSize != 0)
            {
                Marshal.Copy(buffer, RecordData, 0, (int)buffSize);
                if (RecordDataCallBack != null && _status == SpeechStatus.Record)
                {
                    RecordDataCallBack(RecordData);
                }
            }

        }
        /// <summary>
        /// 录音音量
        /// </summary>
        public int RecordVolume
        {
            get
            {
                int vol = 0;
                string strval = GetParam("get_recvol");
                // If the text cannot be parsed, vol stays 0, and the property then reads 0.
                int.TryParse(strval, out vol);
                // Maps the 0–65535 range back to 0–100. Truncation makes a stored 32767 read back
                // as 49.
                return (int)(vol / 655.35);
            }
            set
            {
                // The value is clamped to 0–100 and then scaled by 655.35, so 100 becomes 65535
                // and 50 becomes 32767 after truncation.
                value = value < 0 ? 0 : value;
                value = value > 100 ? 100 : value;
                SetParam("set_recvol", ((int)(value * 655.35)).ToString());
            }
        }
        /// <summary>
        /// 播放音量
        /// </summary>
        public int PlayVolume
        {
            get
            {
                int vol = 0;
                string strval = GetParam("get_playvol");
                // Same scaling and truncation as RecordVolume, applied to the playback keys.
                int.TryParse(strval, out vol);
                return (int)(vol / 655.35);
            }
            set
            {
                value = value < 0 ? 0 : value;
                value = value > 100 ? 100 : value;
                SetParam("set_playvol", ((int)(value * 655.35)).ToString());
            }
        }

        #region Zoomint

        /// <summary>
        /// 声音播放快慢
        /// </summary>
        /// <param name="rate">mp3:1~9或者-9~-1;wav:1~10或者-10~-1;</param>
        public void Zoom(int rate)
        {
            int iRet = 0;
            // Sent as {"zoom":"<rate>"} through play_param. The rate is not range-checked here.
            string playParam = string.Format("{{\"{0}\":\"{1}\"}}", "zoom", rate);
            iRet = SndUtilDllImport.SetParam(SND_PLAY_PARAM, playParam);
            if (iRet != 1)
            {
                throw new Exception("SndUtilImport,Zoomint Failed");
            }
        }
        #endregion

        #region Audiocheck

        /// <summary>
        /// 文件直流偏置和音频缺失检测
        /// </summary>
        /// <param name="fileName">待处理文件</param>
        /// <param name="fileLen">处理后的文件长度</param>
        public void Audiocheck(string fileName, out int fileLen)
        {
            int iErrCode = 0;
            fileLen = 10000;  // 处理后的文件长度
            IntPtr dataProcFun = IntPtr.Zero;
            // The DLL's processed length comes back through fileLen. The method throws on any
            // result other than 1.
            iErrCode = SndUtilDllImport.Audiocheck(fileName, out fileLen, dataProcFun);
            if (iErrCode != 1)
            {
                throw new Exception("SndUtilImport,Audiocheck Failed");
            }
        }
        #endregion

        #region Gainfile

        /// <summary>
        /// 调整文件音量
        /// </summary>
        /// <param name="fileName">待处理文件</param>
        /// <param name="fileLen">处理后的文件长度</param>
        public void GainFile(string fileName, out int fileLen)
        {
            int iErrCode = 0;
            fileLen = 6000; // 处理后的文件长度
            IntPtr dataProcFun = IntPtr.Zero;
            // Same pattern as Audiocheck, using the Gainfile entry point.
            iErrCode = SndUtilDllImport.Gainfile(fileName, out fileLen, dataProcFun);
            if (iErrCode != 1)
            {
                throw new Exception("SndUtilImport,sndGainfile Failed");
            }
        }
        #endregion

        #region AutoTestAudio

        /// <summary>
        /// 文件直流自动调整
        /// </summary>
        /// <param name="fileName">文件名(文件名必须标识文件路径)</param>
        /// <param name="fileLen">文件长度</param>
        public void AutoTestAudio(string fileName, out int fileLen)
        {
            int iErrCode = 0;
            fileLen = 0;
            IntPtr iPointer = Marshal.StringToHGlobalUni(fileName);

            // The DLL receives both the managed file name and a pointer to a Unicode copy of it
            // made by StringToHGlobalUni, as in ScanFile.
            iErrCode = SndUtilDllImport.Autogain(fileName, out fileLen, iPointer);

            if (iErrCode != 1)
            {
                throw new Exception("SndUtilImport,sndAutogain Failed");
            }
        }
        #endregion AutoTestAudio

        #region Dispose

        public void Dispose()
        {
            Stop();
        }
        #endregion Dispose

        /// <summary>
        /// Notify Callback
        /// </summary>
        /// <param name="key"><see cref="SndUtilNotifyTypes"/></param>
        /// <param name="value"></param>
        /// <param name="pUserdata"></param>
        private void NotifyCallback(SndUtilNotifyTypes key, IntPtr value, IntPtr pUserdata)
        {
            // The notification value is read as a UTF-16 string, and each key then decides how to
            // parse it.
            string ss = Marshal.PtrToStringUni(value);
            switch (key)
            {
                case SndUtilNotifyTypes.kNID_SndEnergy:         // 通知音能量
                    if (MeterChanged != null)
                    {
                        int i = 0;
                        // Energy text that is not an integer is dropped without raising an event.
                        if (int.TryParse(ss, out i))
                        {
                            MeterChanged(this, new ProcValueChangedArgs(i));
                        }
                    }
                    break;
                case SndUtilNotifyTypes.kNID_SndWaveform:       // 通知波形数据
                    // Samples accumulate across notifications until the next scan begins.
                    _samplePoints.AddRange(ParseNotifyText4WaveForm(ss));
                    break;
                case SndUtilNotifyTypes.kNID_SndCurPlayPos:     // 播放或者是录音进度通知信息
                    // A value of 2 or -2 marks the end, and status goes to Idle before Played is
                    // raised. Any other value is a 0–1 fraction; for example, 0.5 with
                    // AudioFileLength 300 reports 15, the same unit that ScanFile returns.
                    if (ss.Equals("2") || ss.Equals("-2"))
                    {
                        _status = SpeechStatus.Idle;
                        if (Played != null)
                        {
                            Played(this, new EventArgs());
                        }
                    }
                    else
                    {
                        if (Playing != null)
                        {
                            float f = 0.0f;
                            if (float.TryParse(ss, out f))
                            {
                                Playing(this, new ProcValueChangedArgs((int)(f * AudioFileLength / 10f)));
                            }
                        }
                    }
                    break;
                case SndUtilNotifyTypes.kNID_SndPlayBegin:      // 播放开始
                    this._status = SpeechStatus.Play;
                    break;
                case SndUtilNotifyTypes.kNID_SndPlayEnd:        // 播放完成
                    // Here Played runs before the status becomes Idle, so handlers still see the
                    // previous status.
                    if (Played != null)
                    {
                        Played(this, new EventArgs());
                    }
                    this._status = SpeechStatus.Idle;
                    break;
                case SndUtilNotifyTypes.kNID_SndRecordBegin:    // 开始录音
                    this._status = SpeechStatus.Record;
                    break;
                case SndUtilNotifyTypes.kNID_SndRecordEnd:      // 录音完成
                    // Recorded is raised before the status becomes Idle. The Idle status then ends
                    // RecordProcess at its next check.
                    if (Recorded != null)
                    {
                        Recorded(this, new EventArgs());
                    }
                    this._status = SpeechStatus.Idle;
                    break;
                case SndUtilNotifyTypes.kNID_SndScanfileBegin:  // 文件扫描开始
                    // Waveform notifications are enabled only for the span of a scan, and the
                    // sample list is emptied when the scan starts.
                    SetParam(SND_NOTIFY_WAVEFORM, "1");
                    this._samplePoints.Clear();
                    break;
                case SndUtilNotifyTypes.kNID_SndScanfileEnd:    // 文件扫描完成
                    SetParam(SND_NOTIFY_WAVEFORM, "0");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 获取波形采样点数据
        /// </summary>
        /// <param name="notifyText"></param>
        /// <returns></returns>
        private List<short> ParseNotifyText4WaveForm(string notifyText)
        {
            List<short> returnValue = new List<short>();
            // Entries that do not parse as a short are skipped: "12|-5||40000" gives 12 and -5,
            // since 40000 exceeds 32767.
            string[] str = notifyText.Split(SPLIT_WAVEFORMNOTIFY);

            foreach (string ss in str)
            {
                short i = 0;
                if (short.TryParse(ss, out i))
                {
                    returnValue.Add(i);
                }
            }
            return returnValue;
        }

    }
}
