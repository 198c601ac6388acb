using MelroFen.EngineService.Model.EmbdEval;

namespace MelroFen.AiETEngine
{
    /// <summary>
    /// Evaluation styles (nFunctionStyle), the ConstVar values.
    /// </summary>
    public enum FunctionStyle
    {
        READ_CHAPTER = ConstVar.READ_CHAPTER,
        READ_SENTENCE = ConstVar.READ_SENTENCE,
        FOLLOW_SENTENCE = ConstVar.FOLLOW_SENTENCE,
        READ_WORD = ConstVar.READ_WORD,
        AiET_SERVICEMODE_FUZZY_CMD_REC = ConstVar.FUZZY_CMD_REC,
        AiET_SERVICEMODE_COMMON_CMD_REC = ConstVar.COMMON_CMD_REC,
        AiET_SERVICEMODE_ALIGN = 6
    }

    /// <summary>
    /// Engine parameter ids for SetParam, the ConstVar values.
    /// </summary>
    public class AiETParam
    {
        public const uint AiET_Param_Rate = ConstVar.AiET_PARAM_FOLLOWSENTENCE;
        public const uint AiET_Param_Reject = ConstVar.AiET_PARAM_DISCARD;
        public const uint AIET_PARAM_VAD = ConstVar.AiET_PARAM_VAD;
        public const uint AIET_PARAM_VAD_ENHANCE = ConstVar.AiET_PARAM_ENHANCEVAD;
        public const uint AiET_Param_RspTimeOut = ConstVar.AiET_PARAM_RESPONSETIMEOUT;
        public const uint AiET_Param_SpkTimeMax = ConstVar.AiET_PARAM_SPEECHTIME;
        public const uint AiET_Param_TrackLevel = ConstVar.AiET_PARAM_TRACK;
        public const uint AIET_PARAM_GARBAGE = ConstVar.AiET_PARAM_GARBAGEROLLBACK;
    }

    /// <summary>
    /// Messages of the engine's callback, the Msg values; pitch, wave and event messages take the
    /// ids Msg leaves free.
    /// </summary>
    public enum MessageDefine
    {
        AiET_MSG_TRACK = Msg.AiET_MSG_TRACK,
        AiET_MSG_GET_PITCH = 0x0102,
        AiET_MSG_REC = Msg.AiET_MSG_REC,
        AiET_MSG_EVA = Msg.AiET_MSG_EVA,
        AiET_MSG_VAD = Msg.AiET_MSG_VAD,
        AiET_MSG_GET_WAV = 0x0109,
        AiET_MSG_EVENT = 0x010A
    }

    /// <summary>
    /// Engine status codes (Runstep and the calls), the ConstVar values.
    /// </summary>
    public class StatusCode
    {
        public const long G_NORMAL_MSG_ID = ConstVar.AiETPErr_BufferEmpty;
        public const long G_ET_ERR_ENGINE = ConstVar.AiETPErr_Failed;
        public const long G_ET_ERR_INVALID = ConstVar.AiETPErr_InvObj;
        public const long G_ET_MEM_ERR = ConstVar.AiETPErr_OutOfMemory;
        public const long G_ET_ERR_RATE = ConstVar.AiETPErr_ResponseTimeOut;
        public const long G_ET_ERR_TIMEOUT = ConstVar.AiETPErr_OverTimeSpeaking;
    }
}
