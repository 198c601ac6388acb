namespace ResourceIO
{
    /// <summary>
    /// The action passed to OnResourceProgress and CancelTaskByID: 1 saves (uploads), 2 downloads.
    /// </summary>
    public enum ResourceAccessTask
    {
        SaveTask = 1,
        DownloadTask = 2
    }

    /// <summary>
    /// The status passed to OnResourceProgress: 0 failed, 1 running, 2 done, 3 canceled.
    /// </summary>
    public enum EnumResponseState
    {
        Failed = 0,
        OK = 2
    }
}
