/*
 * Serializable base for resources: IndexInfo is written to XML, while the two file path properties
 * are runtime-only and skipped by XmlSerializer.
 */
using System;
using System.Xml.Serialization;

namespace Model
{
    [Serializable]
    public class ResourceBase
    {
        public ResourceIndex IndexInfo { get; set; }

        /// <summary>
        /// 本地文件存放目录
        /// 说明：该属性不用持久化
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string LocalFilePath { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string ImportFilePath { get; set; }

    }    
}
