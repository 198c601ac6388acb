/*
 * Writes handwriting recognition inputs and results to a text log through one shared instance.
 * Callers fill the public pa fields before recognition. RecordParamsResults then formats those
 * fields, the split points it is given and the engine's current result strings into a single
 * timestamped entry. The entry is appended to HandWritingDebug.txt under BinPath.
 */
using System;
using System.IO;

namespace IMEHandWriting
{
    /// <summary>
    /// 识别参数与结果的调试记录，OutputDebug 为 true 时写入 BinPath 下的 HandWritingDebug.txt
    /// </summary>
    public class HandWritingDebugResult
    {
        public class HandWritingParams
        {
            public UInt32 Language;
            public UInt32 RecoMode;
            public UInt32 RecoManner;
            public int RecoLeft;
            public int RecoRight;
            public int RecoTop;
            public int RecoBottom;
            public int MaxCandNum;
            public int PointCount;
            public Int16[] penPointList;
        }

        private static HandWritingDebugResult _instance;

        /// <summary>
        /// Created on first access and returned to every caller afterwards.
        /// </summary>
        public static HandWritingDebugResult Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HandWritingDebugResult();
                }
                return _instance;
            }
        }

        public string BinPath { get; set; }
        public bool OutputDebug { get; set; }
        /// <summary>
        /// Read by RecordParamsResults as the parameters and points of the current recognition.
        /// </summary>
        public HandWritingParams pa = new HandWritingParams();

        /// <summary>
        /// 记录本次识别的参数、点、切分结果与候选
        /// </summary>
        public void RecordParamsResults(UInt16[] StartPoints, UInt16[] EndPoints, int linecout, UInt16[] linecouteach)
        {
            // Nothing is formatted or written while OutputDebug is false.
            if (!OutputDebug)
            {
                return;
            }
            // Language is shown as 8 hex digits (0x11 gives 00000011); array fields are
            // comma-joined and candidates are joined with "|".
            string text = string.Format("{0:yyyy-MM-dd HH:mm:ss} Language={1:X8} RecoMode={2} RecoManner={3} Area=({4},{5},{6},{7}) MaxCandNum={8}\r\n" +
                "PointCount={9} Points={10}\r\nStartPoints={11} EndPoints={12} LineCount={13} LineCountEach={14}\r\nResults={15}\r\n",
                DateTime.Now, pa.Language, pa.RecoMode, pa.RecoManner, pa.RecoLeft, pa.RecoRight, pa.RecoTop, pa.RecoBottom, pa.MaxCandNum,
                pa.PointCount, Join(pa.penPointList), Join(StartPoints), Join(EndPoints), linecout, Join(linecouteach),
                string.Join("|", IMEHandEngine.RecognizeStrings));
            // AppendAllText creates the file if needed, so entries accumulate across runs.
            File.AppendAllText(Path.Combine(BinPath, "HandWritingDebug.txt"), text);
        }

        private static string Join<T>(T[] values)
        {
            // A null array gives an empty string; {1,2,3} gives "1,2,3".
            return values == null ? string.Empty : string.Join(",", values);
        }
    }
}
