/*
 * Holds the numeric constants exchanged with the embedded evaluation engine, in three classes that
 * hold constants only. Msg lists callback message IDs, each followed by the sub-codes that message
 * carries. LevelTag numbers result levels and error kinds. ConstVar numbers evaluation modes,
 * library return codes, parameter IDs with their allowed values, and status and error codes with
 * two alias sets. Small numbers recur across groups, so a value must be read together with its
 * message or parameter ID.
 */
namespace MelroFen.EngineService.Model.EmbdEval;

/// <summary>
/// 引擎评测常量相关信息
/// </summary>
public class Msg
{
    //回调消息类型
    public const int AiET_MSG_RESERVE = 0x0000;

    //数据Id	ivPitch:音高数据 value1:originaldata;value2: es_Chinese=0 es_English=1
    //	datasize1:数据长度 dataSize2:前多少帧是否是VAD判静音 （2014.8.12）
    //第0位为0表示标准发音，为1表示用户发音
    public const int ivPitch = 0;
    /// <summary>
    /// ivPitch and ivBoundInfo are data IDs 0 and 1; the same small numbers come back as sub-codes
    /// of other messages below.
    /// </summary>
    public const int ivBoundInfo = 1;         //数据Id	ivBoundInfo:评测数据Bound信息
    /// <summary>
    /// The message IDs share the 0x01xx range but are not declared in numeric order; EVA, 0x0104,
    /// comes after VAD, 0x0106.
    /// </summary>
    public const int AiET_MSG_TRACK = 0x0101;		//ircontext为追踪信息

    public const int AiET_MSG_REC = 0x0103;		//错误信息

    public const int AiET_MSG_VAD = 0x0106;		//VAD信息
    /// <summary>
    /// These sub-codes, 0 to 3, are the values that go with AiET_MSG_VAD.
    /// </summary>
    public const int ivSpeakingStart = 0;//开始说话
    public const int ivSpeakingStop = 1;//停止说话
    public const int ivSpeakingOverTime = 2;//超时
    public const int ivResponseTimeOut = 3;//响应超时

    public const int AiET_MSG_EVA = 0x0104; 	// the iMessage of Recognition  structures according to value1 Recognition mode
    /// <summary>
    /// Recognition modes that go with AiET_MSG_EVA; they equal ConstVar.READ_CHAPTER through
    /// COMMON_CMD_REC value for value.
    /// </summary>
    public const int READ_CHAPTER = 0;
    public const int READ_SENTENCE = 1;
    public const int FOLLOW_SENTENCE = 2;
    public const int READ_WORD = 3;
    public const int FUZZY_CMD_REC = 4;
    public const int COMMON_CMD_REC = 5;

    public const int AiET_MSG_LOG = 0x0105;		//log日志消息

    public const int AiET_MSG_TEMPLATE = 0x0107;
    /// <summary>
    /// Template outcome sub-codes 0 to 2 under AiET_MSG_TEMPLATE.
    /// </summary>
    public const int ivTemplateDone = 0;         //用户讲话结束	
    public const int ivTemplateWarning = 1;      //用户讲话出现警告
    public const int ivTemplateError = 2;        //用户讲话出现错误
    public const int AiET_MSG_WARNING = 0x0108; 	//value is the message id
    /// <summary>
    /// Warning sub-codes 0 to 2 under AiET_MSG_WARNING, the same numbers the template outcomes use.
    /// </summary>
    public const int ivLowVoice = 0;		//Warning low
    public const int ivHighVoice = 1;		//Warning High
    public const int ivBufferEmpty = 2;		//Warning BufferEmpty
    /// <summary>
    /// Typed as long, this is 4294967295, not -1, so a signed int -1 widened to long does not equal
    /// it; only an unsigned 32-bit all-ones value matches.
    /// </summary>
    public const long AiET_MSG_ERROR = 0xffffffff; 	//value is the error code,0XFFFFFF表示失败
    /// <summary>
    /// These codes have the top bit of a 32-bit value set, but as longs they are positive:
    /// 0x80000001 is 2147483649.
    /// </summary>
    public const long ivInvalidObject = 0x80000001; 	//对象无效
    public const long ivReEnter = 0x80000002; 			//重复进入消息
    public const long ivOutOfMemory = 0x80000003; 		//内存不足
}

