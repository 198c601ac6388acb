namespace NewResourceThumbnail
{
    public enum WordSearchAction { ChangeLanguage }

    /// <summary>
    /// Shared with the host's ink search: the last action the search panel asked of it.
    /// </summary>
    public class WordSearchInkData
    {
        public WordSearchAction CurrentAction { get; set; }
    }
}
