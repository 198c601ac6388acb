/*
 * Declares the enumerations and one plain struct that describe evaluation units, read progress,
 * event kinds, error bits and audio chunk flags; they only hold values and nothing here maps the
 * raw int fields of ISE_UNIT_INFO to these enums.
 */
using System;

namespace Evaluater
{
    /// <summary>
    /// A state of tracking
    /// </summary>
    public enum ReadStatus : int
    {
        /// <summary>
        /// These numbers match ISE_UNIT_READ_STATUS, so a cast between the two enums keeps the
        /// meaning, e.g. hasread (2) becomes HASREAD.
        /// </summary>
        unread = 0,
        checking = 1,
        hasread = 2,
        reread = 3
    }

    public enum EventType : int
    {
        Track = 0,
        EvalResult = 1,
        VAD = 2,
        ServerError = 3
    }
    // This attribute applies to ISE_UNIT_INFO below, because the region directive between them
    // does not separate an attribute from its type.
    [Serializable]
    #region STRUCT DEFINITION

    public struct ISE_UNIT_INFO
    {
        public int unit_type;
        public int unit_index;
        public int unit_read_status;
        public int unit_errcheck_status;
        public int unit_score;
        public int unit_accuracy;
        public int unit_fluency;
        public int unit_score_confidence;
        public int time_beg;
        public int time_end;

    }

    public enum ISE_UNIT_TYPE : int
    {
        ISEUTPAPER = 0,
        ISEUTPART = 1,
        ISEUTSENTENCE = 2,
        ISEUTWORD = 3,
        ISEUTSYLLABLE = 4,
        ISEUTPHONEME = 5,
        ISEUTRUBBISH = 6,
        ISEUTINTERWORD = 7
    }
    public enum ISE_UNIT_READ_STATUS : int
    {
        UNREAD = 0,
        CHECKING = 1,
        HASREAD = 2,
        REREAD = 3,
    }

    #endregion
    
    /// <summary>
    /// EvalType = <b>word</b></summary>
    [Flags]
    public enum ErrorCodes : int
    {
        /// <summary>
        /// Each member is a separate bit, so several errors combine in one value: ErrorVowel |
        /// ErrorTone gives 0x05.
        /// </summary>
        ErrorVowel = 0x01,
        ErrorConsonant = 0x02,
        ErrorTone = 0x04,
        ErrorLongStop = 0x08,
        ErrorShortStop = 0x10,
        ErrorMiss = 0x20
    }

    public enum EnumAudioFlag : int
    {
        AudioFlagFirst = 1,
        AudioFlagContinue = 2,
        AudioFlasgLast = 4,
        AudioFlagSpeex = 8
    }
}
