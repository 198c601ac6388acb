/*
 * Wraps a native handwriting recognition engine, reached through AiwriteDllImport, behind one
 * lazily created instance. Initial loads Aiwrite.dat from BinPath into unmanaged memory and starts
 * the engine with HCR_Init. Only if that returns 0 does SetParam push language, segmentation
 * manner, mode, candidate limit and writing area, and the recognition wrappers push these again
 * before every native call. RecognizeFromPoints turns pen points into a flat Int16 buffer closed
 * by a (-1,-1) pair and runs single or multi-line native recognition, with up to three attempts
 * that restart the engine after each exception. The zero-separated UTF-16 codes that come back are
 * split into strings in the shared static RecognizeStrings, which go both to the
 * IMEHWRecognizeAllReturn event and to the caller; Initial must run first, because the point list
 * stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Ink;

namespace IMEHandWriting
{
    /// <summary>
    /// The private constructor and the Instance property allow a single object, so every caller
    /// shares the same engine state, point list and result list.
    /// </summary>
    public class IMEHandEngine
    {
        #region 私有字段
        /// <summary>
        /// Number of attempts for each native recognition or prediction call. The loop counter is
        /// increased before the call, and another attempt follows only while the counter is below
        /// this value, so at most 3 attempts run.
        /// </summary>
        private const int count = 3;
        /// <summary>
        /// Sent to the engine as HCR_PARAM_MAXCANDNUM and also used by RecognizeFromPoints to cut
        /// single-character results down to the first 10 strings.
        /// </summary>
        private const int MaxWordCount = 10;
        /// <summary>
        /// Pen points waiting for the next recognition. Either Initial overload creates it, and
        /// Recognize empties it after each run. While it is still null, RecognizeFromPoints returns
        /// an empty list without calling the engine.
        /// </summary>
        private List<HCR_POINT_T> penPointList;

        /// <summary>
        /// Set to true only when the native init returned 0. While it is false,
        /// SetRecognizeLanguage, SetRecognizeManner, SetRecognizeMode and SetParam do nothing, and
        /// the HCR_*_i wrappers skip their parameter pushes.
        /// </summary>
        private bool HCR_Initial = false;
        /// <summary>
        /// Set only by the Initial overload that takes an InkPicture; the size-based overload
        /// leaves it as it was.
        /// </summary>
        private InkPicture inkPicture;
        private bool _editMode;

        private Label[] RecognizeChar = new Label[0];
        /// <summary>
        /// Receives the ids of strokes added to the control's ink, through Ink_InkAdded.
        /// </summary>
        private List<int> _strokeList = new List<int>();
        /// <summary>
        /// One list of raw UTF-16 codes per result string. ConvertEnAndCn fills it for SingleChar
        /// and the sentence manners, and GetPredictChars fills it for every predicted character.
        /// </summary>
        private List<List<UInt16>> recognizeCharCodes = new List<List<ushort>>();
        /// <summary>
        /// Capacity of the candidate buffers handed to the native recognize and predict calls. In
        /// the recognize paths, a returned count larger than this is clipped before the buffer is
        /// read.
        /// </summary>
        private int number_Size = 1024;
        private string _binPath;
        /// <summary>
        /// Static and shared. Recognition and prediction clear and refill this same list, and the
        /// multi-line, early-return and prediction paths hand it out directly, so a list returned
        /// earlier changes when the next call runs.
        /// </summary>
        internal static List<string> RecognizeStrings = new List<string>();

        private bool _IsMixCNIMEHandWritingSymbols;
        private bool _IsMixCNIMEHandWritingNumerals;
        private bool _IsMixENIMEHandWritingSymbols;

        /// <summary>
        /// Only stored and returned through RecognizeDelay.
        /// </summary>
        private float _recognizeDelay = 500;
        private bool _refreshInkHand = true;
        /// <summary>
        /// Chinese_GBK until changed. SetParam sends it to the engine after a successful init.
        /// </summary>
        private RecognizeLanguage _recognizeLanguage = RecognizeLanguage.Chinese_GBK;
        private RecognizeMode _recognizeMode;
        /// <summary>
        /// Starts as Sent_Line. There is no public setter, so it changes only through
        /// SetWritingArea or SetWritingAreaMargin.
        /// </summary>
        private RecognizeManner _recognizeManner = RecognizeManner.Sent_Line;

        /// <summary>
        /// Writing-area bounds, handed to HCR_SetWritingArea in the order left, right, top, bottom.
        /// Each Initial overload sets them from the control or the given size, with the origin at
        /// 0,0.
        /// </summary>
        private int _writingAreaRight;
        private int _writingAreaBottom;
        private int _writingAreaLeft;
        private int _writingAreaTop;

        #endregion

        #region 属性
        /// <summary>
        /// 候选最大个数
        /// </summary>
        public int Number_Size
        {
            get
            {
                return number_Size;
            }
            set
            {
                number_Size = value;
            }
        }
        /// <summary>
        /// 识别引擎文件路径
        /// </summary>
        public string BinPath
        {
            get
            {
                return _binPath;
            }
            set
            {
                _binPath = value;
                // The path is also copied to HandWritingDebugResult.Instance.
                HandWritingDebugResult.Instance.BinPath = value;
            }
        }

        /// <summary>
        /// 叠加中文手写符号
        /// </summary>
        public bool IsMixCNIMEHandWritingSymbols
        {
            get
            {
                return _IsMixCNIMEHandWritingSymbols;
            }
            set
            {
                _IsMixCNIMEHandWritingSymbols = value;
            }
        }
        /// <summary>
        /// 叠加中文手写数字
        /// </summary>
        public bool IsMixCNIMEHandWritingNumerals
        {
            get
            {
                return _IsMixCNIMEHandWritingNumerals;
            }
            set
            {
                _IsMixCNIMEHandWritingNumerals = value;
            }
        }

        /// <summary>
        /// 叠加中英文手写符号
        /// </summary>
        public bool IsMixENIMEHandWritingSymbols
        {
            get
            {
                return _IsMixENIMEHandWritingSymbols;
            }
            set
            {
                _IsMixENIMEHandWritingSymbols = value;
            }
        }
        /// <summary>
        /// 发起识别延迟：单位毫秒
        /// </summary>
        public float RecognizeDelay
        {
            get
            {
                return _recognizeDelay;
            }
            set
            {
                _recognizeDelay = value;
            }
        }
        /// <summary>
        /// 是否是编辑模式
        /// </summary>
        public bool EditMode
        {
            // Write-only; the value is stored in _editMode.
            set { _editMode = value; }
        }

        /// <summary>
        /// 是否应该自动刷新InkHand
        /// </summary>
        public bool RefreshInkHand
        {
            get { return _refreshInkHand; }
            set { _refreshInkHand = value; }
        }
        /// <summary>
        /// 识别语种
        /// </summary>
        public RecognizeLanguage RecognizeLanguage
        {
            get
            {
                return _recognizeLanguage;
            }
            set
            {
                _recognizeLanguage = value;
                // Applied at once if the engine is running. Otherwise it is only stored, and it
                // reaches the engine through SetParam after a successful HCR_Init.
                SetRecognizeLanguage();
            }
        }
        /// <summary>
        /// Reflects only the outcome of the most recent HCR_Init.
        /// </summary>
        public bool HasInitial
        {
            get
            {
                return HCR_Initial;
            }
        }
        /// <summary>
        /// 设置识别语种
        /// </summary>
        private void SetRecognizeLanguage()
        {
            // The three IsMix* flags are read here. Changing them takes effect the next time the
            // language is pushed, and every recognition wrapper does that while the engine is
            // initialized.
            if (HCR_Initial == true)
            {
                switch (_recognizeLanguage)
                {
                    case RecognizeLanguage.Chinese_GBK:
                        // Chinese starts from multi-line Hanzi. It may add the digit class and,
                        // for symbols, the fixed mask 0x80000800u; with both flags on, the value
                        // is HCR_MULTILINE_HZ | HCR_DIGIT | 0x80000800u.
                        UInt32 lan = (UInt32)(0 | (UInt32)HCR_LANGUAGETYPE_T.HCR_MULTILINE_HZ);
                        if (IsMixCNIMEHandWritingNumerals == true)
                        {
                            lan |= (UInt32)HCR_LANGUAGETYPE_T.HCR_DIGIT;
                        }
                        if (IsMixCNIMEHandWritingSymbols == true)
                        {
                            lan |= 0x80000800u;
                        }
                        AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_LANGUAGE, lan);

                        // Each case records the exact value it sent to the engine on
                        // HandWritingDebugResult.Instance.
                        HandWritingDebugResult.Instance.pa.Language = lan;
                        break;
                    case RecognizeLanguage.English:
                        // English combines single-word and multi-line English, and adds the
                        // character class when IsMixENIMEHandWritingSymbols is set.
                        UInt32 lang = (UInt32)HCR_LANGUAGETYPE_T.HCR_SINGLE_WORD | (UInt32)HCR_LANGUAGETYPE_T.HCR_MULTILINE_EN;
                        if (IsMixENIMEHandWritingSymbols == true)
                        {
                            lang |= (UInt32)HCR_LANGUAGETYPE_T.HCR_CHARACTER;
                        }
                        AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_LANGUAGE, lang);

                        HandWritingDebugResult.Instance.pa.Language = lang;
                        break;
                    case RecognizeLanguage.Numerals:
                        AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_LANGUAGE, (UInt32)HCR_LANGUAGETYPE_T.HCR_DIGIT);

                        HandWritingDebugResult.Instance.pa.Language = (UInt32)HCR_LANGUAGETYPE_T.HCR_DIGIT;
                        break;
                    case RecognizeLanguage.Symbols:
                        AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_LANGUAGE, (UInt32)HCR_LANGUAGETYPE_T.HCR_CHARACTER);

                        HandWritingDebugResult.Instance.pa.Language = (UInt32)HCR_LANGUAGETYPE_T.HCR_CHARACTER;
                        break;
                    case RecognizeLanguage.Chinese_PinYin:
                        AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_LANGUAGE, (UInt32)HCR_LANGUAGETYPE_T.HCR_PINYIN_ONLY);

                        HandWritingDebugResult.Instance.pa.Language = (UInt32)HCR_LANGUAGETYPE_T.HCR_PINYIN_ONLY;
                        break;
                    // All combines the character, digit, single Hanzi and single word classes into
                    // one mask. A language with no case in this switch sends nothing, so the
                    // engine keeps its current language.
                    case RecognizeLanguage.All:
                        AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_LANGUAGE,
                                                      (UInt32)
                                                      (HCR_LANGUAGETYPE_T.HCR_CHARACTER |
                                                       HCR_LANGUAGETYPE_T.HCR_DIGIT | HCR_LANGUAGETYPE_T.HCR_SINGLE_HZ |
                                                       HCR_LANGUAGETYPE_T.HCR_SINGLE_WORD));

                        HandWritingDebugResult.Instance.pa.Language = (UInt32)
                                                      (HCR_LANGUAGETYPE_T.HCR_CHARACTER |
                                                       HCR_LANGUAGETYPE_T.HCR_DIGIT | HCR_LANGUAGETYPE_T.HCR_SINGLE_HZ |
                                                       HCR_LANGUAGETYPE_T.HCR_SINGLE_WORD);

                        break;
                }
            }
        }

        /// <summary>
        /// 手写识别引擎方式
        /// </summary>
        public RecognizeMode RecognizeMode
        {
            get
            {
                return _recognizeMode;
            }
            set
            {
                _recognizeMode = value;
                SetRecognizeMode();
            }
        }

        /// <summary>
        /// Maps Default and Rotation to the engine's recognition modes; any other value sends
        /// nothing.
        /// </summary>
        private void SetRecognizeMode()
        {
            if (HCR_Initial == true)
            {
                switch (_recognizeMode)
                {
                    case RecognizeMode.Default:
                        AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_RECOGMODE, (UInt32)HCR_RECOGMODE_T.HCR_MODE_DEFAULT);

                        HandWritingDebugResult.Instance.pa.RecoMode = (UInt32)HCR_RECOGMODE_T.HCR_MODE_DEFAULT;
                        break;
                    case RecognizeMode.Rotation:
                        AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_RECOGMODE, (UInt32)HCR_RECOGMODE_T.HCR_MODE_ROTATE);

                        HandWritingDebugResult.Instance.pa.RecoMode = (UInt32)HCR_RECOGMODE_T.HCR_MODE_ROTATE;
                        break;

                }

            }

        }
        /// <summary>
        /// 手写识别切分方式
        /// </summary>
        public RecognizeManner RecognizeManner
        {
            get
            {
                return _recognizeManner;
            }
        }

        /// <summary>
        /// Sends the stored manner to the engine. With no public setter, the manner stored by
        /// SetWritingArea or SetWritingAreaMargin reaches the engine only here, through SetParam or
        /// the recognition wrappers.
        /// </summary>
        private void SetRecognizeManner()
        {
            if (HCR_Initial == true)
            {
                switch (_recognizeManner)
                {
                    case RecognizeManner.SingleChar:
                        AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_RECOGMANNER, (UInt32)HCR_RECOGMANNER_T.HCR_ANY_CHAR);

                        HandWritingDebugResult.Instance.pa.RecoManner = (UInt32)HCR_RECOGMANNER_T.HCR_ANY_CHAR;
                        break;

                    // The single-line and multi-line sentence manners both become
                    // HCR_LINE_SENTENCE for the engine, and ConvertEnAndCn treats them alike too.
                    case RecognizeManner.Sent_Line:
                    case RecognizeManner.Send_Multi_Line:
                        AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_RECOGMANNER, (UInt32)HCR_RECOGMANNER_T.HCR_LINE_SENTENCE);

                        HandWritingDebugResult.Instance.pa.RecoManner = (UInt32)HCR_RECOGMANNER_T.HCR_LINE_SENTENCE;
                        break;

                    case RecognizeManner.Sent_Ovlp:
                        AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_RECOGMANNER, (UInt32)HCR_RECOGMANNER_T.HCR_OVLP_SENTENCE);

                        HandWritingDebugResult.Instance.pa.RecoManner = (UInt32)HCR_RECOGMANNER_T.HCR_OVLP_SENTENCE;
                        break;

                    case RecognizeManner.Sent_Fs:
                        AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_RECOGMANNER, (UInt32)HCR_RECOGMANNER_T.HCR_FS_SENTENCE);

                        HandWritingDebugResult.Instance.pa.RecoManner = (UInt32)HCR_RECOGMANNER_T.HCR_FS_SENTENCE;
                        break;

                    case RecognizeManner.Sent_En_Word:
                        AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_RECOGMANNER, (UInt32)HCR_RECOGMANNER_T.HCR_EN_WORD);

                        HandWritingDebugResult.Instance.pa.RecoManner = (UInt32)HCR_RECOGMANNER_T.HCR_EN_WORD;
                        break;
                }
            }
        }
        #endregion

        #region 事件与回调
        public event IMEHWRecognizeAllReturnEventHandler IMEHWRecognizeAllReturn;
        /// <summary>
        /// 输入法手写识别全部结果回调事件
        /// </summary>
        /// <param name="textList">识别结果列表</param>
        private void CallIMEHWRecognizeAllReturn(List<string> textList)
        {
            // Handlers receive the shared RecognizeStrings instance, not a copy, so the next
            // recognition clears what they hold.
            if (IMEHWRecognizeAllReturn != null)
            {
                IMEHWRecognizeAllReturn(textList);
            }
        }

        #endregion

        #region 初始化

        #region 对象单一实例
        /// <summary>
        /// 私有构造函数，保证单一实例
        /// </summary>
        private IMEHandEngine()
        {
            
        }

        private static IMEHandEngine _IMEHandEngine = null;

        public static IMEHandEngine Instance
        {
            get
            {
                // Created on first access; every later access returns the same object.
                if (_IMEHandEngine == null)
                {
                    _IMEHandEngine = new IMEHandEngine();
                }
                return _IMEHandEngine;
            }
        }
        #endregion
        /// <summary>
        /// 初始化手写识别引擎
        /// </summary>
        /// <param name="inkPicture">输入控件</param>
        /// <param name="binPath">识别引擎路径,不带Aiwrite.dat</param>
        /// <param name="isNeedOutputDebug">是否需要落Debug文件</param>
        public void Initial(InkPicture inkPicture, string binPath, bool isNeedOutputDebug = false)
        {
            // The writing area is filled before HCR_Init, because SetParam inside it sends these
            // bounds to the engine.
            this.inkPicture = inkPicture;
            BinPath = binPath;
            HandWritingDebugResult.Instance.OutputDebug = isNeedOutputDebug;

            _writingAreaLeft = 0;
            _writingAreaTop = 0;
            _writingAreaRight = inkPicture.Width;
            _writingAreaBottom = inkPicture.Height;

            // Every stroke added to the control's ink appends its ids to _strokeList.
            inkPicture.Ink.InkAdded += Ink_InkAdded;

            // If Aiwrite.dat cannot be opened, ReadFile throws here and the exception leaves
            // Initial. On a first call, penPointList is then never created.
            HCR_Init();
            // A new empty list replaces any points left over from an earlier initialization.
            penPointList = new List<HCR_POINT_T>();
        }


        /// <summary>
        /// 初始化手写识别引擎
        /// </summary>
        /// <param name="writingAreaWidth">书写区域宽度</param>
        /// <param name="writingAreaHeight">书写区域高度</param>
        /// <param name="binPath">识别引擎路径,不带Aiwrite.dat</param>
        /// <param name="isNeedOutputDebug">是否需要落Debug文件</param>
        public void Initial(int writingAreaWidth, int writingAreaHeight, string binPath, bool isNeedOutputDebug = false)
        {
            // Works like the InkPicture overload but has no ink control and no stroke tracking.
            // The area runs from 0,0 to width by height.
            BinPath = binPath;
            HandWritingDebugResult.Instance.OutputDebug = isNeedOutputDebug;
            _writingAreaLeft = 0;
            _writingAreaTop = 0;
            _writingAreaRight = writingAreaWidth;
            _writingAreaBottom = writingAreaHeight;

            HCR_Init();
            penPointList = new List<HCR_POINT_T>();
        }

        /// <summary>
        /// 手写识别抬笔
        /// </summary>
        private void Ink_InkAdded(object sender, StrokesEventArgs e)
        {
            _strokeList.AddRange(e.StrokeIds);
        }

        /// <summary>
        /// 初始化手写识别引擎
        /// </summary>
        private unsafe void HCR_Init()
        {
            // The whole engine data file, expected directly inside BinPath, is read into memory.
            Byte[] EngineData = ReadFile(Path.Combine(_binPath, "Aiwrite.dat"));
            int ret = -1;
            unsafe
            {
                // The data is copied into an unmanaged block, so the native init gets a pointer
                // that does not move, together with its byte length.
                IntPtr pData = Marshal.AllocHGlobal(EngineData.Length);
                Marshal.Copy(EngineData, 0, pData, EngineData.Length);

                ret = AiwriteDllImport.HCR_Init((byte*)pData, EngineData.Length);
            }
            // A native return of 0 counts as success. Any other value leaves the engine marked
            // uninitialized, and later parameter pushes are skipped.
            if (ret == 0)
            {
                HCR_Initial = true;
            }
            else
            {
                HCR_Initial = false;
            }
            // Called in both cases; it does nothing unless the init succeeded.
            SetParam();

        }

        /// <summary>
        /// 反初始化手写引擎
        /// </summary>
        public void UnInitial()
        {
            // Shuts down the native engine through HCR_Exit.
            AiwriteDllImport.HCR_Exit();
        }


        /// <summary>
        /// Stores the manner, language and explicit bounds without calling the engine. They reach
        /// it at the next SetParam or recognition call, each of which pushes them again. Note the
        /// argument order: left, right, top, bottom.
        /// </summary>
        public void SetWritingAreaMargin(RecognizeManner manner, RecognizeLanguage lang, int left, int right, int top, int bottom)
        {
            _recognizeManner = manner;
            _recognizeLanguage = lang;
            _writingAreaLeft = left;
            _writingAreaTop = top;
            _writingAreaRight = right;
            _writingAreaBottom = bottom;
        }


        /// <summary>
        /// Like SetWritingAreaMargin but with the origin fixed at 0,0, so width 800 and height 600
        /// give right 800 and bottom 600.
        /// </summary>
        public void SetWritingArea(RecognizeManner manner, RecognizeLanguage lang, int width, int height)
        {
            _recognizeManner = manner;
            _recognizeLanguage = lang;
            _writingAreaLeft = 0;
            _writingAreaTop = 0;
            _writingAreaRight = width;
            _writingAreaBottom = height;
        }

        #endregion

        #region 字符联想
        /// <summary>
        /// 获取字符联想
        /// </summary>
        /// <param name="recognizeChars">文章中已有的字(内容和顺序不要改变)</param>
        /// <returns>联想结果列表</returns>
        public List<string> GetPredictTextList(string recognizeChars)
        {
            GetPredictChars(recognizeChars);
            return RecognizeStrings;
        }
        /// <summary>
        /// 获取字符联想结果
        /// </summary>
        /// <param name="recognizeChars">文章中已有的字(内容和顺序不要改变)</param>
        private unsafe void GetPredictChars(string recognizeChars)
        {
            // Each UTF-16 code unit of the existing text is passed unchanged to HCR_Predict as the
            // context.
            UInt16[] list = new UInt16[recognizeChars.Length];
            for (int i = 0; i < recognizeChars.Length; i++)
            {
                list[i] = recognizeChars[i];
            }
            // Stays -1 if every attempt throws. The result loop below then adds nothing, and
            // RecognizeStrings is left empty.
            int iCandCount = -1;
            // Buffer of number_Size code units for the engine to fill with predicted characters.
            UInt16[] candlist = new UInt16[number_Size];
            fixed (UInt16* pBuff = candlist)
            {
                fixed (UInt16* pCharList = list)
                {
                    int i = 0;
                    // Up to count attempts. After each exception the engine is shut down, reloaded
                    // from Aiwrite.dat and reconfigured before the next try; after the third
                    // failure the loop ends.
                    while (true)
                    {
                        i++;
                        try
                        {
                            iCandCount = AiwriteDllImport.HCR_Predict(pCharList, list.Length, pBuff, number_Size);
                            break;
                        }
                        catch
                        {
                            AiwriteDllImport.HCR_Exit();
                            HCR_Init();
                            SetParam();
                            if (i < count)
                            {
                                continue;
                            }
                            break;
                        }
                    }
                }
            }
            // Results of any earlier recognition or prediction are dropped before the new ones are
            // added.
            ClearRecognizeChars();
            string str = string.Empty;
            List<ushort> charsCode = new List<ushort>();
            #region  分词识别结果
            // For English, only the even slots of the buffer are kept; they are moved to the front
            // and the rest is zeroed. For example, [a, x, b, y, 0, ...] becomes [a, b, 0, 0, ...].
            // iCandCount is not changed by this step.
            if (_recognizeLanguage == RecognizeLanguage.English)
            {
                List<UInt16> candList = new List<ushort>();
                for (int i = 0; i < candlist.Length; i += 2)
                {
                    candList.Add(candlist[i]);
                }
                for (int i = 0; i < candList.Count; i++)
                {
                    candlist[i] = candList[i];
                }
                for (int i = candList.Count; i < candlist.Length; i++)
                {
                    candlist[i] = 0;
                }
            }
            // Each nonzero code becomes its own one-character string with its own code list.
            // Because str is reset after every character, a zero code is only skipped and adds no
            // entry.
            for (int j = 0; j < iCandCount; j++)
            {
                if (candlist[j] <= 0)
                {
                    if (!string.IsNullOrEmpty(str) && _recognizeManner == RecognizeManner.Sent_Line)
                    {
                        RecognizeStrings.Add(str);
                        recognizeCharCodes.Add(charsCode);
                        charsCode = new List<ushort>();
                    }
                    str = string.Empty;
                    continue;
                }
                // The code's two bytes are decoded as UTF-16LE. On a little-endian host this gives
                // the same character as casting the code to char.
                byte[] bytes = BitConverter.GetBytes(candlist[j]);
                string s = Encoding.Unicode.GetString(bytes);

                str = s;
                RecognizeStrings.Add(str);
                charsCode.Add(candlist[j]);

                recognizeCharCodes.Add(charsCode);
                charsCode = new List<ushort>();
                str = string.Empty;
            }
            #endregion
        }
        #endregion

        #region 手写识别
        /// <summary>
        /// Empties each inner code list before clearing the outer list, and clears RecognizeStrings
        /// first.
        /// </summary>
        private void ClearRecognizeChars()
        {
            
            RecognizeStrings.Clear();
            for (int i = 0; i < recognizeCharCodes.Count; i++)
            {
                List<ushort> chars = recognizeCharCodes[i];
                chars.Clear();
            }
            recognizeCharCodes.Clear();
        }
        /// <summary>
        /// 手写识别
        /// </summary>
        private unsafe void Recognize(ref UInt16[] StartPoints, ref UInt16[] EndPoints, ref int linecout, ref UInt16[] linecouteach)
        {
            // At most 3*1024 = 3072 points are sent. Any points beyond that are left out of this
            // run but are still cleared afterwards.
            int pointCount = penPointList.Count;
            if (pointCount > 3*1024)
            {
                pointCount = 3*1024;
            }

            //设置输入点数据
            Int16[] iPoints = new Int16[pointCount * 2 + 2];
            // Points are laid out as x, y pairs. The array has one spare pair at the end for the
            // closing marker.
            for (int i = 0; i < pointCount; i++)
            {
                iPoints[i * 2] = penPointList[i].X;
                iPoints[i * 2 + 1] = penPointList[i].Y;
            }
            // Checks the last real point: when neither of its coordinates is -1, the spare pair is
            // set to (-1,-1) and counted. For two points the array has 6 slots, slots 2 and 3 hold
            // the second point, and slots 4 and 5 become -1, giving pointCount 3. At least one
            // point is needed.
            if (iPoints[iPoints.Length - 4] != -1 && iPoints[iPoints.Length - 3] != -1)
            {
                iPoints[iPoints.Length - 2] = -1;
                iPoints[iPoints.Length - 1] = -1;
                pointCount++;
            }
            // The points are copied into unmanaged memory, which is freed at the end of this
            // method after the native call and the result conversion.
            IntPtr pPoints = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(short)) * iPoints.Length + 1);
            System.Runtime.InteropServices.Marshal.Copy(iPoints, 0, pPoints, iPoints.Length);

            // Previous results are cleared before the engine is called, so a run in which every
            // attempt fails leaves an empty result.
            RecognizeStrings.Clear();
            recognizeCharCodes.Clear();
            UInt16[] list = new UInt16[number_Size];
            int len = -1;
            // Only Chinese_GBK uses the multi-line Hanzi call, which fills start points, end
            // points and per-line counts. Every other language takes the single-result call, and
            // those arrays are left untouched.
            switch (_recognizeLanguage)
            {
                case RecognizeLanguage.Chinese_GBK:
                    #region  中文汉字多行识别
                    fixed (UInt16* pBuff = list)
                    {
                        fixed (UInt16* spt = StartPoints)
                        {
                            fixed (UInt16* ept = EndPoints)
                            {
                                fixed (UInt16* linecouteach1 = linecouteach)
                                {
                                    int i = 0;
                                    while (true)
                                    {
                                        i++;
                                        try
                                        {
                                            len = HCR_RecognizeHZ_i(pPoints, pointCount, pBuff, number_Size, spt, ept, ref linecout, linecouteach1);
                                            // A returned count larger than the buffer is clipped,
                                            // so ConvertEnAndCn never reads past the end. With
                                            // number_Size 1024, a return of 1500 becomes 1024.
                                            if (len > list.Length)
                                            {
                                                len = list.Length;
                                            }
                                            break;
                                        }
                                        catch (Exception ex)
                                        {
                                            // Logs the attempt number and the message, then
                                            // restarts the engine through HCR_Exit, HCR_Init and
                                            // SetParam. After the third failure len stays -1 and
                                            // the loop ends.
                                            Logger.Log.Error("中文手写识别引擎抛异常[{0}] Error[{1}]", i.ToString(),ex.Message);
                                            AiwriteDllImport.HCR_Exit();
                                            HCR_Init();
                                            SetParam();
                                            if (i < count)
                                            {
                                                continue;
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    break;
                // Pinyin, English and every other language except Chinese_GBK share this
                // single-result path, with the same retry rules.
                case RecognizeLanguage.Chinese_PinYin:
                case RecognizeLanguage.English:
                default:
                    fixed (UInt16* pBuff = list)
                    {
                        int i = 0;
                        while (true)
                        {
                            i++;
                            try
                            {
                                len = HCR_Recognize_i(pPoints, pointCount, pBuff, number_Size);
                                if (len > list.Length)
                                {
                                    len = list.Length;
                                }
                                break;
                            }
                            catch
                            {
                                AiwriteDllImport.HCR_Exit();
                                HCR_Init();
                                SetParam();
                                if (i < count)
                                {
                                    continue;
                                }
                                break;
                            }
                        }
                    }
                    break;
            }
            // Builds strings from the first len codes, hands them to the event handlers, and
            // empties the point list so the next recognition starts fresh.
            ConvertEnAndCn(list, len);
            CallIMEHWRecognizeAllReturn(RecognizeStrings);
            penPointList.Clear();
            System.Runtime.InteropServices.Marshal.FreeHGlobal(pPoints);
        }
        /// <summary>
        /// 设置引擎参数值
        /// </summary>
        private void SetParam()
        {
            // Pushes the stored language, manner and mode, the candidate limit of 10 and the
            // writing area. HCR_Init calls it at its end, and it does nothing unless that init
            // succeeded.
            if (HCR_Initial == true)
            {
                SetRecognizeLanguage();
                SetRecognizeManner();
                SetRecognizeMode();
                AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_MAXCANDNUM, (UInt32)MaxWordCount);

                AiwriteDllImport.HCR_SetWritingArea(_writingAreaLeft, _writingAreaRight, _writingAreaTop, _writingAreaBottom);
            }
        }
        /// <summary>
        /// 识字触发识别命令
        /// </summary>
        public unsafe int HCR_Recognize_i(IntPtr points, int pointsCount, UInt16* list, int listCount)
        {
            // Every call pushes all settings again and records the area and candidate limit on
            // HandWritingDebugResult.Instance, so values stored while the engine was off, or
            // through SetWritingArea, take effect here. The native recognition call is made even
            // when the engine is not initialized.
            if (HCR_Initial == true)
            {
                SetRecognizeLanguage();
                SetRecognizeManner();
                SetRecognizeMode();

                HandWritingDebugResult.Instance.pa.RecoLeft = _writingAreaLeft;
                HandWritingDebugResult.Instance.pa.RecoRight = _writingAreaRight;
                HandWritingDebugResult.Instance.pa.RecoTop = _writingAreaTop;
                HandWritingDebugResult.Instance.pa.RecoBottom = _writingAreaBottom;
                HandWritingDebugResult.Instance.pa.MaxCandNum = MaxWordCount;
                AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_MAXCANDNUM, (UInt32)MaxWordCount);

                AiwriteDllImport.HCR_SetWritingArea(_writingAreaLeft, _writingAreaRight, _writingAreaTop, _writingAreaBottom);
            }
            // Passes the point pointer, the point count and the result buffer. Callers treat the
            // return value as the number of codes to read.
            return AiwriteDllImport.HCR_Recognize(points, pointsCount, list, number_Size);
        }
        /// <summary>
        /// 中文、数字、符号识别命令
        /// </summary>
        public unsafe int HCR_RecognizeHZ_i(IntPtr pPoints, int nPoints, UInt16* pList, int nList,
            UInt16* spt, UInt16* ept, ref int linecount, UInt16* linecouteach)
        {
            // Prepares the engine the same way as HCR_Recognize_i before the Hanzi call, which
            // also receives the start and end point buffers and updates linecount and the per-line
            // counts.
            if (HCR_Initial == true)
            {
                SetRecognizeLanguage();
                SetRecognizeManner();
                SetRecognizeMode();
                HandWritingDebugResult.Instance.pa.RecoLeft = _writingAreaLeft;
                HandWritingDebugResult.Instance.pa.RecoRight = _writingAreaRight;
                HandWritingDebugResult.Instance.pa.RecoTop = _writingAreaTop;
                HandWritingDebugResult.Instance.pa.RecoBottom = _writingAreaBottom;
                HandWritingDebugResult.Instance.pa.MaxCandNum = MaxWordCount;
                AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_MAXCANDNUM, (UInt32)MaxWordCount);
                AiwriteDllImport.HCR_SetWritingArea(_writingAreaLeft, _writingAreaRight, _writingAreaTop, _writingAreaBottom);
            }
            return AiwriteDllImport.HCR_RecognizeHZ(pPoints, nPoints, pList, nList, spt, ept, ref linecount, linecouteach);
        }

        /// <summary>
        /// 英文、拼音多行识别命令
        /// </summary>
        public unsafe int HCR_RecognizeEn_MultiLine(IntPtr pPoints, int nPoints, UInt16* pList, int nList,
             UInt16* spt, UInt16* ept, ref int linecount, UInt16* linecouteach)
        {
            // Prepares the engine the same way again before the English and pinyin multi-line
            // call, which takes the same output buffers as the Hanzi variant.
            if (HCR_Initial == true)
            {
                SetRecognizeLanguage();
                SetRecognizeManner();
                SetRecognizeMode();
                HandWritingDebugResult.Instance.pa.RecoLeft = _writingAreaLeft;
                HandWritingDebugResult.Instance.pa.RecoRight = _writingAreaRight;
                HandWritingDebugResult.Instance.pa.RecoTop = _writingAreaTop;
                HandWritingDebugResult.Instance.pa.RecoBottom = _writingAreaBottom;
                HandWritingDebugResult.Instance.pa.MaxCandNum = MaxWordCount;
                AiwriteDllImport.HCR_SetParam(HCR_PARAM.HCR_PARAM_MAXCANDNUM, (UInt32)MaxWordCount);
                AiwriteDllImport.HCR_SetWritingArea(_writingAreaLeft, _writingAreaRight, _writingAreaTop, _writingAreaBottom);
            }
            return AiwriteDllImport.HCR_RecognizeEn_MultiLine(pPoints, nPoints, pList, nList, spt, ept, ref linecount, linecouteach);
        }
        /// <summary>
        /// 手写识别
        /// </summary>
        private unsafe void Recognize(ref UInt16[] StartPoints, ref UInt16[] EndPoints, ref int linecout, ref UInt16[] linecouteach, RecognizeHandlerType handlerType)
        {
            // Prepares the points like the other Recognize overload, but also records the point
            // count and array for debugging, and picks the native call by handlerType.
            int pointCount = penPointList.Count;
            if (pointCount > 3 * 1024)
            {
                pointCount = 3 * 1024;
            }

            //设置输入点数据
            Int16[] iPoints = new Int16[pointCount * 2 + 2];
            for (int i = 0; i < pointCount; i++)
            {
                iPoints[i * 2] = penPointList[i].X;
                iPoints[i * 2 + 1] = penPointList[i].Y;
            }
            if (iPoints[iPoints.Length - 4] != -1 && iPoints[iPoints.Length - 3] != -1)
            {
                iPoints[iPoints.Length - 2] = -1;
                iPoints[iPoints.Length - 1] = -1;
                pointCount++;
            }
            // The recorded count includes the closing (-1,-1) pair when one was added.
            HandWritingDebugResult.Instance.pa.PointCount = pointCount;
            HandWritingDebugResult.Instance.pa.penPointList = iPoints;
            IntPtr pPoints = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(short)) * iPoints.Length + 1);
            System.Runtime.InteropServices.Marshal.Copy(iPoints, 0, pPoints, iPoints.Length);

            RecognizeStrings.Clear();
            recognizeCharCodes.Clear();
            UInt16[] list = new UInt16[number_Size];
            int len = -1;
            fixed (UInt16* pBuff = list)
            {
                fixed (UInt16* spt = StartPoints)
                {
                    fixed (UInt16* ept = EndPoints)
                    {
                        fixed (UInt16* linecouteach1 = linecouteach)
                        {
                            #region 识别
                            int i = 0;
                            while (true)
                            {
                                i++;
                                try
                                {
                                    // RecognizeSingle uses the single-result call for every
                                    // language. RecognizeMultiLine, and any other value, uses the
                                    // Hanzi multi-line call for Chinese_GBK and the English
                                    // multi-line call for every other language, including
                                    // Numerals, Symbols and All.
                                    switch (handlerType)
                                    {
                                        case RecognizeHandlerType.RecognizeSingle:
                                            len = HCR_Recognize_i(pPoints, pointCount, pBuff, number_Size);
                                            break;
                                        case RecognizeHandlerType.RecognizeMultiLine:
                                        default:
                                            switch (_recognizeLanguage)
                                            {
                                                case RecognizeLanguage.Chinese_GBK:
                                                    len = HCR_RecognizeHZ_i(pPoints, pointCount, pBuff, number_Size, spt, ept, ref linecout, linecouteach1);
                                                    break;
                                                case RecognizeLanguage.Chinese_PinYin:
                                                case RecognizeLanguage.English:
                                                default:
                                                    len = HCR_RecognizeEn_MultiLine(pPoints, pointCount, pBuff, number_Size, spt, ept, ref linecout, linecouteach1);
                                                    break;
                                            }
                                            break;
                                    }
                                    // Clipped as in the other overload. Because the clip sits
                                    // inside try, it runs only after a successful native call.
                                    if (len > list.Length)
                                    {
                                        len = list.Length;
                                    }
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    // On an exception the engine is restarted before the retry.
                                    // Once three attempts have failed, len stays -1 and no results
                                    // are produced, but the event still fires with the empty list.
                                    Logger.Log.Error("中文手写识别引擎抛异常[{0}] Error[{1}]", i.ToString(), ex.Message);
                                    AiwriteDllImport.HCR_Exit();
                                    HCR_Init();
                                    SetParam();
                                    if (i < count)
                                    {
                                        continue;
                                    }
                                    break;
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
            ConvertEnAndCn(list, len);
            CallIMEHWRecognizeAllReturn(RecognizeStrings);
            penPointList.Clear();
            System.Runtime.InteropServices.Marshal.FreeHGlobal(pPoints);
        }

        /// <summary>
        /// Turns the engine's zero-separated code buffer into strings according to the manner. With
        /// codes A, B, 0, C and len 4: Sent_Line, Sent_En_Word and Send_Multi_Line give "AB" and
        /// "C"; SingleChar gives "A", "B" and "C", each with a code list; Sent_Ovlp and Sent_Fs
        /// give "A", "B" and "C" with no code lists. A len of 0 or -1 adds nothing.
        /// </summary>
        private void ConvertEnAndCn(ushort[] data, int len)
        {
            string str = string.Empty;
            List<ushort> charsCode = new List<ushort>();
            for (int j = 0; j < len; j++)
            {
                // A zero code closes the current group. In the sentence manners, a non-empty group
                // is added together with its codes; in every manner the text is then reset.
                if (data[j] <= 0)
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        if (_recognizeManner == RecognizeManner.Sent_Line || _recognizeManner == RecognizeManner.Sent_En_Word || _recognizeManner == RecognizeManner.Send_Multi_Line)
                        {
                            RecognizeStrings.Add(str);
                            recognizeCharCodes.Add(charsCode);
                            charsCode = new List<ushort>();
                        }
                    }
                    str = string.Empty;
                    continue;
                }
                // Decodes the code the same way as GetPredictChars does.
                byte[] bytes = BitConverter.GetBytes(data[j]);
                string s = Encoding.Unicode.GetString(bytes);
                switch (_recognizeManner)
                {
                    case RecognizeManner.SingleChar:
                        str = s;
                        RecognizeStrings.Add(str);
                        charsCode.Add(data[j]);

                        recognizeCharCodes.Add(charsCode);
                        charsCode = new List<ushort>();
                        break;
                    // The sentence manners keep appending characters and codes until a zero code
                    // or the end of the buffer.
                    case RecognizeManner.Sent_Line:
                    case RecognizeManner.Sent_En_Word:
                    case RecognizeManner.Send_Multi_Line:
                        str += s;
                        charsCode.Add(data[j]);
                        break;
                    // Sent_Ovlp and Sent_Fs end up here. Each code becomes a separate string and
                    // no code list is kept, so recognizeCharCodes can be shorter than
                    // RecognizeStrings.
                    default:
                        str = s;
                        RecognizeStrings.Add(str);

                        break;
                }

            }
            // A last group that no zero code follows is added after the loop.
            if (!string.IsNullOrEmpty(str))
            {
                if (_recognizeManner == RecognizeManner.Sent_Line || _recognizeManner == RecognizeManner.Send_Multi_Line || _recognizeManner == RecognizeManner.Sent_En_Word)
                {
                    RecognizeStrings.Add(str);
                    recognizeCharCodes.Add(charsCode);
                }
            }
        }

        /// <summary>
        /// 从点的集合识别文字
        /// </summary>
        /// <param name="writingAreaPoints">点的集合</param>
        /// <returns>返回识别的字符串集合</returns>
        public List<String> RecognizeFromPoints(List<System.Drawing.Point> writingAreaPoints, ref UInt16[] StartPoints, ref UInt16[] EndPoints, ref int linecout, ref UInt16[] linecouteach, RecognizeHandlerType handlerType)
        {
            // Cleared first, so the early returns below hand back the shared list empty.
            RecognizeStrings.Clear();
            // Null until one of the Initial overloads has run.
            if (penPointList == null)
            {
                return RecognizeStrings;
            }
            // An empty point list returns before any native call.
            if (writingAreaPoints.Count == 0)
            {
                return RecognizeStrings;
            }
            foreach (System.Drawing.Point item in writingAreaPoints)
            {
                // Each coordinate is cast to short. In the default unchecked context only the low
                // 16 bits are kept, so 40000 becomes -25536.
                penPointList.Add(new HCR_POINT_T((short)item.X, (short)item.Y));
            }

            // Both branches run the same recognition; they differ only in what they return.
            switch (handlerType)
            {
                case RecognizeHandlerType.RecognizeMultiLine:
                    Recognize(ref StartPoints, ref EndPoints, ref linecout, ref linecouteach, handlerType);
                    // Records the output buffers and line count on
                    // HandWritingDebugResult.Instance, then returns the shared RecognizeStrings,
                    // not a copy.
                    HandWritingDebugResult.Instance.RecordParamsResults(StartPoints, EndPoints, linecout, linecouteach);
                    return RecognizeStrings;
                case RecognizeHandlerType.RecognizeSingle:
                default:
                    Recognize(ref StartPoints, ref EndPoints, ref linecout, ref linecouteach, handlerType);
                    // The single-character result is copied into a new list of at most
                    // MaxWordCount entries, so 14 results give the first 10.
                    var ret = new List<String>();
                    for (int i = 0; i < RecognizeStrings.Count; i++)
                    {
                        if (i >= MaxWordCount)
                        {
                            break;
                        }
                        ret.Add(RecognizeStrings[i]);
                    }
                    //防止候选词大于10个时，结果不匹配导致的闪退
                    HandWritingDebugResult.Instance.RecordParamsResults(StartPoints, EndPoints, linecout, linecouteach);
                    return ret;
            }

        }


        /// <summary>
        /// 获取候选字符坐标接口，
        /// </summary>
        /// <param name="iCandIndex">候选字符索引</param>
        /// <param name="iCharIndex">>切分字符的索引</param>
        /// <param name="iBeginPoint">起始坐标</param>
        /// <param name="iEndPoint">结束坐标</param>
        /// <returns>正确返回0</returns>
        public int GetResultPoint(int iCandIndex, int iCharIndex, ref int iBeginPoint, ref int iEndPoint)
        {
            // Passes the candidate index, the character index and both ref outputs straight to
            // HCR_GetResultPoint, and returns its value unchanged.
            return AiwriteDllImport.HCR_GetResultPoint(iCandIndex, iCharIndex, ref iBeginPoint, ref iEndPoint);
        }

        #endregion

        #region 工具
        /// <summary>
        /// 从文件中读取数据到byte数组中
        /// </summary>
        /// <param name="fileName">文件路径名称</param>
        /// <returns>读取内存流</returns>
        private Byte[] ReadFile(String fileName)
        {
            // Opens the file read-only while allowing other readers. A missing file throws from
            // the FileStream constructor.
            FileStream FStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader BinReader = new BinaryReader(FStream);
            // The cast to int limits the file to int.MaxValue bytes.
            Byte[] binfile = BinReader.ReadBytes((int)FStream.Length);
            BinReader.Close();
            FStream.Close();
            return binfile;
        }
        #endregion

        /// <summary>
        /// 拼音js串
        /// </summary>
        /// <param name="pinyin">拼音</param>
        /// <returns>汉字串</returns>
        public unsafe string py2hz(string pinyin)
        {
            // Empty input returns an empty string without calling the engine.
            int iPYLen = pinyin.Length;
            if (iPYLen == 0)
            {
                return string.Empty;
            }
            int ii;
            // Copies the pinyin into a buffer one element longer, so it can end with a 0
            // terminator.
            UInt16[] sPinYin = new UInt16[iPYLen + 1];//拼音缓冲
            for (ii = 0; ii < iPYLen; ii++)
            {
                sPinYin[ii] = pinyin[ii];
            }
            sPinYin[iPYLen] = 0;
            try
            {
                fixed (UInt16* pPY = sPinYin)
                {
                    // The first call passes a null output and uses the return value as the
                    // required length. A result of 0 or less ends the method with an empty string.
                    int iLenHZ1 = AiwriteDllImport.HCR_py2hz(pPY, null);
                    if (iLenHZ1 <= 0)
                    {
                        return string.Empty;
                    }
                    // The second call fills a buffer of that length plus one, and only as many
                    // codes as that call returns are read into the string.
                    UInt16[] sHZ1 = new UInt16[iLenHZ1 + 1];
                    fixed (UInt16* pHZ1 = sHZ1)
                    {
                        iLenHZ1 = AiwriteDllImport.HCR_py2hz(pPY, pHZ1);
                        if (iLenHZ1 <= 0)
                        {
                            return string.Empty;
                        }
                        var builder = new StringBuilder(iLenHZ1 + 1);
                        for (ii = 0; ii < iLenHZ1; ii++)
                        {
                            builder.Append((char)(sHZ1[ii]));
                        }
                        return builder.ToString();
                    }
                }



            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            // Any exception is caught and discarded, and the method then returns an empty string.
            return "";
        }

        /// <summary>
        /// 拼音周边的笔画字符串
        /// </summary>
        /// <param name="pinyin">拼音</param>
        /// <returns>笔画字符串</returns>
        public unsafe string py2bz(string pinyin)
        {
            int iPYLen = pinyin.Length;
            if (iPYLen == 0)
            {
                return string.Empty;
            }

            UInt16[] sPinYin = new UInt16[iPYLen + 1];//拼音缓冲
            for (int ii = 0; ii < iPYLen; ii++)
            {
                sPinYin[ii] = pinyin[ii];
            }
            sPinYin[iPYLen] = 0;

            try
            {
                fixed (UInt16* pPY = sPinYin)
                {
                    // The native call returns a pointer, which is read until a 0 code. A null
                    // pointer makes the method return the input pinyin unchanged.
                    UInt16* bz = AiwriteDllImport.HCR_py2bz(pPY);
                    if (bz == null)
                    {
                        return pinyin;
                    }
                    var builder = new StringBuilder(128);
                    int i = 0;
                    while (bz[i] != 0)
                    {
                        builder.Append((char)bz[i++]);
                    }
                    return builder.ToString();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            // Exceptions are discarded here as well, giving an empty string.
            return "";
        }

        /// <summary>
        /// 拼音拆分为声母、韵母、声调
        /// </summary>
        /// <param name="pinyin">拼音</param>
        /// <returns>声母、韵母、声调</returns>
        public unsafe List<string> py2monophone(string pinyin)
        {
            List<string> result = new List<string>();
            //返回拼音声母
            string shengmu = string.Empty;
            //返回拼音韵母
            string yunmu = string.Empty;
            //返回拼音声调
            string shengdiao = string.Empty;

            int iPYLen = pinyin.Length;
            if (iPYLen == 0)
            {
                return result;
            }
            UInt16[] sPinYin = new UInt16[iPYLen + 1];
            for (int ii = 0; ii < iPYLen; ii++)
            {
                sPinYin[ii] = pinyin[ii];
            }
            sPinYin[iPYLen] = 0;

            // Each of the three output buffers is as long as the input plus one element for a
            // terminator.
            UInt16[] sm = new UInt16[iPYLen + 1];
            UInt16[] ym = new UInt16[iPYLen + 1];
            UInt16[] sd = new UInt16[iPYLen + 1];

            try
            {
                fixed (UInt16* pPY = sPinYin, psm = sm, pym = ym, psd = sd)
                {

                    AiwriteDllImport.HCR_py2monophone(pPY, psm, pym, psd);
                    if (sPinYin == null)
                    {
                        return result;
                    }
                    StringBuilder psdBuilder = new StringBuilder(128);
                    // Each buffer is read up to its first 0 or to its full length, whichever comes
                    // first.
                    for (int i = 0; i <= iPYLen; i++)
                    {
                        if (psd[i] == 0)
                            break;
                        psdBuilder.Append((char)psd[i]);
                    }
                    StringBuilder pymBuilder = new StringBuilder(128);
                    for (int i = 0; i <= iPYLen; i++)
                    {
                        if (pym[i] == 0)
                            break;
                        pymBuilder.Append((char)pym[i]);

                    }
                    StringBuilder psmBuilder = new StringBuilder(128);
                    for (int i = 0; i <= iPYLen; i++)
                    {
                        if (psm[i] == 0)
                            break;
                        psmBuilder.Append((char)psm[i]);
                    }
                    shengmu = psmBuilder.ToString().Trim();
                    // A first part that trims to "0" is turned into an empty string.
                    if (shengmu == "0")
                    {
                        shengmu = string.Empty;
                    }
                    yunmu = pymBuilder.ToString().Trim();
                    shengdiao = psdBuilder.ToString();
                    // On success the list holds three entries, in the order shengmu, yunmu,
                    // shengdiao. On empty input or an exception it stays empty.
                    result.Add(shengmu);
                    result.Add(yunmu);
                    result.Add(shengdiao);
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return result;
        }
    }
}
