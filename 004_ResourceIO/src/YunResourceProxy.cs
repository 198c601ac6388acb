/*
 * Serves resource lists for one category from a remote service through GatewayProxy.UADControl,
 * backed by a RemoteResourceCache. Each QueryResourceList call first checks the network with
 * sensapi's IsNetworkAlive. Offline, the cache answers the query. Online, one page is fetched with
 * the qualification table of field names, and each entry is adjusted and marked "updated" when it
 * is newer than a downloaded local copy. The page is then stored in the cache, so the same query
 * can later be answered offline. The downloaded set is rebuilt from two caches over the same
 * folder and database file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Model;
using System.Runtime.InteropServices;

namespace ResourceIO
{
    class YunResourceProxy : IResourceIO
    {
        /// <summary>
        /// Gateway client; its ServiceUri is set once in the constructor.
        /// </summary>
        private GatewayProxy.UADControl control;
        private RemoteResourceCache resourceCache;
        /// <summary>
        /// Field names sent with every remote search; filled once by
        /// InitResourceQualificationTable.
        /// </summary>
        private Hashtable resourceQualificationTable;
        /// <summary>
        /// Replaced with a new dictionary on every GetDownloadedResIDList call.
        /// </summary>
        private Dictionary<string, ResourceIndex> downloadedResList;
        private string serverLocation;
        private ResourceCategory category;

        /// <summary>
        /// Windows SENS call; true means a network connection is present. The connection-type flags
        /// it returns are ignored.
        /// </summary>
        [DllImport("sensapi.dll")]
        private static extern bool IsNetworkAlive(out int connectionDescription);

        /// <summary>
        /// Not cached: every read calls into sensapi.dll again.
        /// </summary>
        public static bool NetworkAvailable
        {
            get
            {
                int des = -1;
                return IsNetworkAlive(out des);
            }
        }
        public ResourceCategory Category
        {
            get
            {
                return category;
            }
            private set
            {
                category = value;
            }
        }
        /// <summary>
        /// Kept so GetDownloadedResIDList can open a second, EBook-category cache over the same
        /// folder and database file.
        /// </summary>
        private string resDbFile = string.Empty;
        private string cacheLocation = string.Empty;
        /// <summary>
        /// 根据缓存的构造函数
        /// </summary>
        /// <param name="category"></param>
        /// <param name="resLocation">资源服务路径</param>
        /// <param name="cacheFolder">缓存目录文件夹</param>
        /// <param name="dbFile">数据文件名</param>
        public YunResourceProxy(ResourceCategory category, string resLocation, string cacheFolder, string dbFile)
        {
            control = new GatewayProxy.UADControl();
            // A null or empty resLocation takes ServiceUri from the appSettings key instead.
            // ServiceUri gets the value before the slash is added; serverLocation gets it after.
            if (String.IsNullOrEmpty(resLocation))
            {
                control.ServiceUri = System.Configuration.ConfigurationManager.AppSettings["ClientSettingsProvider.ServiceUri"];
            }
            else
            {
                control.ServiceUri = resLocation;
            }

            if (resLocation != null && !resLocation.EndsWith("/"))
            {
                resLocation += "/";
            }
            serverLocation = resLocation;
            this.category = category;
            resourceCache = new RemoteResourceCache(category, cacheFolder, dbFile);
            resDbFile = dbFile;
            cacheLocation = cacheFolder;
            InitResourceQualificationTable();
        }

        #region IResourceIO 成员

        /// <summary>
        /// 获取分页资源信息，类似于数据库分页
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="page">请求页码，>1</param>
        /// <param name="pageSize">页尺寸，>1</param>
        /// <returns></returns>
        public List<Model.ResourceIndex> QueryResourceList(ResourceQueryParams queryParams, ref int totalCount, string locationId, int page = -1, int pageSize = 20)
        {
            return null;
        }

        /// <summary>
        /// 查询本地获取网络资源列表
        /// </summary>
        /// <param name="queryParams">查询条件对象</param>
        /// <param name="totalCount">符合条件的总数量</param>
        /// <param name="page">查询第几页（-1 不做分页查询，从第一条开始读取）</param>
        /// <param name="pageSize">页大小（-1 读取所有数据）</param>
        /// <returns></returns>
        public List<ResourceIndex> QueryResourceList(ResourceQueryParams queryParams, ref int totalCount, int page = -1, int pageSize = 20)
        {
            // Offline, the cache answers with whatever page arguments were passed, including page
            // -1.
            if (!NetworkAvailable)
            {
                Utils.LogUtil.Log.Info("QueryResourceList: 当前无网络连接");
                return resourceCache.GetResourceListQuery(queryParams, ref totalCount, page, pageSize);
            }

            // Online, page -1 (meaning no paging) is refused with an exception.
            if (-1 == page)
                throw new Exception("网络查询强制要求分页！");

            List<Model.ResourceIndex> ResourceList;
            int recordcounts = -1;
            // totalCount comes from the server; recordcounts is received and then discarded.
            ResourceList = control.SearchByPageFromYun(queryParams, page, pageSize,
                out totalCount, out recordcounts, resourceQualificationTable);

            // Runs before saving, so the cache stores entries with their category fixed and
            // "updated" flags set.
            FixResourceInfo(ResourceList, category);

            resourceCache.SaveResourceListQuery(queryParams, totalCount, page, pageSize, ResourceList);

            return ResourceList;
        }

        /// <summary>
        /// 获取资源更新(暂时没用)
        /// </summary>
        /// <param name="resources"></param>
        /// <returns></returns>
        public string QueryResourceUpdate(List<ResourceIndex> resources)
        {
            return null;
        }

        /// <summary>
        /// 获取资源详细信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Model.ResourceIndex GetResourceIndex(string id)
        {
            return null;
        }

        /// <summary>
        /// 获取研修资源文件
        /// </summary>
        /// <param name="id"></param>
        /// <param name="saveToFile"></param>
        /// <param name="onProgress"></param>
        /// <param name="userData"></param>
        /// <returns></returns>
        public string GetResourceFile(string id, string saveToFile, OnResourceProgress onProgress, object userData = null)
        {
            return null;
        }

        /// <summary>
        /// 下载资源
        /// </summary>
        /// <param name="isoFileName"></param>
        /// <param name="resourceInfo"></param>
        /// <param name="onProgress"></param>
        /// <param name="userData"></param>
        /// <returns></returns>
        public string SaveResource(string isoFileName, ResourceIndex resourceInfo, OnResourceProgress onProgress, object userData = null)
        {
            return null;
        }

        /// <summary>
        /// 保存文件描述
        /// </summary>
        /// <param name="resourceIndex"></param>
        /// <param name="descriptorContent"></param>
        public void SaveResourceDescriptor(ResourceIndex resourceIndex, string descriptorContent)
        {
        }

        /// <summary>
        /// 保存资源索引信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="resourceInfo"></param>
        public void SaveResourceIndexInfo(string id, ResourceIndex resourceInfo)
        {
        }
        /// <summary>
        /// 检查是否存在此资源
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ResourceExists(string id)
        {
            return true;
        }

        public bool ResourceExist()
        {
            return true;
        }
        /// <summary>
        /// 删除资源
        /// </summary>
        /// <param name="id"></param>
        public void DeleteResource(string id)
        {
        }

        /// <summary>
        /// 获取资源目录树
        /// </summary>
        /// <param name="name">目录树类型名称如：目录0,知识树1</param>
        /// <returns></returns>
        public string GetResourceTree(string name)
        {
            return null;
        }

        /// <summary>
        /// 保存资源树
        /// </summary>
        /// <param name="name">目录树类型名称如：目录0,知识树1</param>
        /// <param name="treeJson">树节点 如：目录0,知识树1</param>
        public string SaveResourceTree(string name, string treeJson)
        {
            return null;
        }

        /// <summary>
        /// 删除资源树
        /// </summary>
        /// <param name="name">目录树类型名称如：目录0,知识树1</param>
        public void DeleteResourceTree(string name)
        {
        }

        /// <summary>
        /// 获取资源池统计信息
        /// </summary>
        public Dictionary<string, int> GetBooksResourceStatistics()
        {
            return null;
        }

        /// <summary>
        /// 获取书籍指定目录资源统计信息
        /// </summary>
        /// <param name="bookCode"></param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, int>> GetBookDirectoryResourceStatistics(string bookCode)
        {
            return null;
        }

        /// <summary>
        /// 资源是否已经下载
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsResourceDownloaded(string id)
        {
            // An ID counts as downloaded only when one of the two caches lists it and its
            // ResourceFile exists on disk. Both caches are queried again on every call, including
            // once per entry from FixResourceInfo. Any exception is logged and yields false.
            try
            {
                Dictionary<string, ResourceIndex> downloadedIDList = GetDownloadedResIDList();
                if (downloadedIDList.ContainsKey(id))
                {
                    string resourceFile = downloadedIDList[id].ResourceFile;
                    if (System.IO.File.Exists(resourceFile))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log.Error(e.StackTrace, e);
            }
            return false;
        }
        #endregion

        private void InitResourceQualificationTable()
        {
            // Each key is a field path with the value 1. Hashtable.Add throws on a repeated key,
            // so every name here must be unique.
            resourceQualificationTable = new Hashtable();
            resourceQualificationTable.Add("md5", 1);
            resourceQualificationTable.Add("length", 1);
            resourceQualificationTable.Add("filemeta.category", 1);
            resourceQualificationTable.Add("filemeta.book.category", 1);
            resourceQualificationTable.Add("filemeta.book.publisher", 1);
            resourceQualificationTable.Add("filemeta.book.code", 1);
            resourceQualificationTable.Add("filemeta.book.title", 1);

            resourceQualificationTable.Add("filemeta.book.grade", 1);
            resourceQualificationTable.Add("filemeta.book.tchid", 1);
            resourceQualificationTable.Add("filemeta.book.volumn", 1);
            resourceQualificationTable.Add("filemeta.book.id", 1);
            resourceQualificationTable.Add("filemeta.book.subject", 1);

            resourceQualificationTable.Add("filemeta.code", 1);
            resourceQualificationTable.Add("filemeta.usage", 1);
            resourceQualificationTable.Add("filemeta.title", 1);
            resourceQualificationTable.Add("filemeta.resourcetype", 1);
            resourceQualificationTable.Add("filemeta.lastmodified", 1);

            resourceQualificationTable.Add("filemeta.resourcefile", 1);
            resourceQualificationTable.Add("filemeta.author", 1);
            resourceQualificationTable.Add("filemeta.packagecode", 1);
            resourceQualificationTable.Add("filemeta.createtime", 1);
            resourceQualificationTable.Add("filemeta.course", 1);

            resourceQualificationTable.Add("filemeta.version", 1);
            resourceQualificationTable.Add("filemeta.id", 1);
            resourceQualificationTable.Add("filemeta.description", 1);
            resourceQualificationTable.Add("filemeta.keywords", 1);
            resourceQualificationTable.Add("filemeta.unit", 1);

            resourceQualificationTable.Add("filemeta.status", 1);
            resourceQualificationTable.Add("filemeta.uploadtime", 1);
            resourceQualificationTable.Add("filemeta.belongtodirectory", 1);
            resourceQualificationTable.Add("filemeta.localname", 1);
            resourceQualificationTable.Add("previewfile", 1);
        }
        private void FixResourceInfo(List<ResourceIndex> listResource, ResourceCategory category)
        {
            if (listResource == null)
                return;
            foreach (ResourceIndex indexInfo in listResource)
            {
                FixResourceInfo(indexInfo, category);
            }
        }
        private void FixResourceInfo(ResourceIndex indexInfo, ResourceCategory category)
        {
            if (indexInfo == null)
                return;

            // AutoFixInfor runs on every non-null entry, whether or not it was downloaded.
            indexInfo.AutoFixInfor(category);
            // The update check runs only for entries with a remote LastModified that are also
            // downloaded. It reads the local index from the category cache alone.
            if (!string.IsNullOrEmpty(indexInfo.LastModified) && IsResourceDownloaded(indexInfo.ID))
            {
                ResourceIndex localIndex = resourceCache.GetResourceIndex(indexInfo.ID);
                // No local index means no flag is set.
                if (localIndex == null)
                    return;
                // A local copy with no timestamp is treated as out of date.
                if (string.IsNullOrEmpty(localIndex.LastModified))
                {
                    indexInfo.ViewData["updated"] = true;
                    return;
                }
                DateTime dtNet, dtLocal;
                // An unparsable remote timestamp sets no flag. An unparsable local one marks the
                // entry updated.
                if (DateTime.TryParse(indexInfo.LastModified, out dtNet))
                {
                    if (DateTime.TryParse(localIndex.LastModified, out dtLocal))
                    {
                        if (dtNet > dtLocal)
                        {
                            indexInfo.ViewData["updated"] = true;
                            return;
                        }
                        // With equal or older remote time, differing checksums still mark an
                        // update, but only when both sides carry one. Non-string checksum values
                        // both become null through "as string" and so compare as equal.
                        if (localIndex.ViewData.ContainsKey("checksum") && indexInfo.ViewData.ContainsKey("checksum")
                            && indexInfo.ViewData["checksum"] as string != localIndex.ViewData["checksum"] as string)
                        {
                            indexInfo.ViewData["updated"] = true;
                        }
                    }
                    else
                    {
                        indexInfo.ViewData["updated"] = true;
                    }
                }
            }
        }

        private Dictionary<string, ResourceIndex> GetDownloadedResIDList()
        {
            int count = 0;
            downloadedResList = new Dictionary<string, ResourceIndex>();
            // count is passed by reference only because the query requires it; the totals it
            // receives are not used.
            List<ResourceIndex> list = resourceCache.QueryResourceList(new ResourceQueryParams(), ref count, -1, 20);
            foreach (var item in list)
            {
                // Entries from the category cache are added first, so they win over duplicates
                // from the EBook cache below.
                if (!downloadedResList.ContainsKey(item.ID))
                {
                    lock (downloadedResList)
                    {
                        downloadedResList.Add(item.ID, item);
                    }
                }
            }

            // A second cache over the same folder and database file with category EBook. Its
            // entries fill in IDs the first cache lacked.
            RemoteResourceCache temp_resourceCache = new RemoteResourceCache(ResourceCategory.EBook, cacheLocation, resDbFile);
            {
                List<ResourceIndex> list1 = temp_resourceCache.QueryResourceList(new ResourceQueryParams(), ref count, -1, 20);
                foreach (var item in list1)
                {
                    if (!downloadedResList.ContainsKey(item.ID))
                    {
                        lock (downloadedResList)
                        {
                            downloadedResList.Add(item.ID, item);
                        }
                    }
                }
            }

            return downloadedResList;
        }
    }
}
