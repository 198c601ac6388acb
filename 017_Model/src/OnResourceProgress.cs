namespace Model
{
    /// <summary>
    /// 资源传输进度
    /// </summary>
    public delegate void OnResourceProgress(string id, int action, int progress, int status, object userData);
}
