namespace WhiteboardModel
{
    /// <summary>
    /// Which page a view asks the panel's pager to show.
    /// </summary>
    public enum ChangePageCmdType
    {
        FirstPage,
        LastPage
    }
}
