namespace MelroFen.Speech
{
    /// <summary> Current work Procesing </summary>
    public enum ActiveProc
    {
        /// <summary>
        /// None is 0, so a default ActiveProc means no work.
        /// </summary>
        None = 0,

        /// <summary> Playing now. </summary>
        Play,

        /// <summary> Recording now. </summary>
        Record,
    }
}
