/*
 * A serializable volume record with a name, an ID and a resource count that is kept out of XML.
 */
using System;
using System.Xml.Serialization;

namespace Model
{
    /// <summary>
    /// 册别
    /// </summary>
    [Serializable]
    public class Volumn
    {
        /// <summary>
        /// 名称
        /// </summary>
        public String Name { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        public String ID { get; set; }

        // 统计
        private int resCount;
        /// <summary>
        /// [XmlIgnore] means XmlSerializer skips this value, so it reads back as 0 after
        /// deserialization.
        /// </summary>
        [XmlIgnore]
        public int ResCount
        {
            get { return resCount; }
            set { resCount = value; }
        }
    }
}
