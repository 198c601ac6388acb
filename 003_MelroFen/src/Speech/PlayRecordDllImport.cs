/*
 * P/Invoke declarations for the native PlayRecord.dll (play, record, pause, resume, parameters,
 * energy, status) and GainControl.dll (gain and a recording volume check), all with the cdecl
 * calling convention. Managed callers reach native code only through these static externs. Each
 * library is loaded at its first call, which is where a missing DLL shows up as a
 * DllNotFoundException.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MelroFen.Speech
{
    /// <summary>
    /// 声音设备放音/录音动态链接库导入包
    /// </summary>
    internal class PlayRecordDllImport
    {
        #region Callback
        //录音数据回调函数
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int SoundInCallBackFun(IntPtr buffer, uint buffSize, IntPtr userdata);

        //播放结束回调函数
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int EndPlayCallBackFun(IntPtr UserData);
        #endregion

        #region Dll import
        /// <summary>
        /// The file name is resolved by the normal DLL search at the first call, not when the class
        /// loads.
        /// </summary>
        private const string DLL = "PlayRecord.dll";

        /// <summary>
        /// The delegate passed here must stay referenced on the managed side for as long as native
        /// code may call it, or the garbage collector can reclaim it.
        /// </summary>
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetSoundInCallBackInfo(SoundInCallBackFun fun, IntPtr userdata);

        /// <summary>
        /// Takes the struct type that GainControlDllImport.GetSoundInCallBackWithVolInfo returns.
        /// </summary>
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetSoundInCallBackWithVolInfo(SoundInCallBackWithVolInfo info);

        /// <summary>
        /// With no CharSet given, strings are marshalled as ANSI.
        /// </summary>
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Play(string fileName);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int PlayRange(string fileName, int start, int end, Play_Index_Kind kind);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern PlayRecordState GetStatus();

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetPlayPosInMS();

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern float GetEnergy();

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Record(string fileName);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RecordWithFormat(string fileName, int samplesPerSec, int bitsPerSample, int channels);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int StopRecord();

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int StopPlay();

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int PauseRecord();

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int PausePlay();

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ResumeRecord();

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ResumePlay();

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetParam(string key, string value, int len);

        /// <summary>
        /// The StringBuilder needs enough capacity before the call, because the marshaller copies
        /// back only into that buffer; len is passed by reference in both directions.
        /// </summary>
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetParam(string key, StringBuilder value, ref int len);

        /// <summary>
        /// Like GetParam, but it reads a key for the given file; value and len follow the same
        /// buffer rules.
        /// </summary>
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetAutioParamNew(string fileName, string key, StringBuilder value, ref int len);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ChangeWavToMP3(string wavFileName, string mp3FileName);
        #endregion Dll import
    }

    /// <summary>
    /// 声音设备增益控制动态链接库导入包
    /// </summary>
    internal class GainControlDllImport
    {
        private const string DLL = "GainControl.dll";

        /// <summary>
        /// The struct is returned by value and can be handed to
        /// PlayRecordDllImport.SetSoundInCallBackWithVolInfo.
        /// </summary>
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern SoundInCallBackWithVolInfo GetSoundInCallBackWithVolInfo();

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetParam(string key, string value, int len);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BeginGain(string fileName);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int EndGain();

        /// <summary> 检查录音（整个WAV文件）的音量，返回0表示正常 </summary>
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int iSECheckRec(IntPtr wavData, int length, ref float micDBVolume, IntPtr reserved);
    }
}
