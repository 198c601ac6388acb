using System;
using System.Xml.Serialization;

namespace Model
{
    /// <summary>
    /// 出版社
    /// </summary>
    [Serializable]
    public class Publisher
    {
        /// <summary>
        /// 名称
        /// </summary>
        public String Name { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        public String ID { get; set; }
        /// <summary>
        /// 别名
        /// </summary>
        public String Alias { get; set; }

        // 统计
        private int resCount;
        /// <summary>
        /// The count is left out of XML, unlike Name, ID and Alias, so after XML deserialization it
        /// reads zero.
        /// </summary>
        [XmlIgnore]
        public int ResCount
        {
            get { return resCount; }
            set { resCount = value; } 
        }
    }
}
