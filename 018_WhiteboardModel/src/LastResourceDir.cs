namespace WhiteboardModel
{
    /// <summary>
    /// 资源库根据记忆初始所需内容
    /// </summary>
    public class LastResourceDir
    {
        /// <summary>
        /// 学段编号
        /// </summary>
        public string GradeID { get; set; }
        /// <summary>
        /// 学科编号
        /// </summary>
        public string SubjectID { get; set; }
        /// <summary>
        /// 册次编号
        /// </summary>
        public string VolumnID { get; set; }
        /// <summary>
        /// 出版社编号
        /// </summary>
        public string PublisherID { get; set; }
        /// <summary>
        /// 教材编号
        /// </summary>
        public string BookCode { get; set; }
        /// <summary>
        /// 单元编号
        /// </summary>
        public string UnitCode { get; set; }
    }
}
