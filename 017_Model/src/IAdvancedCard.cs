namespace Model
{
    /// <summary>
    /// 共享对象:资源解析类
    /// </summary>
    public interface IAdvancedCard
    {
        /// <summary>
        /// 界面模式：运行时(播放)、预览、设计
        /// </summary>
        AdvancedCardModel CardModel { get; set; }

        /// <summary>
        /// 预览:加载
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <param name="sourcePath"></param>
        /// <returns></returns>
        bool PreviewLoad( string xmlFile, string sourcePath);

        /// <summary>
        /// 设计:加载
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <param name="sourcePath"></param>
        /// <returns></returns>
        bool DesignLoad( string xmlFile, string sourcePath);

        /// <summary>
        /// 设计:保存
        /// </summary>
        /// <param name="savePath"></param>
        /// <returns></returns>
        string DesignSave( string savePath);

    }
}