/// <summary>
/// Result levels run from paragraph 0 down to phone 4, and error kinds run 0 to 4; the ranges
/// overlap, so the field read decides the meaning.
/// </summary>
public class LevelTag
{
    public const short PARAGRAPH_LEVEL = 0;
    public const short SENTENCE_LEVEL = 1;
    public const short WORD_LEVEL = 2;
    public const short SYLLABLE_LEVEL = 3;
    public const short PHONE_LEVEL = 4;
    /// <summary>
    /// 0000 and 0001 are decimal literals, since C# has no octal, so the five error kinds run 0 to
    /// 4 with no gaps.
    /// </summary>
    public const ushort ERROR_NONE = 0000;
    public const ushort ERROR_WRONG = 0001;
    public const ushort ERROR_INSERT = 0x0002;
    public const ushort PHONE_WRONG = 0x0003;
    public const ushort PHONE_INSERT = 0x0004;
}

/// <summary>
/// Evaluation modes, library results, parameters and error codes; several groups reuse the same
/// small integers.
/// </summary>
public class ConstVar
{
    /// <summary>
    /// Both tagParam.Default and EmbdEvalEngineParam set nFunctionStyle to READ_CHAPTER, 0, by
    /// default.
    /// </summary>
    public const int READ_CHAPTER = 0;
    public const int READ_SENTENCE = 1;
    public const int FOLLOW_SENTENCE = 2;
    public const int READ_WORD = 3;
    public const int FUZZY_CMD_REC = 4;
    public const int COMMON_CMD_REC = 5;

    public const int dllGrmErr_Begin = 0x010001;		//函数开始错误
    public const int dllGrmErr_ReadFile = 0x010001;		//读取文件失败
    public const int dllGrmErr_Append = 0x010002;		//合并语法失败
    public const int dllGrmErr_End = 0x010003;		//结束写入语法失败
    /// <summary>
    /// Success is the nonzero 0x010004, so a grammar result must be compared with dllGrmOK, not
    /// tested against zero.
    /// </summary>
    public const int dllGrmOK = 0x010004;		//成功

    /// <summary>
    /// These codes group by code &gt;&gt; 16: 1 for grammar, 2 for resource loading, 3 for the
    /// template wave file.
    /// </summary>
    public const int dllCreateErr_LoadSource = 0x20004;	//读取资源文件失败

    public const int dllWave_TmplateFileNone = 0x030001; //模板文件不存在

