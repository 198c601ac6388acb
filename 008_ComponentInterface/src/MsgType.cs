namespace ComponentInterface
{
    /// <summary>
    /// Page message types, as GetMsgType returns them: the first five are the ObserverMsg ids of
    /// the message classes sent; the rest are never sent.
    /// </summary>
    public enum MsgType
    {
        Pause = ObserverMsg.PauseMessageId,
        PauseMediaCtrl = ObserverMsg.PauseMediaCtrlId,
        Stop = ObserverMsg.StopMessageId,
        ChangePage = ObserverMsg.ChangePageMessageId,
        CloseMediaCtrl = ObserverMsg.CloseMediaCtrlId,
        SwitchPage,
        ChangedPageSize,
        HotspotChanged
    }
}
