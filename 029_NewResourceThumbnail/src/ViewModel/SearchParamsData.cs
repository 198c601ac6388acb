namespace NewResourceThumbnail.ViewModel
{
    /// <summary>
    /// 搜索参数数据，提供搜索资源时的相关的参数
    /// </summary>
    public class SearchParamsData
    {
        /// <summary>
        /// 原始关键字（完整关键字）
        /// </summary>
        public string OriginalKeyword { get; set; }
        /// <summary>
        /// 筛选条件
        /// </summary>
        public ResourceItemFilter Filter { get; set; }
        /// <summary>
        /// 单元
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 年级册次
        /// </summary>
        public string Book { get; set; }
        /// <summary>
        /// 学科
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 搜索资源的范围
        /// </summary>
        public ResourceBound SearchingBound { get; set; }
        /// <summary>
        /// 清空数据
        /// </summary>
        public void ClearState()
        {
            // Strings become empty rather than null, so they can be read without null checks until
            // Dispose.
            OriginalKeyword = string.Empty;
            Filter = ResourceItemFilter.All;
            Unit = string.Empty;
            Book = string.Empty;
            Subject = string.Empty;
            SearchingBound = ResourceBound.Undefined;
        }
        /// <summary>
        /// 清空数据并释放对象
        /// </summary>
        public void Dispose()
        {
            ClearState();
            // After Dispose the strings are null, not empty. Filter and SearchingBound keep the
            // values ClearState just set.
            OriginalKeyword = null;
            Unit = null;
            Book = null;
            Subject = null;
        }
    }
}
