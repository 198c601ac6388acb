namespace MelroFen.TTSEngine
{
    /// <summary>
    /// Return codes of the msc library; 0 means success.
    /// </summary>
    public enum UErrorCode
    {
        MSP_SUCCESS = 0
    }
}
