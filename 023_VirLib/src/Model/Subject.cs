namespace VirLib.Model
{
    /// <summary>
    /// 学科实体
    /// </summary>
   public class Subject
    {
       /// <summary>
       /// 学科编号
       /// </summary>
        public string Id { get; set; }
       /// <summary>
       /// 学科名称
       /// </summary>
        public string Name { get; set; }
       /// <summary>
       /// 学科父节点编号
       /// </summary>
        public string RefId { get; set; }
    }
}
