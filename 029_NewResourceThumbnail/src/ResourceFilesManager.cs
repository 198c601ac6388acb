/*
 * Routes a mixed list of resources. Network resources are each wrapped in a DownloadItem and
 * queued with the shared download manager. Local resources are handed to whatever callback is
 * assigned to OpenResources. When every local resource is a file and at least one network resource
 * was queued, the local ones are not opened at all. The Resources list is a separate, lazily
 * created store that DisplayResources does not touch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Model;
using ICSharpCode.SharpZipLib.Zip;

namespace NewResourceThumbnail
{
    /// <summary>
    /// 资源文件处理类，资源菜单栏公用一个实例
    /// </summary>
    public sealed class ResourceFilesManager
    {
        /// <summary>
        /// Callback that receives the local resources to open; when it is unassigned, Open does
        /// nothing.
        /// </summary>
        public OpenResourcesDelegate OpenResources;
        private List<ResourceItem> _resources;
        public List<ResourceItem> Resources
        {
            set { _resources = value; }
            get
            {
                // Never returns null: assigning null through the setter just makes the next read
                // create a fresh empty list.
                if (_resources == null)
                {
                    _resources = new List<ResourceItem>();
                }
                return _resources;
            }
        }
        public ResourceFilesManager() { }
        private void Open(List<ResourceItem> resources)
        {
            if (OpenResources != null)
                OpenResources(resources);
        }

        private void DownLoad(List<ResourceItem> resources)
        {
            foreach (var resource in resources)
            {
                DownloadItem item = new DownloadItem(resource);
                Common.DownloadManager.Instance.AddDownloadItem(item);
            }
        }


        /// <summary>
        /// 统一显示结口
        /// </summary>
        /// <param name="resources">需要显示的资源</param>
        public void DisplayResources(List<ResourceItem> resources)
        {
            List<ResourceItem> localResourceItem = new List<ResourceItem>();
            List<ResourceItem> networkResourceItem = new List<ResourceItem>();
            // A null list throws here. Each item goes to exactly one of the two lists, according
            // to IsNetworkResource.
            foreach (var resourceItem in resources)
            {
                if (resourceItem.IsNetworkResource)
                {
                    networkResourceItem.Add(resourceItem);
                }
                else
                {
                    localResourceItem.Add(resourceItem);
                }
            }
            if (networkResourceItem.Count > 0)
            {
                DownLoad(networkResourceItem);
            }
            if (localResourceItem.Count > 0)
            {
                List<ResourceItem> fileItems = new List<ResourceItem>();
                foreach (var localItem in localResourceItem)
                {
                    if (localItem.Type == ResourceItemType.File)
                    {
                        fileItems.Add(localItem);
                    }
                }

                // Example: 1 network item + 2 local files → download only. 1 network + 1 local
                // file + 1 local non-file → download, then open both local items. 0 network + 2
                // files → open both.
                if (fileItems.Count == localResourceItem.Count && networkResourceItem.Count > 0)
                {
                    return;
                }

                Open(localResourceItem);
            }
        }
    }
}
