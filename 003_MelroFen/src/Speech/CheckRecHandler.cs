namespace MelroFen.Speech
{
    /// <summary> 录音校验代理 </summary>
    /// <param name="fileName">录音文件路径</param>
    /// <param name="errCode">错误码</param>
    public delegate int CheckRecHandler(string fileName, out int errCode);
}
