/*
 * Serializable card resource built on ResourceBase, holding size, attachments, extension data and
 * a Xaml body that is not written to XML. GetResourceObject20 works on ObjectCopier.Clone(this).
 * It converts the index with GetResourceIndex20 and keeps extension info only if every entry fits
 * ExtendInfoType20.
 */
using System;
using System.Collections.Generic;
using Utils;
using System.Xml.Serialization;

namespace Model
{
    [Serializable]
    public class ResourceObject : ResourceBase
    {
        private string _Xaml;
        /// <summary>
        /// New objects default to card usage with an empty reference ID and an empty attachment
        /// list. ExtendInfo and ExtendPropertyDic stay null.
        /// </summary>
        public ResourceObject()
        {
            this.IndexInfo = new ResourceIndex();
            this.IndexInfo.Usage = ResourceUsage.Card;
            this.ReferID = string.Empty;
            this.Attachments = new List<ResourceFile>();
        }
        /// <summary>
        /// 被引用的系统资源ID
        /// </summary>
        public string ReferID { get; set; }
        /// <summary>
        /// 记录宽度值
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 记录高度值
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// 资源附件文件列表
        /// </summary>
        public List<ResourceFile> Attachments { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public string Xaml { get { return _Xaml; } set { _Xaml = value; } }
        public List<ResourceExtendInfo> ExtendInfo { get; set; }
        public List<PropertyInfo> ExtendPropertyDic { get; set; }

        public ResourceObject GetResourceObject20()
        {
            var result = ObjectCopier.Clone(this);
            result.IndexInfo = result.IndexInfo.GetResourceIndex20();
            if (result.ExtendInfo != null && result.ExtendInfo.Count > 0)
            {
                var extendInfo = result.ExtendInfo;
                for (int i = 0, count = extendInfo.Count; i < count; i++)
                {
                    // All or nothing: one entry whose numeric type has no ExtendInfoType20 member
                    // drops the whole list, and the loop stops there.
                    if (!Enum.IsDefined(typeof(Model.Resource.ExtendInfoType20), (int)extendInfo[i].ExtendInfoType))
                    {
                        result.ExtendInfo = null;
                        break;
                    }
                }
            }
            // Covers both a dropped list and one that was null from the start. An empty list is
            // kept and leaves AdvancedCardClass as it is.
            if (result.ExtendInfo == null)
            {
                result.IndexInfo.AdvancedCardClass = string.Empty;
            }
            // The property list is removed from every result.
            result.ExtendPropertyDic = null;
            return result;
        }

        
    }
    [Serializable]
    public class PropertyInfo
    {
        public string PropertyKey { get; set; }
        public object PropertyValue { get; set; }
    }
}
