/*
 * Declares the native entry points of msp/msc.dll that MSPTTSEngine calls. QTTSInit and QTTSFini
 * bracket the library's lifetime. Each synthesis runs QTTSSessionBegin, QTTSTextPut, repeated
 * QTTSAudioGet with QTTSAudioInfo, and then QTTSSessionEnd. Every string crosses as an ANSI LPStr
 * and every call uses Cdecl, so each declaration must match its native signature exactly.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MelroFen.TTSEngine
{
    public static class MSPTTSDllImport
    {
        /// <summary>
        /// Relative path to the native library; every declaration below loads from it.
        /// </summary>
        private const string DllPath = "msp/msc.dll";

        [DllImport(DllPath, EntryPoint = "QTTSInit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QTTSInit([MarshalAs(UnmanagedType.LPStr)]string configs);

        /// <summary>
        /// Returns a pointer to native memory holding audioLen bytes, which the caller copies out
        /// with Marshal.Copy; synthStatus is compared with TTS_FLAG values and errorCode with
        /// UErrorCode.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "QTTSAudioGet", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr QTTSAudioGet([MarshalAs(UnmanagedType.LPStr)]string sessionID, ref int audioLen, ref int synthStatus, ref int errorCode);

        /// <summary>
        /// Returns a pointer to an ANSI string that the caller reads with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "QTTSAudioInfo", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr QTTSAudioInfo([MarshalAs(UnmanagedType.LPStr)]string sessionID);

        [DllImport(DllPath, EntryPoint = "QTTSFini", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QTTSFini();

        /// <summary>
        /// paramValue is a caller-sized buffer filled on the native side, with valueLen passed by
        /// reference.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "QTTSGetParam", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QTTSGetParam([MarshalAs(UnmanagedType.LPStr)]string sessionID, [MarshalAs(UnmanagedType.LPStr)]string paramName,
            [MarshalAs(UnmanagedType.LPStr)]StringBuilder paramValue, ref int valueLen);

        /// <summary>
        /// The session id comes back as a pointer; the caller converts it with PtrToStringAnsi and
        /// treats a null or empty id as failure.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "QTTSSessionBegin", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr QTTSSessionBegin([MarshalAs(UnmanagedType.LPStr)]string params_, ref int errorCode);

        [DllImport(DllPath, EntryPoint = "QTTSSessionEnd", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QTTSSessionEnd([MarshalAs(UnmanagedType.LPStr)]string sessionID,[MarshalAs(UnmanagedType.LPStr)]string hints);

        /// <summary>
        /// textLen is a byte count in the ANSI encoding, not a character count.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "QTTSTextPut", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QTTSTextPut([MarshalAs(UnmanagedType.LPStr)]string sessionID, [MarshalAs(UnmanagedType.LPStr)]string textString, int textLen, [MarshalAs(UnmanagedType.LPStr)]string params_);

        [DllImport(DllPath, EntryPoint = "QTTSSynthToFile", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int QTTSSynthToFile([MarshalAs(UnmanagedType.LPStr)]string sessionID, [MarshalAs(UnmanagedType.LPStr)]string text, int type, [MarshalAs(UnmanagedType.LPStr)]string waveFile, [MarshalAs(UnmanagedType.LPStr)]string params_);
    }
}