    //--参数类型--  
    public const uint AiET_PARAM_DEFAULT = 0x00000000;
    /// <summary>
    /// Each uint parameter ID is followed by the int values it accepts and its default.
    /// </summary>
    public const uint AiET_PARAM_SENSITIVITY = 0x00000001;    //难易度
    public const int SENSITIVITY_ACTIVE = 0;
    public const int SENSITIVITY_NORMAL = 1;
    public const int SENSITIVITY_PRECISE = 2;
    public const int SENSITIVITY_STRICT = 3;
    public const int SENSITIVITY_DEFAULT = 1;
    public const uint AiET_PARAM_AGE = 0x00000002;            //年龄段
    public const int AGE_ADULT = 0;
    public const int AGE_CHILD = 1;
    public const int AGE_DEFAULT = 0;
    public const uint AiET_PARAM_TPLAGE = 0x00000003;         //模板年龄段
    public const int TPLAGE_ADULT = 0;
    public const int TPLAGE_CHILD = 1;
    public const int TPLAGE_DEFAULT = 0;
    public const uint AiET_PARAM_SAMPLERATE = 0x00000004;     //音频采样率
    /// <summary>
    /// Sample-rate settings are codes 1 to 4, not hertz, so tagParam's default nSample of 1 selects
    /// SAMPLE_RATE_16K.
    /// </summary>
    public const int SAMPLE_RATE_16K = 1;
    public const int SAMPLE_RATE_22K = 2;
    public const int SAMPLE_RATE_32K = 3;
    public const int SAMPLE_RATE_44K = 4;
    public const uint AiET_PARAM_TPLSAMPLERATE = 0x00000005;  //模板采样率
    public const int TPLSAMPLE_RATE_16K = 1;
    public const int TPLSAMPLE_RATE_22K = 2;
    public const int TPLSAMPLE_RATE_32K = 3;
    public const int TPLSAMPLE_RATE_44K = 4;
    public const uint AiET_PARAM_VAD = 0x00000006;            //激活标志
    /// <summary>
    /// Here 0 means on and 1 means off, the reverse of a C-style boolean, so VAD_DEFAULT, 0, is on.
    /// </summary>
    public const int VAD_ON = 0;
    public const int VAD_OFF = 1;
    public const int VAD_DEFAULT = 0;
    public const uint AiET_PARAM_ENHANCEVAD = 0x00000007;    //VAD增强标志
    /// <summary>
    /// Same inverted sense: ENHANCEVAD_DEFAULT, 0, is on.
    /// </summary>
    public const int ENHANCEVAD_ON = 0;
    public const int ENHANCEVAD_OFF = 1;
    public const int ENHANCEVAD_DEFAULT = 0;
    public const uint AiET_PARAM_RESPONSETIMEOUT = 0x00000008;//响应超时时间
    /// <summary>
    /// -1 turns the timeout off and is a separate value from the default 0.
    /// </summary>
    public const int RESPONSETIMEOUT_OFF = -1;
    public const int RESPONSETIMEOUT_DEFAULT = 0;
    public const uint AiET_PARAM_FOLLOWSENTENCE = 0x00000009;	//是否跟读句子
    public const int FOLLOWSENTENCE_OFF = 0;
    public const int FOLLOWSENTENCE_ON = 1;
    public const int FOLLOWSENTENCE_DEFAULT = 0;
    public const uint AiET_PARAM_SPEECHTIME = 0x0000000A;     //语音时长
    public const int SPEECHTIME_DEFAULT = 0;
    public const uint AiET_PARAM_TRACK = 0x0000000B;	              //跟踪功能
    /// <summary>
    /// Tracking uses -1 for off and 0 or 1 for on; tagParam.Default sets nTrack to -1.
    /// </summary>
    public const int TRACK_ON_EASY = 0;
    public const int TRACK_ON_HARD = 1;
    public const int TRACK_OFF = -1;
    public const int TRACK_DEFAULT = -1;
    public const uint AiET_PARAM_VADSILENCEWAIT = 0x0000000C; //静音拒识时间长度
    public const int SILENCEWAIT_DEFAULT = 0;
    public const uint AiET_PARAM_GARBAGEROLLBACK = 0x0000000D; //回流分析
    /// <summary>
    /// Rollback analysis likewise uses 0 for on and -1 for off, and is off by default, as nGarbage
    /// in tagParam.Default.
    /// </summary>
    public const int GARBAGEROLLBACK_ON = 0;
    public const int GARBAGEROLLBACK_OFF = -1;
    public const int GARBAGEROLLBACK_DEFAULT = -1;
    public const uint AiET_PARAM_DISCARD = 0x0000000E;        //拒识的等级
    public const int DISCARD_DEFAULT = 0;

