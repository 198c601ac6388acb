/*
 * Has the same shape as ResourceExtendInfo and ExtendProperty but is typed with ExtendInfoType20
 * and KeyProperty20. It holds one info type and a list of key/value properties; the list starts
 * empty.
 */
using System;
using System.Collections.Generic;

namespace Model.Resource
{
    [Serializable]
    public class ResourceExtendInfo20
    {
        public ResourceExtendInfo20()
        {
            Properties = new List<ExtendProperty20>();
        }

        public ExtendInfoType20 ExtendInfoType
        {
            get;
            set;
        }

        /// <summary>
        /// 属性集合
        /// </summary>
        public List<ExtendProperty20> Properties
        {
            get;
            set;
        }
    }

    [Serializable]
    public class ExtendProperty20
    {
        /// <summary>
        /// Key defaults to Language until set; Value starts null and may hold any object.
        /// </summary>
        private KeyProperty20 key = KeyProperty20.Language; 
        /// <summary>
        /// 属性键
        /// </summary>
        public KeyProperty20 Key
        {
            get { return key; }
            set { key = value; }
        }
        private object value;
        /// <summary>
        /// 属性值
        /// </summary>
        public object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }
}
