/*
 * Describes one textbook resource package in a library index. It holds identifiers, subject,
 * title, grade, volume and publisher, plus a format version and a resource count, all as public
 * settable properties with no behaviour beyond their defaults.
 */
using System;
using System.Windows;
using Utils;
using Logger;
using System.Xml.Serialization;

namespace Model
{
    [Serializable]
    public class BookIndex
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public BookIndex()
        {
            // Every string starts empty rather than null and Category starts as Undefined, so
            // readers of a fresh index see empty text instead of null; Thumbnail is the one string
            // left null.
            ID = string.Empty;
            Category = ResourceCategory.Undefined;
            Code = string.Empty;
            TchId = string.Empty;
            Subject = string.Empty;
            Title = string.Empty;
            Grade = string.Empty;
            Volumn = string.Empty;
            Publisher = string.Empty;
            // Version defaults to 1, while ResourceCount keeps the int default of 0.
            Version = 1;
        }

        /// <summary>
        /// Thumbnail and Category below carry XmlIgnore, so XmlSerializer skips them and they live
        /// only in memory; every other property here is written to XML.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// 资源总个数
        /// </summary>
        public int ResourceCount { get; set; }
        /// <summary>
        /// 资源包唯一ID标识
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 资源包code
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 教材唯一标识（即资源名称）
        /// </summary>
        public string TchId { get; set; }
        /// <summary>
        /// 科目
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 书名
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 年级
        /// </summary>
        public string Grade { get; set; }
        /// <summary>
        /// 学段
        /// </summary>
        public string Volumn { get; set; }
        /// <summary>
        /// 出版社
        /// </summary>
        public string Publisher { get; set; }
        /// <summary>
        /// 资源包缩略图（批量下载时才加入）
        /// </summary>
        [XmlIgnore()]
        public string Thumbnail { get; set; }
        /// <summary>
        /// 资源类型（批量下载时才加入）
        /// </summary>
        [XmlIgnore()]
        public ResourceCategory Category { get; set; }

        #region Methods
        public void Validate()
        {
            
        }
        #endregion

    }
}
