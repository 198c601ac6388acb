using System;

namespace MelroFen.EngineService.Model.EmbdEval;

/// <summary>
/// Value-type form of the EmbdEvalEngineParam settings. A plain new tagParam() leaves every field
/// at 0, so nSample, nTrack, nGarbage and nReject then differ from the intended defaults. Use
/// Default() to get those.
/// </summary>
[Serializable]
public struct tagParam
{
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
    public int nCodeFormat;    //解码器

    /*评测参数nFunctionStyle
	 * ivAiETStyleRecite = 0X0000,
    ivAiETStyleFollow = 0X0001,
    ivAiETStyleRead   = 0X0002,
    ivAiETStyleFuzzy  = 0X0004,
    ivAiETStyleCommon = 0X0008
	*/
    public int nFunctionStyle;
    public int nVad;         //VAD开关
    public int nVadEnhance;  //增强VAD开关
    public int nVadWaitTimeWord;  //单词之间静音拒识时间
    public int nVadWaitTimeSent;  //句子之间静音拒识时间
    public int nVadWaitTimeChapter;  //其他静音拒识时间
    public int nSample; //音频采样率
    public int nSample_Template; //模板采样率
    public int nAge;	//模型年龄段
    public int nAge_Template;	//模板年龄段
    public int nTimeOut;	//是否发声人评完一句后要求说下一句，无时间限制
    public int nTimeMax;	//震荡检测，评测的句子数大于0的时候有效
    /// <summary>
    /// -1, 0 and 1 match ConstVar TRACK_OFF, TRACK_ON_EASY and TRACK_ON_HARD.
    /// </summary>
    public int nTrack;	//跟踪功能，-1表示off,0表示Easy，1表示Hard
    public int nGarbage; //回流分析，-1表示off,0表示on
    public int nReject; //拒识参数

    /*状态信息显示参数
	 */
    public bool bShowChapterSentScore; //评出来的时候是否显示段落或句子的得分


    /// <summary>
    /// Defaults are: sample code 1 (16K), tracking and garbage rollback off at -1, reject level 1,
    /// and the chapter reading style. Keep these in step with the field initializers of
    /// EmbdEvalEngineParam.
    /// </summary>
    public static tagParam Default()
    {

        return new tagParam()
        {
            nCodeFormat = 0,    //解码器
            nFunctionStyle = (int)ConstVar.READ_CHAPTER,
            nVad = 0,         //VAD开关
            nVadEnhance = 0,  //增强VAD开关
            nVadWaitTimeWord = 0,  //单词之间静音拒识时间
            nVadWaitTimeSent = 0,  //句子之间静音拒识时间
            nVadWaitTimeChapter = 0,  //其他静音拒识时间
            nSample = 1, //音频采样率
            nSample_Template = 1, //模板采样率
            nAge = 0,	//模型年龄段
            nAge_Template = 0,	//模板年龄段
            nTimeOut = 0,	//是否发声人评完一句后要求说下一句，无时间限制
            nTimeMax = 0,	//震荡检测，评测的句子数大于0的时候有效
            nTrack = -1,	//跟踪功能，-1表示off,0表示Easy，1表示Hard
            nGarbage = -1, //回流分析，-1表示off,0表示on
            nReject = 1, //拒识参数

            bShowChapterSentScore = false, //评出来的时候是否显示段落或句子的得分
        };
    }
}
