/*
 * Declares the Aiwrite.dll handwriting engine calls and the types they use: point records,
 * parameter ids, and flag and mode values for those parameters. The externs take raw pointers, so
 * callers need unsafe code with fixed buffers or unmanaged memory that stays valid during each
 * call. With no CallingConvention given, the platform default (Winapi) applies. Parameter values
 * such as a language mask are passed to HCR_SetParam as UInt32.
 */
using System;
using System.Runtime.InteropServices;

namespace IMEHandWriting
{
    /// <summary>
    /// 手写识别引擎接口 (Aiwrite)
    /// </summary>
    public static unsafe class AiwriteDllImport
    {
        private const string DllName = "Aiwrite.dll";

        /// <summary>
        /// pData must stay pinned for dataLength bytes while the call runs.
        /// </summary>
        [DllImport(DllName)]
        public static extern int HCR_Init(byte* pData, int dataLength);

        [DllImport(DllName)]
        public static extern int HCR_Exit();

        [DllImport(DllName)]
        public static extern int HCR_SetParam(HCR_PARAM param, UInt32 value);

        [DllImport(DllName)]
        public static extern int HCR_SetWritingArea(int left, int right, int top, int bottom);

        /// <summary>
        /// The UInt16 buffers must have room for nList entries; points go in as a raw block through
        /// pPoints.
        /// </summary>
        [DllImport(DllName)]
        public static extern int HCR_Recognize(IntPtr pPoints, int nPoints, UInt16* pList, int nList);

        [DllImport(DllName)]
        public static extern int HCR_RecognizeHZ(IntPtr pPoints, int nPoints, UInt16* pList, int nList,
            UInt16* spt, UInt16* ept, ref int linecount, UInt16* linecounteach);

        [DllImport(DllName)]
        public static extern int HCR_RecognizeEn_MultiLine(IntPtr pPoints, int nPoints, UInt16* pList, int nList,
            UInt16* spt, UInt16* ept, ref int linecount, UInt16* linecounteach);

        [DllImport(DllName)]
        public static extern int HCR_GetResultPoint(int iCandIndex, int iCharIndex, ref int iBeginPoint, ref int iEndPoint);

        [DllImport(DllName)]
        public static extern int HCR_Predict(UInt16* pCharList, int nChars, UInt16* pList, int nList);

        [DllImport(DllName)]
        public static extern int HCR_py2hz(UInt16* pPinYin, UInt16* pHZ);

        [DllImport(DllName)]
        public static extern UInt16* HCR_py2bz(UInt16* pPinYin);

        [DllImport(DllName)]
        public static extern int HCR_py2monophone(UInt16* pPinYin, UInt16* pShengMu, UInt16* pYunMu, UInt16* pShengDiao);
    }

    /// <summary>
    /// 笔迹点，(-1,0) 为笔画结束，(-1,-1) 为书写结束
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HCR_POINT_T
    {
        /// <summary>
        /// Sequential layout keeps X and then Y as two 16-bit fields, 4 bytes per point, so an
        /// array of them forms one contiguous block.
        /// </summary>
        public Int16 X;
        public Int16 Y;

        public HCR_POINT_T(Int16 x, Int16 y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// 引擎参数
    /// </summary>
    public enum HCR_PARAM
    {
        HCR_PARAM_LANGUAGE = 0,
        HCR_PARAM_RECOGMODE = 1,
        HCR_PARAM_RECOGMANNER = 2,
        HCR_PARAM_MAXCANDNUM = 3
    }

    /// <summary>
    /// 识别语种，可按位组合
    /// </summary>
    public enum HCR_LANGUAGETYPE_T : uint
    {
        /// <summary>
        /// These are bit flags that can be combined, e.g. HCR_SINGLE_HZ | HCR_DIGIT = 0x00000101.
        /// </summary>
        HCR_SINGLE_HZ = 0x00000001,
        HCR_MULTILINE_HZ = 0x00000002,
        HCR_PINYIN_ONLY = 0x00000010,
        HCR_DIGIT = 0x00000100,
        HCR_CHARACTER = 0x00000800,
        HCR_SINGLE_WORD = 0x00010000,
        HCR_MULTILINE_EN = 0x00020000
    }

    /// <summary>
    /// 识别方式
    /// </summary>
    public enum HCR_RECOGMODE_T
    {
        HCR_MODE_DEFAULT = 0,
        HCR_MODE_ROTATE = 1
    }

    /// <summary>
    /// 切分方式
    /// </summary>
    public enum HCR_RECOGMANNER_T
    {
        HCR_ANY_CHAR = 0,
        HCR_LINE_SENTENCE = 1,
        HCR_OVLP_SENTENCE = 2,
        HCR_FS_SENTENCE = 3,
        HCR_EN_WORD = 4
    }
}
