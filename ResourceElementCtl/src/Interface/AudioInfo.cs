namespace ResourceElementCtl.Interface
{
    /// <summary>
    /// One audio clip of a card element: the language it speaks and its file.
    /// </summary>
    public class AudioInfo
    {
        public string Language { get; set; }
        public string FilePath { get; set; }
    }
}
