namespace MelroFen.NAudioSpeech
{
    /// <summary> 
    /// The current recording state
    /// </summary>
    public enum RecordingState
    {
        /// <summary> Not currently recording </summary>
        Stopped,
        /// <summary> Monitoring the input </summary>
        Monitoring,
        /// <summary> Currently recording </summary>
        Recording, 
        /// <summary> Requested a stop of recording </summary>
        RequestedStop
    }
}
