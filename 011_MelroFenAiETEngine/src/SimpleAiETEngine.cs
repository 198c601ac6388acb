using MelroFen.EngineService.Model.EmbdEval;
using System;
using System.Runtime.InteropServices;
using MelroFen.Common;

namespace MelroFen.AiETEngine
{
    /// <summary>
    /// Simple AiET DLL 库函数导入
    /// </summary>
    public class SimpleAiETDllimport
    {
        /// <summary>
        /// Every entry point here is static, so an instance holds no state, and constructing one
        /// loads nothing. The DLL path is relative, and the Windows loader resolves it on the first
        /// call through the normal DLL search order. A missing or misplaced file therefore surfaces
        /// as a DllNotFoundException at that first call, not at startup. Strings marked LPStr are
        /// converted to ANSI with the system code page. Paths or text with characters outside that
        /// code page can arrive altered. Only the kernel DLL path in InitEngine is passed as
        /// UTF-16. SetLastError is set on each import, so Marshal.GetLastWin32Error right after a
        /// call returns the native error code. That code holds only until the next interop call on
        /// the same thread.
        /// </summary>
        public SimpleAiETDllimport() 
        {

        }

        /// <summary>
        /// DLL路径
        /// </summary>
        private const string DLL_PATH = @"aiet\SimpleAiET.dll";

        /// <summary>
        /// 追加音频
        /// </summary>
        /// <param name="pWaveData"></param>
        /// <param name="nSampleCount"></param>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "AppendAudio", SetLastError = true)]
        public static extern int AppendAudio(
          [In] byte[] pWaveData,
          [In] int nSampleCount);

        /// <summary>
        /// 计算模板文件引擎数据
        /// </summary>
        /// <param name="wavePath"></param>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CalcuTemplateWave", SetLastError = true)]
        public static extern int  CalcuTemplateWave([In][MarshalAs(UnmanagedType.LPStr)] string wavePath);

        /// <summary>
        /// 结束音频
        /// </summary>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "EndAudio", SetLastError = true)]
        public static extern int EndAudio();

        /// <summary>
        /// 生成语法
        /// </summary>
        /// <param name="nFuction"></param>
        /// <param name="nCodeFormat"></param>
        /// <param name="strPaperPath"></param>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GenerateGrammar", SetLastError = true)]
        public static extern int GenerateGrammar(
          [In] int nFuction,
          [In] int nCodeFormat,
          [In][MarshalAs(UnmanagedType.LPStr)] string strPaperPath);

        /// <summary>
        /// 生成语法（字符串方式）
        /// </summary>
        /// <param name="nFuction"></param>
        /// <param name="nCodeFormat"></param>
        /// <param name="strPaper"></param>
        /// <param name="paperlen"></param>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GenerateGrammar2", SetLastError = true)]
        public static extern int GenerateGrammar2(
          [In] int nFuction,
          [In] int nCodeFormat,
          [In][MarshalAs(UnmanagedType.LPStr)] string strPaper,
          [In] int paperlen);

        /// <summary>
        /// 获取总评分
        /// </summary>
        /// <param name="pSubLevel"></param>
        /// <param name="pScore"></param>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetAllScore", SetLastError = true)]
        public static extern int GetAllScore(
          ref tagPaperLevel pSubLevel,
          ref tagScore pScore);

        /// <summary>
        /// 获取错误数量
        /// </summary>
        /// <param name="pnErrorCount"></param>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetErrorCount", SetLastError = true)]
        public static extern int GetErrorCount(ref ushort pnErrorCount);

        /// <summary>
        /// 获取错误数据
        /// </summary>
        /// <param name="nErrorIndex"></param>
        /// <param name="pSubLevel"></param>
        /// <param name="pErrorInfo"></param>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetErrorData", SetLastError = true)]
        public static extern int GetErrorData(
          [In] short nErrorIndex,
          ref tagPaperLevel pSubLevel,
          ref short pErrorInfo);

        /// <summary>
        /// 获取口头练习字符串
        /// </summary>
        /// <param name="pSubLevel"></param>
        /// <param name="nLevel"></param>
        /// <param name="ppPaper"></param>
        /// <param name="pnPaperSize"></param>
        /// <param name="posBegin"></param>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetOralPaper", SetLastError = true)]
        public static extern int GetOralPaper(
          ref tagPaperLevel pSubLevel,
          [In] short nLevel,
          [Out] byte[] ppPaper,
          ref int pnPaperSize,
          ref int posBegin);

        /// <summary>
        /// 获取口头练习字符串
        /// </summary>
        /// <param name="nSentIndex"></param>
        /// <param name="nWordIndex"></param>
        /// <param name="nSyllableIndex"></param>
        /// <param name="nPhoneIndex"></param>
        /// <param name="nLevel"></param>
        /// <param name="ppPaper"></param>
        /// <param name="pnPaperSize"></param>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetOralPaper2", SetLastError = true)]
        public static extern long GetOralPaper2(
          [In] short nSentIndex,
          [In] short nWordIndex,
          [In] short nSyllableIndex,
          [In] short nPhoneIndex,
          [In] short nLevel,
          [Out] byte[] ppPaper,
          ref int pnPaperSize);

        /// <summary>
        /// 初始化引擎
        /// </summary>
        /// <param name="kernelDllPath"></param>
        /// <param name="szACModelPath"></param>
        /// <param name="szTTSResPath"></param>
        /// <param name="ptrDllProc"></param>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "InitEngine", SetLastError = true)]
        public static extern int InitEngine(
          [In][MarshalAs(UnmanagedType.LPWStr)] string kernelDllPath,
          [In][MarshalAs(UnmanagedType.LPStr)] string szACModelPath,
          [In][MarshalAs(UnmanagedType.LPStr)] string szTTSResPath,
          PCBMsgProc ptrDllProc);

        /// <summary>
        /// 运行环节
        /// </summary>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Runstep", SetLastError = true)]
        public static extern int Runstep();

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="paramType"></param>
        /// <param name="paramValue"></param>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetParam", SetLastError = true)]
        public static extern int SetParam(uint paramType, int paramValue);

        /// <summary>
        /// 使用语法开始
        /// </summary>
        /// <param name="bWithGrm"></param>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "StartWithGrm", SetLastError = true)]
        public static extern int StartWithGrm([MarshalAs(UnmanagedType.I1)] bool bWithGrm);

        /// <summary>
        /// 反初始化引擎
        /// </summary>
        /// <returns></returns>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "UnInitEngine", SetLastError = true)]
        public static extern int UnInitEngine();

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="strLogPath">日志路径</param>
        /// <param name="logInfo">日志信息</param>
        [DllImport(DLL_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Log", SetLastError = true)]
        public static extern void Log(string strLogPath, IntPtr logInfo); 
    }
 

    /// <summary>
    /// The engine calls this delegate back through the pointer passed to InitEngine, so the Cdecl
    /// attribute has to match the DLL's calling convention. With any other convention the stack is
    /// left unbalanced on return. The marshaled pointer does not keep the delegate object alive. If
    /// the engine calls back after InitEngine returns, the caller must hold a reference to the same
    /// delegate instance until UnInitEngine. Otherwise the garbage collector can reclaim it, and
    /// the next callback crashes the process. The wParam and lParam values are passed through as
    /// raw integers and pointers. Their meaning depends on uMsg.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PCBMsgProc(
      IntPtr pUser,
      IntPtr hObj,
      int uMsg,
      int wParam,
      IntPtr lParam);
}