    /// <summary>
    /// The AiETP_ parameter IDs reuse the AiET_ numbers but not every meaning: 6 is speech
    /// detection rather than VAD, 9 is work model rather than sentence following, and 7 has no
    /// AiETP_ entry.
    /// </summary>
    public const uint AiETP_PARAM_DEFAULT = 0x00000000;
    public const uint AiETP_PARAM_SENSITIVITY = 0x00000001;    //难易度
    public const uint AiETP_PARAM_AGE = 0x00000002;            //年龄段
    public const uint AiETP_PARAM_TEMPAGE = 0x00000003;        //模板年龄段
    public const int TEMPAGE_ADULT = 0;
    public const int TEMPAGE_CHILD = 1;
    public const int TEMPAGE_DEFAULT = 0;
    public const uint AiETP_PARAM_SAMPLERATE = 0x00000004;     //音频采样率
    public const uint AiETP_PARAM_TEMPSAMPLERATE = 0x00000005;  //模板采样率
    public const int TEMPSAMPLE_RATE_16K = 1;
    public const int TEMPSAMPLE_RATE_22K = 2;
    public const int TEMPSAMPLE_RATE_32K = 3;
    public const int TEMPSAMPLE_RATE_44K = 4;
    public const uint AiETP_PARAM_SPEECHDETECT = 0x00000006;      //说话监测
    /// <summary>
    /// Inverted as with VAD: 0 is on.
    /// </summary>
    public const int SPEECHDETECT_ON = 0;
    public const int SPEECHDETECT_OFF = 1;
    public const int SPEECHDETECT_DEFAULT = 0;
    public const uint AiETP_PARAM_RESPONSETIMEOUT = 0x00000008;//响应超时时间
    public const uint AiETP_PARAM_WORKMODEL = 0x00000009;      //工作模式
    /// <summary>
    /// Work model 1 uses a template and 0 does not; 0 is the default.
    /// </summary>
    public const int WORKMODEL_NOUSETEMP = 0;
    public const int WORKMODEL_USETEMP = 1;
    public const int WORKMODEL_DEFAULT = 0;

    /// <summary>
    /// The flagged codes are this base plus 1 to 16; for example, AiETPErr_InvArg is 0x80000000 + 3
    /// = 0x80000003 = 2147483651.
    /// </summary>
    public const long SUCCEEDED_FLAG = 0x80000000;
    public const long AiETPErrID_OK = 0;        // 操作成功
    /// <summary>
    /// -1 as a long has every bit set, 0x80000000 included, so testing that bit alone can't tell -1
    /// from the flagged codes.
    /// </summary>
    public const long AiETPErrID_FALSE = -1;                     // 错误标识
    public const long AiETPErr_InvCal = SUCCEEDED_FLAG + 1;        // 无效调用
    public const long AiETPErr_InvObj = SUCCEEDED_FLAG + 2;        // 无效对象 
    public const long AiETPErr_InvArg = SUCCEEDED_FLAG + 3;        // 无效参数
    public const long AiETPErr_OutOfMemory = SUCCEEDED_FLAG + 4;        // 内存不足
    public const long AiETPErr_RamLen = SUCCEEDED_FLAG + 5;        // 内存缓冲区长度不足
    public const long AiETPErr_ReEnter = SUCCEEDED_FLAG + 6;        // 发生重入
    public const long AiETPErr_InvRes = SUCCEEDED_FLAG + 7;        // 无效本地化资源
    public const long AiETPErr_InvSentIndex = SUCCEEDED_FLAG + 8;        // 无效句子序号
    public const long AiETPErr_InvWordIndex = SUCCEEDED_FLAG + 9;        // 无效单词序号
    public const long AiETPErr_InvPhoneIndex = SUCCEEDED_FLAG + 10; // 无效音素序号
    public const long AiETPErr_ParamNotSupport = SUCCEEDED_FLAG + 11; // 参与类型不支持
    public const long AiETPErr_TempErr = SUCCEEDED_FLAG + 12;      // 模板错误
    public const long AiETPErr_InvSN = SUCCEEDED_FLAG + 13;        // 无效序列号
    public const long AiETPErr_Failed = SUCCEEDED_FLAG + 14;  //处理失败
    public const long AiETPErr_Reject = SUCCEEDED_FLAG + 15;  //拒识结果
    public const long AiETPErr_InvSession = SUCCEEDED_FLAG + 16;   //无效会话

