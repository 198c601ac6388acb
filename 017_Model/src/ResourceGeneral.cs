using System;

namespace Model
{
    /// <summary>
    /// 资源通用元素
    /// </summary>
    [Serializable]
    public class ResourceGeneral
    {
        /// <summary>
        /// Plain holder for a catalogue entry's general fields. Strings start null and Length 0.
        /// Extension carries no dot: the converter builds the local file name as ID + "." +
        /// Extension, e.g. "r1" and "doc" give "r1.doc".
        /// </summary>
        public ResourceGeneral(){}

        /// <summary>
        /// 创建者
        /// </summary>
        public string Creator { get; set; }

        /// <summary>
        /// 资源描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 资源文件类型,例如doc
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// 资源文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 资源ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 资源语言
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// 资源文件大小（单位为字节）
        /// </summary>
        public long Length { get; set; }

        /// <summary>
        /// 资源文件MD5信息
        /// </summary>
        public string MD5 { get; set; }

        /// <summary>
        /// 拼音标题
        /// </summary>
        public string PinYinTitle { get; set; }

        /// <summary>
        /// 资源所属项目ID
        /// </summary>
        public string ProductID { get; set; }

        /// <summary>
        /// 资源的原始路径（一般为UNC路径,若无UNC则留空）
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 资源质量（0普通,1推荐,2看点）
        /// </summary>
        public string Quality { get; set; }

    }
}
