/*
 * Exception types for speech operations: one base type and three subtypes for microphone tests,
 * playback and recording. Each constructor that takes a message puts its own type name in front of
 * it. Subtypes pass through the base constructor, so both prefixes end up in the message.
 */
using System;

namespace MelroFen.Speech
{
    /// <summary>
    /// Speech异常
    /// </summary>
    public class SpeechException : Exception
    {

        /// <summary>
        /// The parameterless form keeps the default exception message and adds no prefix.
        /// </summary>
        public SpeechException() : base() { }
        public SpeechException(string message) : base("SpeechException:" + message) { }
        /// <summary>
        /// Only the message gets the prefix; the inner exception is passed on unchanged.
        /// </summary>
        public SpeechException(string message, Exception inner) : base("SpeechException:" + message, inner) { }

    }

    /// <summary>
    /// 麦克风测试异常
    /// </summary>
    public class SpeechTestSoundException : SpeechException
    {

        public SpeechTestSoundException() : base() { }
        /// <summary>
        /// For example, new SpeechTestSoundException("x").Message reads
        /// "SpeechException:SpeechTestSoundException:x"; the play and record subtypes stack the
        /// same way.
        /// </summary>
        public SpeechTestSoundException(string message) : base("SpeechTestSoundException:" + message) { }
        public SpeechTestSoundException(string message, Exception inner) : base("SpeechTestSoundException:" + message, inner) { }

    }

    /// <summary>
    /// 播放异常
    /// </summary>
    public class SpeechPlayException : SpeechException
    {

        public SpeechPlayException() : base() { }
        public SpeechPlayException(string message) : base("SpeechPlayException:" + message) { }
        public SpeechPlayException(string message, Exception inner) : base("SpeechPlayException:" + message, inner) { }

    }


    /// <summary>
    /// 录音异常
    /// </summary>
    public class SpeechRecordException : SpeechException
    {

        public SpeechRecordException() : base() { }
        public SpeechRecordException(string message) : base("SpeechRecordException:" + message) { }
        public SpeechRecordException(string message, Exception inner) : base("SpeechRecordException:" + message, inner) { }

    }
}
