using System.Runtime.InteropServices;

namespace Evaluater
{
    /// <summary>
    /// The paper unit a result is asked for; -1 in an index means all units of that level.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tagISEPaperLevel
    {
        public int item_index;
        public int sent_index;
        public int word_index;
        public int syllable_index;
        public int phone_index;
    }

    /// <summary>
    /// The engine's scores for the unit asked.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tagISEScoreResult
    {
        public float total_score;
        public float phone_score;
        public float fluency_score;
        public float tone_score;
    }
}
