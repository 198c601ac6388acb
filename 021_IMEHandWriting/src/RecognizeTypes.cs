/*
 * Managed-side choices for handwriting recognition: language, engine mode, how input is split,
 * whether single or multi-line recognition is called, and a callback that gets every candidate
 * string at once.
 */
using System.Collections.Generic;

namespace IMEHandWriting
{
    /// <summary>
    /// 识别语种
    /// </summary>
    public enum RecognizeLanguage
    {
        Chinese_GBK,
        English,
        Numerals,
        Symbols,
        Chinese_PinYin,
        All,
        PRC_S
    }

    /// <summary>
    /// 手写识别引擎方式
    /// </summary>
    public enum RecognizeMode
    {
        Default,
        Rotation
    }

    /// <summary>
    /// 手写识别切分方式
    /// </summary>
    public enum RecognizeManner
    {
        SingleChar,
        Sent_Line,
        Send_Multi_Line,
        Sent_Ovlp,
        Sent_Fs,
        Sent_En_Word
    }

    /// <summary>
    /// 识别调用方式：单字或多行
    /// </summary>
    public enum RecognizeHandlerType
    {
        RecognizeSingle,
        RecognizeMultiLine
    }

    /// <summary>
    /// 输入法手写识别全部结果回调
    /// </summary>
    public delegate void IMEHWRecognizeAllReturnEventHandler(List<string> textList);
}
