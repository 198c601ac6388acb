/*
 * Serializable notice of a resource update, pairing the update file URL with the resource index it
 * belongs to.
 */
using System;

namespace Model
{
    /// <summary>
    /// 资源更新提示信息实体类
    /// </summary>
    [Serializable]
    public class ResourceUpdateInfo
    {
        /// <summary>
        /// Starts with an empty URL and a new index, so neither is null by default.
        /// </summary>
        public ResourceUpdateInfo() {
            FileUrl = string.Empty;
            resourceIndex = new ResourceIndex();
        }

        /// <summary>
        /// 更新文件地址
        /// </summary>
        public string FileUrl { get; set; }

        /// <summary>
        /// 资源元素
        /// </summary>
        public ResourceIndex resourceIndex { get; set; }

    }
}
