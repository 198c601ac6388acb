using System;
using System.Collections.Generic;

namespace NewResourceThumbnail
{
    /// <summary>
    /// 删除多个资源文件包含事件参数类
    /// </summary>
    public class DeleteResourcesEventArgs : EventArgs
    {
        /// <summary>
        /// 构造函数，实例化事件参数类
        /// </summary>
        /// <param name="items">资源项列表</param>
        public DeleteResourcesEventArgs(List<ResourceItem> items)
        {
            // Stores the caller's list itself, not a copy; null is accepted.
            Items = items;
        }

        /// <summary>
        /// 资源项列表
        /// </summary>
        public List<ResourceItem> Items
        {
            get;
            private set;
        }
    }
}
