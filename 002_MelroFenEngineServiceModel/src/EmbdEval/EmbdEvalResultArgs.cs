/*
 * Defines the event payload of the embedded evaluation engine, plus the enums and bound-info
 * struct it uses. EmbdEvalResultArgs is keyed by an evaluation Guid and tagged with an EventType.
 * It carries an error code and detail, an overall tagScore, pitch data and per-word scores. Extra
 * data lives in a Hashtable that can be read directly or round-tripped as JSON through
 * AdditionalInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelroFen.EngineService.Model.EmbdEval;

public enum EventType
{
    Pitch = 0,
    Track,
    EvalResult,
    VAD,
    Tip,
    Warning,
    Error,
    MeterChanged
}

//VAD专用记录状态
public enum ivReadStatus
{
    eUnRead = 0, //未读
    eHasRead, //已读
    eChecking, //VAD在检查
}

[Serializable]
public struct tagBoundInfo
{
    public tagPaperLevel tDataLevel; //数据等级
    public short nBegPos; //得到的起始位置
    public short nEndPos; //得到的结束位置
    public short nDPResult; //DP匹配结果
    public short nWordIndex; //用户基于原文序号
}

[Serializable]
public class EmbdEvalResultArgs : EventArgs
{
    /// <summary>
    /// Starts as an empty table; the AdditionalInfo setter replaces it whole.
    /// </summary>
    private Hashtable _htAdditionalInfo = new Hashtable();

    public EmbdEvalResultArgs(Guid evalId)
    {
        this.EvalID = evalId;
    }

    public Guid EvalID { get; set; }

    /// <summary>
    /// Returns the live table, not a copy, so entries added through it show up in the next
    /// AdditionalInfo read.
    /// </summary>
    public Hashtable GetAdditionalInfo()
    {
        return _htAdditionalInfo;
    }

    public string AdditionalInfo
    {
        get
        {
            if (_htAdditionalInfo == null)
                return string.Empty;

            // An empty table serializes as {}.
            return JsonConvert.SerializeObject(_htAdditionalInfo);
        }
        set
        {
            if (value == null)
                return;

            // Null, empty or whitespace input keeps the current table; any other input replaces it
            // entirely and drops the earlier entries.
            if (String.IsNullOrEmpty(value.Trim()))
                return;

            _htAdditionalInfo = (Hashtable)JsonConvert.DeserializeObject(value, typeof(Hashtable));
        }
    }

    public EventType EventType;
    public long ErrCode { get; set; }
    public String ErrDetail { get; set; }
    public tagScore AllScore { get; set; }
    public PitchResult Pitch { get; set; }
    public IList<tagScore> WordScoreList { get; set; }

    public override String ToString()
    {
        // ErrCode prints as lowercase hex, so 2147483651 gives 0x80000003.
        return string.Format("EventType:{0},ErrorCode:0x{1:x},ErrDetail:{2},AllScore:{3}", EventType.ToString(),
            ErrCode, ErrDetail, AllScore.ToString());
    }
}
