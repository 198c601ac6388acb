using System;

namespace MelroFen.EngineService.Model.EmbdEval;

/// <summary>
/// Per-evaluation settings for the embedded engine. The field defaults equal those set by
/// tagParam.Default(), so a change to one set should be made in the other too.
/// </summary>
[Serializable]
public class EmbdEvalEngineParam
{
    public Guid EvalID { get; set; }

    /*参数nCodeFormat
	 * 
	ivAiETOff 0
	ivAiETSpeexPlus16ms 131095   使用16ms speex编码
	ivAiETSpeexPlus20ms 131096   使用20ms speex编码
	ivAiETSpeexPlus26ms 131100   使用26ms speex编码
	ivAiETAMREnc475		2147614731 	AMR NB MR475 Codec
ivAiETAMREnc515		2147614732	AMR NB MR515 Codec
ivAiETAMREnc59		2147614733	AMR NB MR59 Codec
ivAiETAMREnc67		2147614734	AMR NB MR67 Codec
ivAiETAMREnc74		2147614735	AMR NB MR74 Codec
ivAiETAMREnc795		2147614736	AMR NB MR795 Codec
ivAiETAMREnc102		2147614737	AMR NB MR102 Codec
ivAiETAMREnc122		2147614738	AMR NB MR122 Codec
ivAiETAMRFill		2147614739	
ivAiETSpxEnc8Q5	    2147614741	SPEEX WB Codec Q8.5 (TMP low band)
ivAiETSpxEnc15Q5    2147614742	SPEEX WB Codec Q15.5 (TMP high band)
	ivAiETMuLaw			2147614975 	mu-Law Codec
ivAiETALaw			2147614976	A-Law Codec
	*/
    public int nCodeFormat = 0;    //解码器
    /*评测参数nFunctionStyle
	 * ivAiETStyleRecite = 0X0000,
    ivAiETStyleFollow = 0X0001,
    ivAiETStyleRead   = 0X0002,
    ivAiETStyleFuzzy  = 0X0004,
    ivAiETStyleCommon = 0X0008
	*/
    public int nFunctionStyle = (int)ConstVar.READ_CHAPTER;
    /// <summary>
    /// In ConstVar's AiET_PARAM_VAD codes, 0 is VAD_ON and 1 is VAD_OFF.
    /// </summary>
    public int nVad = 0;         //VAD开关,ivAiETOn为开，ivAiETOff为关
    public int nVadEnhance = 0;  //增强VAD开关，ivAiETOn为开，ivAiETOff为关
    public int nVadWaitTimeWord = 0;  //单词之间静音拒识时间
    public int nVadWaitTimeSent = 0;  //句子之间静音拒识时间
    public int nVadWaitTimeChapter = 0;  //其他静音拒识时间
    /// <summary>
    /// 1 is the ConstVar SAMPLE_RATE_16K code, not a rate in hertz.
    /// </summary>
    public int nSample = 1; //音频采样率
    public int nSample_Template = 1; //模板采样率
    public int nAge = 0;	//模型年龄段
    public int nAge_Template = 0;	//模板年龄段
    public int nTimeOut = 0;	//是否发声人评完一句后要求说下一句，无时间限制
    public int nTimeMax = 0;	//震荡检测，评测的句子数大于0的时候有效
    public int nTrack = -1;	//跟踪功能，-1表示off,0表示Easy，1表示Hard
    public int nGarbage = -1; //回流分析，-1表示off,0表示on
    public int nReject = 1; //拒识参数

    /*状态信息显示参数
	 */
    public bool bShowChapterSentScore = false; //评出来的时候是否显示段落或句子的得分

    public string Paper { get; set; } //题库目录
    public string TemplateWave { get; set; } //模板录音文件（全路径）

    /// <summary>
    /// Only EvalID is set here. Paper, TemplateWave and RecordFile stay null until assigned.
    /// </summary>
    public EmbdEvalEngineParam(Guid evalID)
    {
        EvalID = evalID;
    }
    /// <summary>
    /// 是否是 嵌入式评测引擎的在线模式，不是离线模式 ，默认为true
    /// </summary>
    private bool isOnlineMode = true;

    public bool IsOnlineMode
    {
        get { return isOnlineMode; }
        set { isOnlineMode = value; }
    }
    public string RecordFile { get; set; } //Record录音文件（全路径）
}