    /// <summary>
    /// Codes 17 to 34 carry no flag; the trailing notes sort them into engine errors, results,
    /// status, warnings, template status and done.
    /// </summary>
    public const long AiETPErr_BufferFull = 17;  //EngineError
    public const long AiETPErr_Result = 18;  //yUser
    public const long AiETPErr_BufferEmpty = 19;  //EngineError
    public const long AiETPErr_SizeCalculated = 20;  //EngineError
    public const long AiETPErr_StartSpeaking = 21;  //yStatus
    public const long AiETPErr_StopSpeaking = 22;  //yStatus
    public const long AiETPErr_OverTimeSpeaking = 23;  //yStatus
    public const long AiETPErr_ResponseTimeOut = 24;  //yStatus
    public const long AiETPErr_ResultNone = 25;  //yMultiStatus
    public const long AiETPErr_HighVoice = 26;  //yWarning
    public const long AiETPErr_LowVoice = 27;  //yWarning
    public const long AiETPErr_TooSlowly = 28;  //yWarning
    public const long AiETPErr_TooNoisy = 29;  //yWarning
    public const long AiETPErr_TextWarning = 30;  //yWarning
    public const long AiETPErr_ResetSentFail = 31;  //yError
    public const long AiETPErr_TempDone = 32;  //yTemplateStatus
    public const long AiETPErr_TempWarning = 33;  //yTemplateStatus
    public const long AiETPErr_Done = 34;  //yEvalDone

    /// <summary>
    /// The ivAiETP_ names alias the codes above: the flagged ones as long references, and 17 to 34
    /// as repeated int literals.
    /// </summary>
    public const long ivAiETP_OK = AiETPErrID_OK;
    public const long ivAiETP_FALSE = AiETPErrID_FALSE;
    public const long ivAiETP_INVCAL = AiETPErr_InvCal;
    public const long ivAiETP_INVOBJ = AiETPErr_InvObj;
    public const long ivAiETP_INVARG = AiETPErr_InvArg;
    public const long ivAiETP_OUTOFMEMORY = AiETPErr_OutOfMemory;
    public const long ivAiETP_RAMLEN = AiETPErr_RamLen;
    public const long ivAiETP_INVRES = AiETPErr_InvRes;
    public const long ivAiETP_INVSENTINDEX = AiETPErr_InvSentIndex;
    public const long ivAiETP_INVWORDINDEX = AiETPErr_InvWordIndex;
    public const long ivAiETP_INVPHONEINDEX = AiETPErr_InvPhoneIndex;
    public const long ivAiETP_REENTER = AiETPErr_ReEnter;
    public const long ivAiETP_NOT_SUPPORT = AiETPErr_ParamNotSupport;
    public const long ivAiETP_TEMP_ERR = AiETPErr_TempErr;
    public const long ivAiETP_INVSN = AiETPErr_InvSN;
    public const long ivAiETP_FAILED = AiETPErr_Failed;
    public const long ivAiETP_REJECT = AiETPErr_Reject;
    public const long ivAiETP_INVSESSION = AiETPErr_InvSession;
    public const int ivAiETP_BUFFERFULL = 17;
    public const int ivAiETP_RESULT = 18;
    public const int ivAiETP_BUFFEREMPTY = 19;
    public const int ivAiETP_SIZECALC = 20;
    /// <summary>
    /// SIZECALC and SIZECALCULATED are both 20, so they can't both be case labels in one switch.
    /// </summary>
    public const int ivAiETP_SIZECALCULATED = 20;
    public const int ivAiETP_STARTSPEAKING = 21;
    public const int ivAiETP_STOPSPEAKING = 22;
    public const int ivAiETP_OVERTIMESPEAKING = 23;
    public const int ivAiETP_RESPONSETIMEOUT = 24;
    public const int ivAiETP_NONE = 25;
    public const int ivAiETP_HIGHVOICE = 26;
    public const int ivAiETP_LOWVOICE = 27;
    public const int ivAiETP_TOOSLOWLY = 28;
    public const int ivAiETP_TOONOISY = 29;
    public const int ivAiETP_TEXTWARNING = 30;
    public const int ivAiETP_RESETSENTFAIL = 31;
    public const int ivAiETP_TEMP_DONE = 32;
    public const int ivAiETP_TEMP_WARNING = 33;
    public const int ivAiETP_DONE = 34;
    /// <summary>
    /// AMPLITUDEHIGH and AMPLITUDELOW equal HIGHVOICE, 26, and LOWVOICE, 27, so a switch can use
    /// only one name of each pair.
    /// </summary>
    public const int ivAiETP_AMPLITUDEHIGH = 26;
    public const int ivAiETP_AMPLITUDELOW = 27;

