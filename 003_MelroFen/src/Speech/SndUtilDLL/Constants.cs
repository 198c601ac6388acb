/*
 * Timing and format constants for the SndUtilDLL wrapper. SndUtilSpeech uses METER_INTERVAL as its
 * sleep step and as the grain that ProgressInterval is rounded down to.
 */
namespace MelroFen.Speech.SndUtilDLL
{
    internal static class Constants
    {
        public const int METER_INTERVAL = 300; //300ms是系统的播放精度
        public const int MILLISECONDS_PER_SECOND = 1000;
        public const int CONST_FQ_16_KHZ = 16000;
        public const int CONST_FQ_08_KHZ = 8000;
        public const int CONST_BPS_16_BIT = 16;

        public const int CONST_BPS_08_BIT = 8;
        /// <summary> Timeout when abort thread . </summary>
        public const int ABORT_THREAD_TIMEOUT = 3000;
    }
}
