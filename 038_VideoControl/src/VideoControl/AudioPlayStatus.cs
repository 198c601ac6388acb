namespace VideoControl
{
    /// <summary>
    /// Play state of an audio widget.
    /// </summary>
    public enum AudioPlayStatus
    {
        Stop,
        Play,
        Pause
    }
}
