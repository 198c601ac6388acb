namespace MelroFen.NAudioSpeech
{
    /// <summary>
    /// The current playing state
    /// </summary>
    public enum PlayingState
    {
        /// <summary> Not currently playing </summary>
        Stopped = 0,
        /// <summary> Currently playing </summary>
        Playing = 1,
        /// <summary> Playing paused </summary>
        Paused = 2,
    }
}
