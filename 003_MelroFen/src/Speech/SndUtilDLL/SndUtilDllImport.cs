/*
 * Declares the native entry points of SndUtilDLL.DLL as stdcall P/Invoke methods, together with
 * the callback signatures and the notification codes the DLL sends back. SndUtilSpeech calls these
 * members directly. Most of them are treated as successful only when they return 1, while
 * GetParam's callers count 0 as success. No CharSet is given, so strings use the default P/Invoke
 * marshaling. Several functions return a length through an out int next to an IntPtr argument.
 */
using System;
using System.Runtime.InteropServices;

namespace MelroFen.Speech.SndUtilDLL
{
    /// <summary>
    /// 动态链接库sndutildll调用dll文件导入包
    /// </summary>
    internal class SndUtilDllImport
    {

        #region Callback
        //定义声音回调函数
        public delegate void RecordDataCallbackDel(IntPtr buffer, uint buffSize, IntPtr userdata);

        //定义通知回调函数
        public delegate void NotifyCallbackDel(SndUtilNotifyTypes key, IntPtr value, IntPtr pUserdata);
        #endregion

        #region Dll import

        /// <summary>
        /// 音频文件格式转换
        /// </summary>
        [DllImport("SndUtilDLL.DLL", CallingConvention = CallingConvention.StdCall)]
        public static extern int Convertfile(string fileNameSource, string fileNameDest);

        /// <summary>
        ///   录音
        /// 1,调用Record时，不支持加载wav文件头,只支持加载Mp3文件头且长度没限制。
        /// 2,外部应用程序绝对不可能关闭系统内部产生的句柄和线程！所以应用程序尽量不要用返回值做跳转，最好用定时器监视返回的错误，以便确认录音状态。
        /// 3,Record8kPCM仅适合浏览器处理，举例：本机端的两个浏览器窗口只有一个能处理声音输入
        /// </summary>
        /// <param name="fileName">录音文件名</param> 
        /// <param name="recordLength">录音时长</param>
        /// <param name="datafun">录音数据回调函数。1608下传递指定回调函数;0808下传NULL,播放时下传NULL</param>
        /// <returns>1 ==> success; 其他 ==> failed.</returns>
        [DllImport("SndUtilDLL.DLL", CallingConvention = CallingConvention.StdCall)]
        public static extern int Record(string fileName, int recordLength, IntPtr datafun);

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="fileName">音频文件路径</param>
        /// <param name="fileLen">音频文件时长</param>
        /// <param name="pImage"></param>
        /// <returns></returns>
        [DllImport("SndUtilDLL.DLL", CallingConvention = CallingConvention.StdCall)]
        public static extern int Play(string fileName, out int fileLen, IntPtr pImage);

        /// <summary>
        /// Plays a file without returning its length. PlayMiniFile treats a return of 1 as success.
        /// </summary>
        [DllImport("SndUtilDLL.DLL", CallingConvention = CallingConvention.StdCall)]
        public static extern int SyncPlay(string fileName);

        /// <summary>
        /// Sets a string-keyed parameter. Both keys and values are text, including function
        /// pointers written as decimal numbers and JSON objects.
        /// </summary>
        [DllImport("SndUtilDLL.DLL", CallingConvention = CallingConvention.StdCall)]
        public static extern int SetParam(string key, string value);

        /// <summary>
        /// Fills the caller's byte array and returns a length in len. SndUtilSpeech decodes len×2
        /// bytes as UTF-16. For request-style keys it first places the request in the same array.
        /// </summary>
        [DllImport("SndUtilDLL.DLL", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetParam(string key, byte[] value, out int len);

        /// <summary>
        /// Reports a file's length through fileLen. ScanFile divides that value by 10 before
        /// returning it.
        /// </summary>
        [DllImport("SndUtilDLL.DLL", CallingConvention = CallingConvention.StdCall)]
        public static extern int Scanfile(string fileName, out int fileLen, IntPtr pImage);

        /// <summary>
        /// Stops the current playback or recording. The wrapper treats any result other than 1 as a
        /// failure.
        /// </summary>
        [DllImport("SndUtilDLL.DLL", CallingConvention = CallingConvention.StdCall)]
        public static extern int Stop();

        [DllImport("SndUtilDLL.DLL", CallingConvention = CallingConvention.StdCall)]
        public static extern int ConvertShortToPcm(byte[] buffer1, int i1, byte[] buffer2, int i2);

        /// <summary>
        /// Audiocheck, Autogain and Gainfile share Play's signature and hand back a length through
        /// fileLen. Their wrapper methods throw unless the call returns 1.
        /// </summary>
        [DllImport("SndUtilDLL.DLL", CallingConvention = CallingConvention.StdCall)]
        public static extern int Audiocheck(string fileName, out int fileLen, IntPtr pImage);

        [DllImport("SndUtilDLL.DLL", CallingConvention = CallingConvention.StdCall)]
        public static extern int Autogain(string fileName, out int fileLen, IntPtr pImage);

        [DllImport("SndUtilDLL.DLL", CallingConvention = CallingConvention.StdCall)]
        public static extern int Gainfile(string fileName, out int fileLen, IntPtr pImage);
        #endregion Dll import
    }

    #region struct and enum
    public enum SndUtilActionTypes
    {
        kSuaIdle = 0,                                       // 停止选项
        kSuaPlay = 1,//播放
        kSuaRecord = 2,// 录音
        kSuaScanfile = 3,//扫描
        kSuaAutogain = 4,//自动增益
        kSuaGainfile = 5,//文件增益
        kSuaAudiocheck = 6,// 文件检查
        kSuaDirectPlay = 91,//直接播放
        kSuaStop = 99,// 停止
        kSuaEcho = 8888//回声
    };

    /// <summary>
    /// Values passed as the first argument of NotifyCallbackDel. NotifyCallback handles the energy,
    /// waveform, position, play, record and scan keys and ignores the rest.
    /// </summary>
    public enum SndUtilNotifyTypes
    {
        kSndUtil_NotifyID = 0x4200,                         // 通知的状态开始值
        /// <summary>
        /// Its value is integer text, which NotifyCallback forwards as MeterChanged.
        /// </summary>
        kNID_SndEnergy = 0x4202,                            // 波形能量通知key值
        kNID_SndWaveform = 0x4204,                          // 波形采样通知key值
        /// <summary>
        /// Its value is a 0–1 fraction of the file, or 2 or -2 when playback ends.
        /// </summary>
        kNID_SndCurPlayPos = 0x4206,                        // 当前播放位置状态通知key值
        kNID_SndEvent = 0x4210,                             // 事件通知key值
        kNID_SndPlayBegin = 0x4212,                         // 录音播放开始
        kNID_SndPlayEnd = 0x4214,                           // 录音播放结束
        kNID_SndRecordBegin = 0x4216,                       // 录音开始
        kNID_SndRecordEnd = 0x4218,                         // 录音结束
        kNID_SndScanfileBegin = 0x421A,                     // 扫描文件开始
        kNID_SndScanfileEnd = 0x421C,                       // 扫描文件结束
        kNID_SndAutogainBegin = 0x421E,                     // 直流自动调整开始
        kNID_SndAutogainEnd = 0x421F,                       // 直流自动调整结束
        kNID_SndGainfileBegin = 0x4220,                     // 文件音量调整开始
        kNID_SndGainfileEnd = 0x4222,                       // 文件音量调整结束
        kNID_SndAudiocheckBegin = 0x4224,                   // 文件检查直流偏置和音频缺失开始
        kNID_SndAudiocheckEnd = 0x4226                      // 文件检查直流偏置和音频缺失结束
    };
    #endregion struct and enum
}
