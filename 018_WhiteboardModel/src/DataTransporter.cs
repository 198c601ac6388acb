using Model;
using System.Collections.Generic;
using Dictionary;


namespace WhiteboardModel
{
    /// <summary>
    /// One carrier for several payload kinds. Only the fields a sender sets are filled and the rest
    /// stay null, so readers check ContentType and null before use.
    /// </summary>
    public class DataTransporter
    {
        public DataTransporter()
        {
            // Direct is the default mechanism. Callers override it after construction when needed.
            this.DataHandlerType = WhiteboardModel.DataHandlerType.Direct;
        }

        /// <summary>
        /// 内容类型
        /// </summary>
        public DataContentType ContentType { get; set; }

        /// <summary>
        /// 资源对象
        /// </summary>
        public ResourceObject ResourceObject { get; set; }

        /// <summary>
        /// 资源索引
        /// </summary>
        public ResourceIndex IndexInfo { get; set; }

        /// <summary>
        /// 资源包
        /// </summary>
        public ResourcePackage ResourcePackage { get; set; }

        #region 单击表格后文档区需要渲染的数据列表
        /// <summary>
        ///  资源包中的资源对象集合
        /// </summary>
        public List<ResourceObject> ResourceObjectList { get; set; }

        /// <summary>
        /// 索引列表
        /// </summary>
        public List<ResourceIndex> ResourceIndexList { get; set; }

        /// <summary>
        /// 古诗列表
        /// </summary>
        public List<Poem> PoemList { get; set; }
        #endregion

        /// <summary>
        /// 歌曲
        /// </summary>
        public Song SongObj { get; set; }

        /// <summary>
        /// 古诗
        /// </summary>
        public Poem PoemObj { get; set; }

        /// <summary>
        /// 词条
        /// </summary>
        public WordItem WordResource { get; set; }

        /// <summary>
        /// 数据发送者
        /// </summary>
        public object SenderObject { get; set; }

        /// <summary>
        /// DataGridView列表内部PackID
        /// </summary>
        public string DataID { get; set; }

        /// <summary>
        /// 标识用什么样的机制来投射消息
        /// </summary>
        public DataHandlerType DataHandlerType { get; set; }
    }
}
