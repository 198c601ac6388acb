/*
 * Shared numeric settings for the speech layer: a 300 ms meter step, sample-rate and bit-depth
 * values, a thread abort timeout in milliseconds, and a relative path to an editor control.
 */
namespace MelroFen.Speech
{
    internal static class Constants
    {
        public const int METER_INTERVAL = 300;
        public const int MILLISECONDS_PER_SECOND = 1000;
        public const int CONST_FQ_16_KHZ = 16000;
        public const int CONST_FQ_08_KHZ = 8000;
        public const int CONST_BPS_16_BIT = 16;
        public const int CONST_BPS_08_BIT = 8;
        /// <summary> Timeout when abort thread . </summary>
        public const int ABORT_THREAD_TIMEOUT = 3000;
        public const string AUDIO_EDITOR_FILEPATH = "Addin\\AudioEditor.ocx";
    }
}
