namespace Model.Resource
{
    /// <summary>
    /// 资源的用途
    /// </summary>
    public enum ResourceUsage20
    {
        /// <summary>
        /// This is the only member and equals 0, so every default is Undefined.
        /// </summary>
        Undefined = 0x0000
    }
}