    /// <summary>
    /// The ivAiET_ set repeats ivAiETP_ value for value but has no INVSESSION or AMPLITUDE entries.
    /// </summary>
    public const long ivAiET_OK = AiETPErrID_OK;
    public const long ivAiET_FALSE = AiETPErrID_FALSE;
    public const long ivAiET_INVCAL = AiETPErr_InvCal;
    public const long ivAiET_INVOBJ = AiETPErr_InvObj;
    public const long ivAiET_INVARG = AiETPErr_InvArg;
    public const long ivAiET_OUTOFMEMORY = AiETPErr_OutOfMemory;
    public const long ivAiET_RAMLEN = AiETPErr_RamLen;
    public const long ivAiET_INVRES = AiETPErr_InvRes;
    public const long ivAiET_INVSENTINDEX = AiETPErr_InvSentIndex;
    public const long ivAiET_INVWORDINDEX = AiETPErr_InvWordIndex;
    public const long ivAiET_INVPHONEINDEX = AiETPErr_InvPhoneIndex;
    public const long ivAiET_REENTER = AiETPErr_ReEnter;
    public const long ivAiET_NOT_SUPPORT = AiETPErr_ParamNotSupport;
    public const long ivAiET_TEMP_ERR = AiETPErr_TempErr;
    public const long ivAiET_INVSN = AiETPErr_InvSN;
    public const long ivAiET_FAILED = AiETPErr_Failed;
    public const long ivAiET_REJECT = AiETPErr_Reject;

    public const int ivAiET_BUFFERFULL = 17;
    public const int ivAiET_RESULT = 18;
    public const int ivAiET_BUFFEREMPTY = 19;
    public const int ivAiET_SIZECALC = 20;
    public const int ivAiET_SIZECALCULATED = 20;
    public const int ivAiET_STARTSPEAKING = 21;
    public const int ivAiET_STOPSPEAKING = 22;
    public const int ivAiET_OVERTIMESPEAKING = 23;
    public const int ivAiET_RESPONSETIMEOUT = 24;
    public const int ivAiET_NONE = 25;
    public const int ivAiET_HIGHVOICE = 26;
    public const int ivAiET_LOWVOICE = 27;
    public const int ivAiET_TOOSLOWLY = 28;
    public const int ivAiET_TOONOISY = 29;
    public const int ivAiET_TEXTWARNING = 30;
    public const int ivAiET_RESETSENTFAIL = 31;
    public const int ivAiET_TEMP_DONE = 32;
    public const int ivAiET_TEMP_WARNING = 33;
    public const int ivAiET_DONE = 34;

    /// <summary>
    /// As with Msg.AiET_MSG_ERROR, this long equals 4294967295, so a signed -1 does not match it.
    /// </summary>
    public const long STATUS_CHECK = 0xffffffff;		//状态信息检查

    public const int ADD_NONE = 0;
    public const int ADD_START = 1;
    public const int ADD_END = 2;
}
