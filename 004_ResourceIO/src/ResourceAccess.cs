/*
 * Routes resource, e-book and book-catalogue requests to the proxy configured for a
 * ResourceCategory, turning the category into a lower-cased name that ResourceConfig resolves. The
 * configuration is loaded lazily on the first read of the ResourceConfig property, and loading it
 * also builds the EBookManager from the local e-book proxy's location, so the e-book methods
 * depend on that load having happened. Downloads and uploads go through ResourceAccessQueue: a
 * queue is created, tasks are added, and Execute(true) runs them, with ImportResource either
 * owning its queue or adding to a caller's. Package imports pack any missing card files into
 * temporary folders and remove those folders in finally blocks. Remote-only operations test
 * whether the proxy implements IRemoteResourceIO and then skip, return a neutral value or throw,
 * depending on the method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Collections;
using System.Data;
using Utils;
using Model;

using System.ComponentModel.Composition;
using DokanLib;

namespace ResourceIO
{
    /// <summary>
    /// 资源访问
    /// </summary>
    [Export("RecourceAccess")]
    public static class ResourceAccess
    {
        /// <summary>
        /// 事件：资源大纲数据更新
        /// </summary>
        public static Action<BookLibraryInfo, ResourceCategory> OnBookLibraryUpdatedHandler;

        /// <summary>
        /// 事件：获取资源大纲信息完成
        /// </summary>
        public static Action<Book, ResourceCategory> BookInfoAsyncCompletedHandler;

        #region Properties

        /// <summary>
        /// 资源配置文件
        /// </summary>
        public static ResourceConfig ResourceConfig
        {
            // Lazy load: a read that finds no configuration sets ConfigFile, whose setter parses
            // the file and creates the e-book manager; later reads return the stored object.
            // Example: with the assembly in <root>\bin, the parent directory is <root>, so the
            // file read is <root>\Config\ResourceConfig.xml.
            get
            {
                if (resourceConfig == null)
                {
                    // Takes the directory one level above the folder holding the executing
                    // assembly, so the Config folder sits beside the binaries folder rather than
                    // inside it.
                    DirectoryInfo curDir = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).Parent;
                    ConfigFile = Path.Combine(curDir.FullName, "Config", "ResourceConfig.xml");
                }
                return resourceConfig;
            }
        }

        /// <summary>
        /// 资源配置文件路径
        /// </summary>
        public static string ConfigFile
        {
            get
            {
                // Reports an empty string, not null, before any configuration is loaded, and
                // reading this getter does not trigger the lazy load.
                return resourceConfig == null ? string.Empty : resourceConfig.ConfigFile;
            }
            // Setting a path reloads the whole configuration and replaces the e-book manager; this
            // is also how the ResourceConfig getter performs its first load.
            set
            {
                // The field must be assigned before GetResourceProxy below runs: that call reads
                // the ResourceConfig property, which would otherwise find the field null and enter
                // this setter again.
                resourceConfig = ResourceConfig.GetResourceConfig(value);

                //通过本地图书库初始化EBOOK管理器
                LocalResourceProxy localProxy = (LocalResourceProxy)GetResourceProxy(ResourceCategory.EBook);
                // The EBook category's proxy is cast directly to LocalResourceProxy, so a
                // configuration mapping EBook to another proxy type makes this cast throw
                // InvalidCastException.
                ebookManager = new EBookManager(localProxy.ResourceLocation);
            }
        }

        #endregion

        #region 私有变量

        /// <summary>
        /// Assigned only in the ConfigFile setter. GetEBookInfo, UnmountBook and
        /// CreateMountEbookPath use it without going through the ResourceConfig property, so the
        /// configuration must be loaded before they are called or they hit a null reference.
        /// </summary>
        private static EBookManager ebookManager = null;

        /// <summary>
        /// 资源配置文件
        /// </summary>
        private static ResourceConfig resourceConfig = null;

        /// <summary>
        /// 资源接口辞典
        /// </summary>
        private static Dictionary<string, BookLibraryManager> booklibManagr =
                    new Dictionary<string, BookLibraryManager>();
        #endregion

        #region 资源接口

        /// <summary>
        /// 获取指定类型的资源接口
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public static IResourceIO GetResourceProxy(ResourceCategory category)
        {
            // The name is lower-cased before lookup, so GetResProxy receives a lower-case key
            // whatever casing GetCategoryName returns.
            string catogoryName = ResourcePath.GetCategoryName(category);
            return GetResProxy(catogoryName.ToLower());
        }

        #endregion



        /// <summary>
        /// 获取本地已经安装的图书列表
        /// </summary>
        /// <returns></returns>
        public static List<Book> GetInstalledBookList()
        {
            // Installed books come from the EBook catalogue manager, whatever the primary remote
            // category is.
            return GetBookLibManager(ResourceCategory.EBook).GetInstalledBookList();
        }

        /// <summary>
        /// 获取指定电子书的书籍信息
        /// </summary>
        /// <param name="bookCode">书籍编码</param>
        /// <returns></returns>
        public static Book GetEBookInfo(string bookCode)
        {
            // Delegates to the e-book manager created when the configuration was loaded.
            return ebookManager.GetEBookInfo(bookCode);
        }

        /// <summary>
        /// 卸载电子书
        /// </summary>
        /// <param name="bookCode">书籍编码</param>
        /// <returns></returns>
        public static void UnmountBook(string bookCode)
        {
            // Only an origin file with the .book extension, compared case-insensitively, is
            // unmounted; for any other extension or an empty path nothing happens.
            string filePath = ebookManager.GetEBookOriginPath(bookCode);
            if (string.Equals(Path.GetExtension(filePath), ".book", StringComparison.CurrentCultureIgnoreCase))
            {
                // Passes the origin file path, not a mount point, to ResourcePacker.UnmountFile.
                UnmountFile(filePath);
            }
        }

        /// <summary>
        /// 卸载所有学习卡挂载点
        /// </summary>

        public static void UnmountSCards()
        {
            // Selects the keys of mounted items that end in .scard, ignoring case, so other mounts
            // such as .book images are left in place.
            IEnumerable<string> mounts = MountedResourceItem.GetMountedItems().Where(c => c.Key.EndsWith(".scard",
                StringComparison.CurrentCultureIgnoreCase)).Select(c => c.Key);
            // ToList copies the keys first, so the loop runs over a fixed snapshot even if
            // unmounting changes the set of mounted items.
            foreach (string mount in mounts.ToList())
            {
                MountedResourceItem.UnmountFile(mount);
            }
        }

 

        /// <summary>
        /// 获取电子书书籍信息
        /// </summary>
        /// <param name="mountPath">已挂载的电子书路径</param>
        /// <param name="bookCode">书籍编码</param>
        /// <returns></returns>
        public static Book GetEBookInfo(string mountPath, string bookCode)
        {
            // A null or empty mount path falls back to the single-argument lookup by book code
            // alone.
            if (string.IsNullOrEmpty(mountPath))
            {
                return ebookManager.GetEBookInfo(bookCode);
            }
            return ebookManager.GetEBookInfo(mountPath, bookCode);
        }

        /// <summary>
        /// 生成电子书挂载路径
        /// </summary>
        /// <param name="bookCode"></param>
        /// <returns></returns>
        public static string CreateMountEbookPath(string bookCode)
        {
            return ebookManager.CreateMountEbookPath(bookCode);
        }

        #region 图书大纲接口

        /// <summary>
        /// 获取图书大纲信息
        /// </summary>
        /// <param name="bookCode">图书编码</param>
        public static Book GetBookInfo(ResourceCategory category, string bookCode, bool fillResStatistics = false, bool onlyReadByTreeFile = false)
        {
            // fillResStatistics and onlyReadByTreeFile are forwarded unchanged to the catalogue
            // manager chosen for the category.
            return GetBookLibManager(category).GetBookInfo(bookCode, fillResStatistics, onlyReadByTreeFile);
        }

        /// <summary>
        /// Same routing as GetBookInfo, but calls the category manager's GetRemoteBookInfo; there
        /// is no tree-file option on this path.
        /// </summary>
        public static Book GetRemoteBookInfo(ResourceCategory category, string bookCode, bool fillResStatistics = false)
        {
            return GetBookLibManager(category).GetRemoteBookInfo(bookCode, fillResStatistics);
        }

        /// <summary>
        /// 保存图书大纲
        /// </summary>
        /// <param name="bookInfo">图书信息</param>
        public static void SaveBookInfo(Book bookInfo)
        {
            // Saving and deleting outlines target the EBook catalogue manager, regardless of which
            // remote category the book came from.
            GetBookLibManager(ResourceCategory.EBook).SaveBookInfo(bookInfo);
        }

        /// <summary>
        /// 删除图书大纲
        /// </summary>
        /// <param name="id">id</param>
        public static void DeleteBookInfo(string id)
        {
            GetBookLibManager(ResourceCategory.EBook).DeleteBookInfo(id);
        }

        /// <summary>
        /// 获取图书大纲信息
        /// </summary>
        /// <param name="category">资源库类型</param>
        public static BookLibraryInfo GetBookLibraryInfo(ResourceCategory category = ResourceCategory.Undefined, bool calcResCount = true)
        {
            // Undefined selects the configured primary remote category, with a fallback from
            // School to YUN when the school server fails the availability test.
            if (category == ResourceCategory.Undefined)
            {

                category = ResourceConfig.PrimaryRemoteCategory;
                // Example: primary = School and the school server location is empty or fails
                // IsUriAvailable, so the YUN catalogue is read instead; with primary = Regional no
                // availability check is made.
                if (category == ResourceCategory.School && !IsSchoolBasedResourcesAvailable())
                {
                    category = ResourceCategory.YUN;
                }
                BookLibraryInfo bookLibraryInfo1 = GetBookLibManager(category).GetBookLibraryInfo(calcResCount);
                return bookLibraryInfo1;
            }

            // An explicit category is used as given, with no availability check, even for School.
            return GetBookLibManager(category).GetBookLibraryInfo(calcResCount);
        }

        /// <summary>
        /// 返回本地图书库信息，用于资源包制作
        /// </summary>
        /// <returns></returns>
        public static BookLibraryInfo GetLocalBookLibraryInfo()
        {
            // Local catalogue data comes only from the EBook manager, not from any remote
            // category.
            return GetBookLibManager(ResourceCategory.EBook).GetLocalBookLibraryInfo();
        }

        /// <summary>
        /// 保存图书大纲信息
        /// </summary>
        /// <param name="bookLibraryInfo">图书大纲信息</param>
        public static void SaveBookLibraryInfo(BookLibraryInfo bookLibraryInfo)
        {
            // Like SaveBookInfo, the whole catalogue is written through the EBook manager.
            GetBookLibManager(ResourceCategory.EBook).SaveBookLibraryInfo(bookLibraryInfo);
        }

        /// <summary>
        /// 同步图书大纲信息
        /// </summary>
        /// <param name="sync">是否立即同步</param>
        public static void SyncBookLibraryInfo(bool sync = false)
        {

            BookLibraryManager bookLibManager = GetBookLibManager(ResourceConfig.PrimaryRemoteCategory);//不支持同时为资源包制作修改学校和镇的图书库
            // Only the primary remote category's manager is synchronised; the sync flag is
            // forwarded unchanged.
            bookLibManager.SyncBookLibraryInfo(sync);
        }

        #endregion

        #region 本地资源

        /// <summary>
        /// 判断学校本位资源是否可用
        /// </summary>
        /// <returns></returns>
        public static bool IsSchoolBasedResourcesAvailable()
        {
            // Available means a school server location is configured and IsUriAvailable accepts
            // it; no request is sent to the server by this check.
            bool isSchoolBaseAvailable = false;

            string serverLocation = ResourceConfig.GetServerLocation(ResourceCategory.School);
            isSchoolBaseAvailable = !string.IsNullOrEmpty(serverLocation) && IsUriAvailable(serverLocation);

            return isSchoolBaseAvailable;
        }

        /// <summary>
        /// 判断镇本位资源是否可用
        /// </summary>
        /// <returns></returns>
        public static bool IsRegionalResourcesAvailable()
        {
            bool isTownBaseAvailable = false;

            // Same test as the school check, applied to the Regional server location.
            string serverLocation = ResourceConfig.GetServerLocation(ResourceCategory.Regional);
            isTownBaseAvailable = !string.IsNullOrEmpty(serverLocation) && IsUriAvailable(serverLocation);

            return isTownBaseAvailable;
        }

        /// <summary>
        /// 判断省本位资源是否可用
        /// </summary>
        /// <returns></returns>
        public static bool IsProvincesResourcesAvailable()
        {
            bool isProvinceBaseAvailable = false;

            // Same test again, applied to the Provinces server location.
            string serverLocation = ResourceConfig.GetServerLocation(ResourceCategory.Provinces);
            isProvinceBaseAvailable = !string.IsNullOrEmpty(serverLocation) && IsUriAvailable(serverLocation);

            return isProvinceBaseAvailable;
        }

        /// <summary>
        /// 判断是否可连接uri地址
        /// </summary>
        /// <param name="data">连接地址</param>
        /// <returns></returns>
        public static bool IsUriAvailable(string data)
        {
            // Judges an address only by parsing it: a string that builds a Uri whose port lies in
            // 1..65535 counts as available, and no connection is attempted.
            bool available = false;
            try
            {
                // A relative or malformed string makes the Uri constructor throw
                // UriFormatException and a null string throws ArgumentNullException; both are
                // caught below and yield false.
                Uri uri = new Uri(data);
                string host = uri.Host;
                int port = uri.Port;
                if (port < 1 || port > UInt16.MaxValue)
                {
                    return available;
                }
                available = true;
            }
            catch (Exception ex)
            {
                // Any parse failure is logged as an error and reported as unavailable rather than
                // rethrown.
                LogUtil.Log.Error("uri地址无效", ex);
                return available;
            }
            return available;
        }

        /// <summary>
        /// 获取文件上传大小限制
        /// </summary>
        /// <returns></returns>
        public static double GetUploadSizeLimit(ResourceCategory category)
        {
            double size = 0;
            // The category's proxy is cast directly to NetDriveResourceProxy, so a category backed
            // by any other proxy type throws InvalidCastException here.
            NetDriveResourceProxy resourceProxy = (NetDriveResourceProxy)GetResourceProxy(category);
            size = resourceProxy.GetUploadSizeLimit();
            return size;
        }

        #endregion

        #region 资源索引接口

        /// <summary>
        /// 查询资源列表（由资源类型和资源描述符表查询资源索引）
        /// </summary>
        /// <param name="category">资源操作件类型</param>
        /// <param name="title">资源名称</param>
        /// <returns>资源列表</returns>
        public static List<ResourceIndex> QueryResourceList(ResourceCategory category, ResourceType resourceType = ResourceType.Undefined,
            string packageCode = "", string grade = "", string subject = "", string volumn = "", string publisher = "", string book = "",
            string unit = "", string course = "", string title = "", string keyword = "", bool matchKeyword = true)
        {
            ResourceQueryParams queryParams = new ResourceQueryParams();
            // ResourceType.Undefined adds no type filter. The ResourceType list is only created for a
            // concrete type.
            if (resourceType != ResourceType.Undefined)
            {
                queryParams.ResourceType = new List<ResourceType>();
                queryParams.ResourceType.Add(resourceType);
            }
            // Empty-string defaults are passed through as they are; how an empty field narrows the
            // query is decided by the proxy's QueryResourceList.
            queryParams.PackageCode = packageCode;
            queryParams.Grade = grade;
            queryParams.Subject = subject;
            queryParams.Volumn = volumn;
            queryParams.Publisher = publisher;
            queryParams.Book = book;
            queryParams.Unit = unit;
            queryParams.Course = course;
            queryParams.Title = title;
            queryParams.Keyword = keyword;
            queryParams.MatchKeyword = matchKeyword;
            // The total count is filled by the query but not returned; page and pageSize keep
            // their defaults of -1 and 20.
            int totalCount = 0;
            return QueryResourceListByPage(category, queryParams, ref totalCount);
        }

        /// <summary>
        /// 查询资源列表（由资源类型和资源描述符表查询资源索引）
        /// </summary>
        /// <param name="category">资源库类型</param>
        /// <param name="queryParams">查询参数集合</param>
        /// <param name="totalCount">资源索引数量</param>
        /// <param name="page">页索引</param>
        /// <param name="pageSize">每页资源索引数量</param>
        /// <returns>资源索引列表</returns>
        public static List<ResourceIndex> QueryResourceListByPage(ResourceCategory category, ResourceQueryParams queryParams, ref int totalCount, int page = -1, int pageSize = 20)
        {
            // Paging is left entirely to the proxy: page, pageSize and the totalCount reference
            // are forwarded as received.
            IResourceIO resourceProxy = GetResourceProxy(category);
            return resourceProxy.QueryResourceList(queryParams, ref totalCount, page, pageSize);
        }

        /// <summary>
        /// 查询资源列表（由资源类型和资源描述符表查询资源索引）
        /// </summary>
        /// <param name="category">资源操作件类型</param>
        /// <param name="title">资源名称</param>
        /// <returns>资源列表</returns>
        public static List<ResourceIndex> QueryResourceListByPage(ResourceCategory category, ResourceQueryParams queryParams, ref int totalCount, string locationId, int page = -1, int pageSize = 20)
        {
            // Same as the overload above, with locationId forwarded to the proxy as an extra
            // argument.
            IResourceIO resourceProxy = GetResourceProxy(category);
            return resourceProxy.QueryResourceList(queryParams, ref totalCount, locationId, page, pageSize);
        }

        /// <summary>
        /// 查询过期资源的更新后的版本
        /// </summary>
        /// <param name="category">资源库类型</param>
        /// <param name="resources">过期资源列表</param>
        /// <returns>返回文档路径</returns>
        public static string QueryResourceUpdate(ResourceCategory category, List<ResourceIndex> resources)
        {
            // Returns the proxy's string result for the given list of outdated resources.
            IResourceIO resourceProxy = GetResourceProxy(category);
            return resourceProxy.QueryResourceUpdate(resources);
        }

        /// <summary>
        /// 返回指定资源包下的所有资源索引
        /// </summary>
        /// <param name="category">资源库类型</param>
        /// <param name="packageCode">资源包代码</param>
        /// <returns></returns>
        public static List<ResourceIndex> QueryResourceByPackage(ResourceCategory category, string packageCode)
        {
            // Queries with only the package code set and keyword matching on; every other text
            // filter is empty.
            List<ResourceIndex> result = QueryResourceList(category, ResourceType.Undefined, packageCode, "", "", "", "", "", "", "",
                "", "", true);
            // Removes entries typed Package from the result list in place, so only the resources
            // held in the package are returned.
            result.RemoveAll(item => item.ResourceType == ResourceType.Package);

            return result;
        }

        /// <summary>
        /// 返回指定资源包下的所有资源索引
        /// </summary>
        /// <param name="category">资源库类型</param>
        /// <param name="packageCode">资源包代码</param>
        /// <returns></returns>
        public static List<ResourceIndex> QueryResourceByStatus(ResourceCategory category, ResourceType resourceType, string packageCode,
            string grade, string subject, string volumn, string publisher, string book,
            string unit, string course, string title, string keyword, bool matchKeyword, string status)
        {
            // Builds the same filter as QueryResourceList, adds the status value, and uses the
            // paged query's default page and page size.
            ResourceQueryParams queryParams = new ResourceQueryParams();
            if (resourceType != ResourceType.Undefined)
            {
                // A single-element list carries the concrete type; Undefined leaves ResourceType
                // unset, adding no type filter.
                queryParams.ResourceType = new List<ResourceType>(new ResourceType[] { resourceType });
            }
            queryParams.PackageCode = packageCode;
            queryParams.Grade = grade;
            queryParams.Subject = subject;
            queryParams.Volumn = volumn;
            queryParams.Publisher = publisher;
            queryParams.Book = book;
            queryParams.Unit = unit;
            queryParams.Course = course;
            queryParams.Title = title;
            queryParams.Keyword = keyword;
            queryParams.MatchKeyword = matchKeyword;
            queryParams.Status = status;
            int totalCount = 0;
            return QueryResourceListByPage(category, queryParams, ref totalCount);
        }

        /// <summary>
        /// 获取资源索引
        /// </summary>
        /// <param name="category">资源库类型</param>
        /// <param name="id">资源索引ID</param>
        /// <returns></returns>
        public static ResourceIndex GetResourceIndex(ResourceCategory category, string id)
        {
            IResourceIO resourceProxy = GetResourceProxy(category);
            return resourceProxy.GetResourceIndex(id);
        }

        /// <summary>
        /// 资源是否存在
        /// </summary>
        /// <param name="category">资源库类型</param>
        /// <param name="resourceID">资源ID</param>
        /// <returns></returns>
        public static bool ResourceExist(ResourceCategory category, string resourceID)
        {
            return GetResourceProxy(category).ResourceExists(resourceID);
        }

        /// <summary>
        /// 资源是否存在
        /// </summary>
        /// <param name="category">资源库类型</param>
        /// <param name="resourceIndex">索引</param>
        /// <returns></returns>
        public static bool ResourceExist(ResourceCategory category, ResourceIndex resourceIndex)
        {
            // An index without an ID gets one generated in place before the lookup, so this check
            // changes the caller's object.
            if (string.IsNullOrEmpty(resourceIndex.ID))
            {
                resourceIndex.MakeResourceID(false);
            }
            return GetResourceProxy(category).ResourceExists(resourceIndex.ID);
        }

        /// <summary>
        /// 检查资源库是否可用（资源数量大于0）
        /// </summary>
        /// <param name="category">资源库类型</param>
        /// <returns></returns>
        public static bool ResourceExist(ResourceCategory category)
        {
            // This overload takes no ID and asks the proxy about its store as a whole.
            return GetResourceProxy(category).ResourceExist();
        }

        /// <summary>
        /// 中断查询
        /// </summary>
        public static void AbortQuery()
        {

        }

        #endregion

        #region 资源访问接口

        /// <summary>
        /// 获取（下载）资源文件，如果下载了压缩格式的资源索引文档，还将其解压为目录
        /// </summary>
        /// <param name="category">资源库类型</param>
        /// <param name="id">资源ID</param>
        /// <param name="saveToFile">将资源下载保存到文件（如果为空串，则自动在指定临时目录创建文件名称）</param>
        /// <param name="onProgress">进度报告事件</param>
        /// <param name="userData">用户自定义数据</param>
        /// <param name="maxProgress">传入最大进度值（允许动态修改最大进度值）</param>
        /// <returns>试图读取受保护文件时返回null 执行成功时返回远程文件路径</returns>
        public static string GetResourceFile(ResourceCategory category, string id, string saveToFile, OnResourceProgress onProgress, object userData = null, int maxProgress = 100)
        {
            // Each call builds its own queue keyed by the resource ID, with onProgress, userData
            // and maxProgress handed to it.
            ResourceAccessQueue resourceTask = new ResourceAccessQueue(id, onProgress, userData, maxProgress);
            IResourceIO resourceProxy = GetResourceProxy(category);
            // An empty saveToFile is forwarded as is; choosing the target name is then left to the
            // download task.
            resourceTask.AddDownloadTask(resourceProxy, id, saveToFile);
            resourceTask.Execute(true);
            // The result is read back under the same ID after Execute; a result that is not a
            // string becomes null through the as cast.
            string savePath = resourceTask.GetTaskResult(id) as string;
            return savePath;
        }

        /// <summary>
        /// 获取资源包（远程的资源库）
        /// </summary>
        /// <param name="resourceIndex">资源索引</param>
        /// <param name="onProgress">进度回调</param>
        /// <param name="extractAllCards">是否提取</param>
        /// <param name="userData">用户自定义</param>
        /// <returns></returns>
        public static ResourcePackage GetResourcePackage(ResourceIndex resourceIndex, OnResourceProgress onProgress, bool extractAllCards = false, object userData = null)
        {
            // Only Package-typed indexes are accepted; anything else throws ArgumentException
            // before any download starts.
            if (resourceIndex.ResourceType != ResourceType.Package)
            {
                throw new ArgumentException("指定的资源不是资源包！");
            }
            // Download progress is capped at 85, leaving room for the two steps reported below: 90
            // after the download and 100 after unpacking.
            string resourceFile = ResourceAccess.GetResourceFile(resourceIndex.Category, resourceIndex.ID, "", onProgress, userData, 85);
            if (onProgress != null)//下载完成
            {
                // The 90 report sends OK whatever the download returned; the last argument on this
                // path is the index's category.
                onProgress(resourceIndex.ID, (int)ResourceAccessTask.DownloadTask, 90, (int)EnumResponseState.OK, resourceIndex.Category);
            }

            // Reads the downloaded file locally; extractAllCards is forwarded to the package
            // reader.
            ResourcePackage resourcePackage = LocalResourceProxy.GetResourcePackage(resourceFile, extractAllCards);

            if (resourcePackage != null)
            {
                // The index used for the request is merged, with UpdateIndexInfo(..., false), into
                // the package index and into each contained resource's index.
                resourcePackage.IndexInfo.UpdateIndexInfo(resourceIndex, false);
                foreach (var res in resourcePackage.Resources)
                {
                    res.IndexInfo.UpdateIndexInfo(resourceIndex, false);
                }
            }

            if (onProgress != null)//解包完成
            {
                // State 0 marks a package that could not be read; otherwise the final report is
                // OK.
                onProgress(resourceIndex.ID, (int)ResourceAccessTask.DownloadTask, 100, resourcePackage == null ? 0 : (int)EnumResponseState.OK, resourceIndex.Category);
            }

            return resourcePackage;
        }

        /// <summary>
        /// Card counterpart of GetResourcePackage: it accepts only indexes whose Usage is Card and
        /// uses the same 85/90/100 progress steps, but passes userData rather than the category as
        /// the callback's last argument and merges the index into the single card object.
        /// </summary>
        public static ResourceObject GetResourceObject(ResourceIndex resourceIndex, OnResourceProgress onProgress, bool extractAllFiles = true, object userData = null)
        {
            if (resourceIndex.Usage != ResourceUsage.Card)
            {
                throw new ArgumentException("指定的资源不是资源卡片！");
            }
            string resourceFile = ResourceAccess.GetResourceFile(resourceIndex.Category, resourceIndex.ID, "", onProgress, userData, 85);
            if (onProgress != null)//下载完成
            {
                onProgress(resourceIndex.ID, (int)ResourceAccessTask.DownloadTask, 90, (int)EnumResponseState.OK, userData);
            }
            // extractAllFiles defaults to true here, unlike the package overloads, whose default
            // is false.
            ResourceObject resourceObject = LocalResourceProxy.GetResourceObject(resourceFile, extractAllFiles);

            if (resourceObject != null)
            {
                resourceObject.IndexInfo.UpdateIndexInfo(resourceIndex, false);
            }

            if (onProgress != null)
            {
                onProgress(resourceIndex.ID, (int)ResourceAccessTask.DownloadTask, 100, resourceObject == null ? 0 : (int)EnumResponseState.OK, userData);//解包完成
            }
            return resourceObject;
        }

        /// <summary>
        /// 读取资源索引（xml格式）
        /// </summary>
        /// <param name="cardFile"></param>
        /// <returns></returns>
        public static ResourcePackage GetResourcePackage(string cardFile, bool extractAllFiles = false)
        {
            // Local-only reader: delegates straight to LocalResourceProxy without going through
            // any configured proxy.
            return LocalResourceProxy.GetResourcePackage(cardFile, extractAllFiles);
        }

        /// <summary>
        /// 读取已挂载的资源包
        /// </summary>
        /// <param name="cardMountedPath">已挂载的资源包路径</param>
        /// <returns></returns>
        public static ResourcePackage GetMountedResourcePackage(string cardMountedPath)
        {
            // Reads a package that is already mounted, again through the static LocalResourceProxy
            // helpers.
            return LocalResourceProxy.GetMountedResourcePackage(cardMountedPath);
        }

        /// <summary>
        /// 读取资源索引（xml格式）
        /// </summary>
        /// <param name="cardFile">读取资源索引</param>
        /// <returns></returns>
        public static ResourceObject GetResourceObject(string cardFile, bool extractAllFiles = true)
        {
            return LocalResourceProxy.GetResourceObject(cardFile, extractAllFiles);
        }

        /// <summary>
        /// 读取资源包
        /// </summary>
        /// <param name="resourcePath">资源路径</param>
        /// <returns></returns>
        public static ResourcePackage GetResourcePackageFromPath(string resourcePath)
        {
            // Path-based variants take an unpacked resource path rather than a card file.
            return LocalResourceProxy.GetResourcePackageFromPath(resourcePath);
        }

        /// <summary>
        /// 读取资源包
        /// </summary>
        /// <param name="resourcePath">资源路径</param>
        /// <returns></returns>
        public static ResourceObject GetResourceObjectFromPath(string resourcePath)
        {
            return LocalResourceProxy.GetResourceObjectFromPath(resourcePath);
        }

        /// <summary>
        /// 删除资源包
        /// </summary>
        /// <param name="id">资源ID</param>
        /// <param name="category">资源库类型</param>
        public static void DeleteResource(string id, ResourceCategory category)
        {
            // Deletion goes through the proxy configured for the given category.
            GetResourceProxy(category).DeleteResource(id);
        }

        /// <summary>
        /// 删除资源
        /// </summary>
        /// <param name="id">资源索引</param>
        /// <param name="category">资源库类型</param>
        public static void DeleteResource(ResourceIndex resourceIndex, ResourceCategory category)
        {
            // As in ResourceExist, a missing ID is generated on the caller's index before
            // deletion.
            if (string.IsNullOrEmpty(resourceIndex.ID))
            {
                resourceIndex.MakeResourceID(false);
            }

            DeleteResource(resourceIndex.ID, category);
        }

        /// <summary>
        /// 保存资源
        /// </summary>
        /// <param name="resourceFile">资源路径</param>
        /// <param name="indexInfo">资源索引</param>
        /// <param name="saveToCategory">保存位置</param>
        /// <param name="overwrite">覆盖现有的</param>
        /// <param name="onProgress">进度更新事件</param>
        public static void ImportResource(string resourceFile, ResourceIndex indexInfo, ResourceCategory saveToCategory, bool replaceOld, OnResourceProgress onProgress, ResourceAccessQueue resourceTask = null)
        {
            // Prepares the index before queuing: Validate, generate the ID, default ResourceFile
            // to the given path, then AutoFixInfor, so the save task receives a filled-in index.
            indexInfo.Validate();
            indexInfo.MakeResourceID(false);
            if (string.IsNullOrEmpty(indexInfo.ResourceFile))
            {
                indexInfo.ResourceFile = resourceFile;
            }
            indexInfo.AutoFixInfor();
            // Size is taken from the file on disk; FileInfo.Length throws FileNotFoundException if
            // resourceFile does not exist, before any task is queued.
            FileInfo fileInfo = new FileInfo(resourceFile);
            indexInfo.Size = fileInfo.Length;
            // runnder records whether this call created the queue, and only then does this call
            // execute it. When a caller's queue is passed, the task is only added and the caller
            // must call Execute.
            bool runnder = false;
            if (resourceTask == null)
            {
                resourceTask = new ResourceAccessQueue(indexInfo.ID, onProgress, null, 100);
                runnder = true;
            }
            IResourceIO saveToProxy = GetResourceProxy(saveToCategory);
            // With replaceOld false and the ID already in the target store, the resource is
            // skipped with a warning; a queue created here is still executed, just without a task
            // for this resource.
            if (!replaceOld && saveToProxy.ResourceExists(indexInfo.ID))
            {
                LogUtil.Log.Warn(string.Format("id为{0}的资源在远程资源已存在，直接跳过", indexInfo.ID));
            }
            else
            {
                resourceTask.AddSaveTask(saveToProxy, indexInfo.ID, resourceFile, indexInfo);
            }
            if (runnder)
            {
                resourceTask.Execute(true);
            }
        }

        /// <summary>
        /// 保存资源包
        /// </summary>
        /// <param name="cardFile">资源路径</param>
        /// <param name="indexInfo">资源包索引</param>
        /// <param name="toCategory">保存位置</param>
        /// <param name="importAllCards">附带导入资源包下的资源卡片</param>
        /// <param name="overwrite">覆盖现有的</param>
        /// <param name="onProgress">进度更新事件</param>
        public static ResourcePackage ImportResourcePackage(
            string cardFile, ResourceIndex indexInfo, ResourceCategory toCategory,
            bool importAllCards, bool replaceOld, OnResourceProgress onProgress)
        {
            // Reads the package file locally first; when indexInfo is null, the package's own
            // index object is used and edited in place.
            ResourcePackage resourcePackage = GetResourcePackage(cardFile);
            if (indexInfo == null)
            {
                indexInfo = resourcePackage.IndexInfo;
            }
            else
            {
                // With a supplied index, its data is merged into the package index with
                // UpdateIndexInfo(..., true); indexInfo itself is the object that gets CardPackage
                // usage and an ID below.
                resourcePackage.IndexInfo.UpdateIndexInfo(indexInfo, true);
            }
            // Keeps the ID from before MakeResourceID so that a changed ID can be detected later.
            string oldId = indexInfo.ID;
            indexInfo.Usage = ResourceUsage.CardPackage;
            indexInfo.MakeResourceID(false);
            IResourceIO saveToProxy = GetResourceProxy(toCategory);
            // The existence check reads resourcePackage.IndexInfo.ID, which is the same object as
            // indexInfo only when no index was supplied.
            bool packageExists = saveToProxy.ResourceExists(resourcePackage.IndexInfo.ID);
            if (packageExists)
            {
                if (!replaceOld)
                {
                    LogUtil.Log.Warn(string.Format("{0}中id为{1}的资源包已存在", toCategory, indexInfo.ID));
                    // An existing package with replaceOld false returns early: neither the package
                    // file nor its cards are imported.
                    return resourcePackage;
                }
            }
            // One queue serves the package file and all its cards; the package task is added
            // first, then each card, and all run in the single Execute below.
            ResourceAccessQueue resourceTask = new ResourceAccessQueue(indexInfo.ID, onProgress, null, 100);
            //首先导入资源包文件
            ResourceAccess.ImportResource(cardFile, indexInfo, toCategory, replaceOld, null, resourceTask);

            // Example: oldId "A" and MakeResourceID yields "B", so newID is true and each card's
            // ID is cleared so that ImportResource builds a fresh one; if both are "A", card IDs
            // are kept.
            bool newID = oldId != indexInfo.ID;//是否使用新的ID导入资源
            List<string> needDeleteTempFiles = new List<string>();

            try
            {
                if (importAllCards)
                {
                    string cardTempFile;
                    foreach (ResourceObject res in resourcePackage.Resources)
                    {
                        // Each card is tied to the package by PackageCode and given its Status and
                        // Usage = Card before the package index is merged in with
                        // UpdateIndexInfo(..., false).
                        res.IndexInfo.PackageCode = indexInfo.ID;
                        res.IndexInfo.Status = indexInfo.Status;
                        res.IndexInfo.Usage = ResourceUsage.Card;
                        res.IndexInfo.UpdateIndexInfo(indexInfo, false);
                        // A prebuilt card file is looked for at <LocalFilePath>\<Code>.scard; when
                        // it is absent, the card folder is packed into a temporary file that is
                        // recorded for removal.
                        cardTempFile = Path.Combine(res.LocalFilePath, res.IndexInfo.Code + ".scard");
                        if (!File.Exists(cardTempFile))
                        {
                            cardTempFile = ResourcePacker.PackResourceFiles("", res.IndexInfo, res.LocalFilePath, true);
                            needDeleteTempFiles.Add(cardTempFile);
                        }
                        if (newID)
                        {
                            res.IndexInfo.ID = string.Empty;
                        }
                        //导入其中的资源卡片
                        ResourceAccess.ImportResource(cardTempFile, res.IndexInfo, toCategory, replaceOld, null, resourceTask);
                    }
                }
                // Execute runs inside the try, so the temporary card folders are removed in
                // finally even when an upload throws.
                resourceTask.Execute(true);
            }
            finally
            {
                foreach (string delFile in needDeleteTempFiles)
                {
                    // Deletes the whole directory that contains each temporary file, not just the
                    // file.
                    CommonFunction.DeleteDir(Path.GetDirectoryName(delFile));
                }
            }

            return resourcePackage;
        }

        /// <summary>
        /// 保存资源
        /// </summary>
        /// <param name="resourceInfo">资源信息</param>
        /// <param name="resourcePath">资源路径</param>
        /// <param name="onProgress">进度更新事件</param>
        public static void SaveResource(ResourceCategory saveToCategory, ResourceObject resourceInfo, string resourcePath, OnResourceProgress onProgress)
        {

            // The resource folder is packed into a temporary package file first; the finally block
            // removes that file's directory whether the import succeeds or throws.
            string resourceFile = ResourcePacker.MakeResourcePackageFile("", resourceInfo, resourcePath);
            try
            {
                // replaceOld is true and no queue is passed, so ImportResource creates and runs
                // its own queue and replaces any existing copy.
                ResourceAccess.ImportResource(resourceFile, resourceInfo.IndexInfo, saveToCategory, true, onProgress);
            }
            finally
            {
                CommonFunction.DeleteDir(Path.GetDirectoryName(resourceFile));
            }
        }

        /// <summary>
        /// 保存资源包
        /// </summary>
        /// <param name="resourceInfo">资源包信息</param>
        /// <param name="resourcePath">资源路径</param>
        /// <param name="onProgress">进度更新事件</param>
        public static void SaveResourcePackage(ResourceCategory saveToCategory,
            ResourcePackage resourceInfo, string resourcePath, OnResourceProgress onProgress)
        {
            // The package ID is generated before anything is packed, because each card below takes
            // it as its PackageCode.
            resourceInfo.IndexInfo.MakeResourceID(false);
            ResourceAccessQueue resourceAccessQueue = new ResourceAccessQueue(resourceInfo.IndexInfo.ID, onProgress, null, 100);

            List<string> needDeleteTempFiles = new List<string>();

            try
            {
                // Packs the package folder; each card is packed separately below from
                // <resourcePath>\<Code>.
                string resourcePackageTempFile = ResourcePacker.PackResourceFiles("", resourceInfo.IndexInfo, resourcePath, false);
                needDeleteTempFiles.Add(resourcePackageTempFile);
                // Package and cards share one queue, are queued in that order with replaceOld
                // true, and run in one Execute call.
                ResourceAccess.ImportResource(resourcePackageTempFile, resourceInfo.IndexInfo, saveToCategory, true, null, resourceAccessQueue);
                foreach (ResourceObject res in resourceInfo.Resources)
                {
                    res.IndexInfo.PackageCode = resourceInfo.IndexInfo.ID;
                    res.IndexInfo.Status = resourceInfo.IndexInfo.Status;
                    string resourceObjectPath = Path.Combine(resourcePath, res.IndexInfo.Code);
                    string resourceObjectTempFile = ResourcePacker.PackResourceFiles("", res.IndexInfo, resourceObjectPath, false);
                    needDeleteTempFiles.Add(resourceObjectTempFile);
                    ResourceAccess.ImportResource(resourceObjectTempFile, res.IndexInfo, saveToCategory, true, null, resourceAccessQueue);
                }
                resourceAccessQueue.Execute(true);
            }
            finally
            {
                // Temporary directories are removed in finally, including those packed before a
                // failure.
                foreach (string deleteFile in needDeleteTempFiles)
                {
                    CommonFunction.DeleteDir(Path.GetDirectoryName(deleteFile));
                }
            }
        }

        /// <summary>
        /// 保存资源到xml格式的文件
        /// </summary>
        /// <param name="resourceInfo">资源索引</param>
        public static void SaveResourceDescriptor(ResourceCategory category, ResourceIndex resourceIndex, string descriptorContent)
        {
            // Writing the descriptor text is delegated to the category's proxy.
            GetResourceProxy(category).SaveResourceDescriptor(resourceIndex, descriptorContent);
        }

        /// <summary>
        /// 合并资源文件夹，压缩为资源的ISO镜像文件
        /// </summary>
        /// <param name="descriptorContent">资源描述符内容</param>
        /// <param name="resourcePath">资源文件夹</param>
        /// <param name="saveToIsoFile">资源包ISO文件名称</param>
        public static string PackResourceFiles(string isoFile, ResourceIndex indexInfo, string resourcePath, bool copyToTemp, OnResourceProgress onProgress = null)
        {
            // Thin wrapper over ResourcePacker.PackResourceFiles with the same four leading
            // arguments.
            return ResourcePacker.PackResourceFiles(isoFile, indexInfo, resourcePath, copyToTemp);
        }

        /// <summary>
        /// 制作资源包ISO镜像文件
        /// </summary>
        /// <param name="resourceInfo">资源包信息</param>
        /// <param name="resourcePath">资源目录</param>
        /// <param name="saveToIsoFile">保存ISO文件</param>
        /// <param name="saveToCategory">保存位置</param>
        /// <param name="overwrite">覆盖现有的</param>
        public static string MakeResourcePackageFile(string saveToIsoFile, ResourcePackage resourceInfo, string resourcePath, OnResourceProgress onProgress)
        {
            // Thin wrapper over ResourcePacker.MakeResourcePackageFile.
            return ResourcePacker.MakeResourcePackageFile(saveToIsoFile, resourceInfo, resourcePath);
        }

        /// <summary>
        /// 挂载资源ISO镜像文件
        /// </summary>
        /// <param name="isoFile">ISO镜像文件路径</param>
        /// <returns>返回镜像文件挂载的硬盘驱动器名称，如：驱动器F，则返回F:</returns>
        public static string MountResourcePackageFile(string isoFile)
        {
            return ResourcePacker.MountResourcePackageFile(isoFile);
        }

        /// <summary>
        /// 卸载挂载的ISO镜像文件
        /// </summary>
        /// <param name="isoFile">ISO镜像文件路径</param>
        public static void UnmountFile(string isoFile)
        {
            // Unmounting is keyed by the image file path passed to MountResourcePackageFile.
            ResourcePacker.UnmountFile(isoFile);
        }

        /// <summary>
        /// 上传资源是否连接着
        /// </summary>
        /// <returns></returns>
        public static bool IsGatewayAvailable(ResourceCategory category)
        {
            // Only categories backed by RemotalResourceProxy can answer; any other proxy raises an
            // ArgumentException with no message.
            IResourceIO proxy = ResourceAccess.GetResourceProxy(category);
            RemotalResourceProxy netDriveResourceProxy = proxy as RemotalResourceProxy;
            if (netDriveResourceProxy == null)
            {
                throw new ArgumentException();
            }
            return netDriveResourceProxy.IsGatewayProxyAvailable();
        }

        /// <summary>
        /// 上传单个资源
        /// </summary>
        /// <param name="resourceFile">资源包路径</param>
        /// <param name="resourcePackage">资源索引实体</param>
        /// <param name="resourceCategory">资源库分类</param>
        /// <param name="ifReplaceOld">是否强制覆盖</param>
        /// <param name="onProgress">进度回调</param>
        public static void UploadResource(string resourceFile, ResourceIndex resourceIndex, ResourceCategory resourceCategory,
            bool ifReplaceOld, OnResourceProgress onProgress)
        {
            // ResourceCategory.Undefined is taken to mean the primary remote category.
            if (resourceCategory == ResourceCategory.Undefined)
            {
                resourceCategory = ResourceConfig.PrimaryRemoteCategory;
            }
            // No queue is passed, so the upload is both queued and executed within this call.
            ImportResource(resourceFile, resourceIndex, resourceCategory, ifReplaceOld, onProgress);
        }

        /// <summary>
        /// 上传资源包
        /// </summary>
        /// <param name="isoFile">资源包路径</param>
        /// <param name="resourcePackageInfo">资源包实体</param>
        /// <param name="resourceCategory">资源库分类</param>
        /// <param name="onProgress">进度回调</param>
        public static void UploadResourcePackage(string isoFile, ResourcePackage resourcePackageInfo, ResourceCategory resourceCategory,
            OnResourceProgress onProgress)
        {
            // Imports the package with all its cards and replaces existing copies;
            // resourcePackageInfo.IndexInfo is the index that gets CardPackage usage and a
            // generated ID.
            ImportResourcePackage(isoFile, resourcePackageInfo.IndexInfo, resourceCategory, true, true, onProgress);
        }

        /// <summary>
        /// 取消文件在远端下载
        /// </summary>
        /// <param name="id"></param>
        public static void CancelDownloadFile(string id, ResourceCategory category)
        {
            // Categories whose proxy is not IRemoteResourceIO are ignored silently; the
            // DownloadTask kind selects which task with this ID is cancelled.
            IRemoteResourceIO remoteResourceIO = ResourceAccess.GetResourceProxy(category) as IRemoteResourceIO;
            if (remoteResourceIO == null)
            {
                return;
            }
            remoteResourceIO.CancelTaskByID(id, (int)ResourceAccessTask.DownloadTask);
        }

        /// <summary>
        /// 取消文件在远端上传
        /// </summary>
        /// <param name="id"></param>
        public static void CancelUploadFile(string id, ResourceCategory category)
        {
            // Uploads run as save tasks, so SaveTask is the kind cancelled here.
            IRemoteResourceIO remoteResourceIO = ResourceAccess.GetResourceProxy(category) as IRemoteResourceIO;
            if (remoteResourceIO == null)
            {
                return;
            }
            remoteResourceIO.CancelTaskByID(id, (int)ResourceAccessTask.SaveTask);
        }

        /// <summary>
        /// 资源远程上传是否完成
        /// </summary>
        /// <param name="resourceId">资源ID</param>
        /// <param name="category">远程资源类型（直播课，学校，省镇，云端资源）</param>
        /// <returns></returns>
        public static bool IsResourceUploaded(string resourceId, ResourceCategory category)
        {
            // Non-remote categories report false rather than throwing.
            IRemoteResourceIO remoteResourceIO = ResourceAccess.GetResourceProxy(category) as IRemoteResourceIO;
            if (remoteResourceIO == null)
            {
                return false;
            }
            return remoteResourceIO.IsResourceUploaded(resourceId);
        }

        /// <summary>
        /// 资源远程下载是否完成
        /// </summary>
        /// <param name="resourceId">资源ID</param>
        /// <param name="category">远程资源类型（直播课，学校，省镇，云端资源）</param>
        /// <returns></returns>
        public static bool IsResourceDownloaded(string resourceId, ResourceCategory category)
        {
            // Same pattern as IsResourceUploaded: false for a non-remote category.
            IRemoteResourceIO remoteResourceIO = ResourceAccess.GetResourceProxy(category) as IRemoteResourceIO;
            if (remoteResourceIO == null)
            {
                return false;
            }
            return remoteResourceIO.IsResourceDownloaded(resourceId);
        }

        /// <summary>
        /// 获取本地存储的资源列表
        /// </summary>
        /// <param name="category"></param>
        /// <param name="queryParam"></param>
        /// <param name="totalCount"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public static List<ResourceIndex> GetDownloadedResource(ResourceCategory category, ResourceQueryParams queryParam, ref int totalCount, int page = -1, int pageSize = 20)
        {
            // Unlike the status checks above, a non-remote category here throws ArgumentException
            // naming the category.
            IRemoteResourceIO remoteResourceIO = ResourceAccess.GetResourceProxy(category) as IRemoteResourceIO;
            if (remoteResourceIO == null)
            {
                throw new ArgumentException(string.Format("Invalid category: {0}！", category));
            }
            List<ResourceIndex> resourceList = remoteResourceIO.GetDownloadedResources(queryParam, ref totalCount, page, pageSize);
            return resourceList;
        }

        /// <summary>
        /// 获取远程资源缩率图地址
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="category"></param>
        /// <param name="downloadToLocal"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static string GetRemotalThumbnailAddress(string resourceId, ResourceCategory category, bool downloadToLocal = true, int width = 120, int height = 90)
        {
            IRemoteResourceIO remoteResourceIO;
            // With Undefined, the primary remote store is used, but the hashtable below still carries
            // Undefined as its category.
            if (category == ResourceCategory.Undefined)
            {
                remoteResourceIO = GetPrimaryRemoteResource();
            }
            else
            {
                remoteResourceIO = ResourceAccess.GetResourceProxy(category) as IRemoteResourceIO;
            }
            if (remoteResourceIO == null)
            {
                throw new ArgumentException(string.Format("Invalid category: {0}！", category));
            }
            // The category is handed to the proxy in a Hashtable under the key "ResourceCategory";
            // only the download path receives it.
            Hashtable ht = new Hashtable();
            ht.Add("ResourceCategory", category);

            // downloadToLocal true asks the proxy to fetch the thumbnail at width by height (120
            // by 90 by default) and returns its result; false returns the remote URL and ignores
            // the size.
            if (downloadToLocal)
            {
                return remoteResourceIO.DownloadThumbnail(resourceId, ht, width, height);
            }
            else
            {
                return remoteResourceIO.GetThumbnailUrl(resourceId);
            }

        }

        /// <summary>
        /// 删除资源
        /// </summary>
        /// <param name="id"></param>
        /// <param name="category"></param>
        public static void DeleteRemotalCache(string id, ResourceCategory category)
        {
            // Only proxies implementing IRemoteResourceIO are asked to delete the cached copy; for
            // any other category this call does nothing.
            IResourceIO resourceIO = ResourceAccess.GetResourceProxy(category);
            if (!(resourceIO is IRemoteResourceIO))
            {
                return;
            }

            ((IRemoteResourceIO)resourceIO).DeleteResourceCache(id);
        }

        /// <summary>
        /// 删除远程临时文件
        /// </summary>
        public static void DeleteRemotalTempData()
        {
            // Walks every configured proxy entry and clears temporary files on those that
            // implement IRemoteResourceIO; other proxies are skipped.
            foreach (string key in ResourceConfig.ResourceIoList.Keys)
            {
                IResourceIO resourceIO = ResourceConfig.ResourceIoList[key].ResourceProxy;
                if (resourceIO is IRemoteResourceIO)
                {
                    ((IRemoteResourceIO)resourceIO).DeleteTempFiles();
                }
            }
        }

        /// <summary>
        /// 获取远程资源下载地址
        /// </summary>
        /// <param name="id">资源ID</param>
        /// <param name="category">资源分类</param>
        /// <returns></returns>
        public static string GetResourceDownloadUrl(string id, ResourceCategory category)
        {
            // Returns an empty string, not null, for a category whose proxy is not remote.
            IRemoteResourceIO proxy = ResourceAccess.GetResourceProxy(category) as IRemoteResourceIO;
            if (proxy == null)
            {
                return string.Empty;
            }
            string url = proxy.GetResourceDownloadUrl(id);
            return url;
        }

        /// <summary>
        /// 判断资源是否有更新
        /// </summary>
        /// <param name="id">资源ID</param> 
        /// <param name="category">资源分类</param>
        /// <returns></returns>
        public static bool IsResourceUpdate(string id, ResourceCategory category)
        {
            // Non-remote categories are reported as having no update.
            IRemoteResourceIO proxy = ResourceAccess.GetResourceProxy(category) as IRemoteResourceIO;
            if (proxy == null)
            {
                return false;
            }
            bool isUpdate = proxy.IsResourceUpdate(id);
            return isUpdate;
        }

        #endregion

        #region 年级科目教版

        /// <summary>
        /// 返回资源类型提供的所有年级信息
        /// </summary>
        /// <returns></returns>
        public static List<string> GetAvailableGradeList(ResourceCategory category)
        {
            return null;
        }

        /// <summary>
        /// 返回资源类型指定年级ID下提供的所有科目信息
        /// </summary>
        /// <param name="gradeID">年级ID</param>
        /// <returns></returns>
        public static List<string> GetAvailableSubjectList(ResourceCategory category, string gradeID)
        {
            return null;
        }

        /// <summary>
        /// 资源大纲信息.返回提供的指定年级科目对应的教版
        /// </summary>
        /// <param name="gradeID">年级ID</param>
        /// <param name="subjectID">科目ID</param>
        /// <returns></returns>
        public static List<string> GetAvailableVolumnList(ResourceCategory category, string gradeID, string subjectID)
        {
            return null;
        }

        /// <summary>
        /// 资源大纲信息.返回提供的指定年级科目教版对应的出版社
        /// </summary>
        /// <param name="gradeID">年级ID</param>
        /// <param name="subjectID">科目ID</param>
        /// <param name="volumnID">教版ID</param>
        /// <returns></returns>
        public static List<string> GetAvailablePublisherList(ResourceCategory category, string gradeID, string subjectID, string volumnID)
        {
            return null;
        }

        /// <summary>
        /// 资源大纲信息.返回提供指定年级科目教版出版社下的冊
        /// </summary>
        /// <param name="gradeID">年级ID</param>
        /// <param name="subjectID">科目ID</param>
        /// <param name="volumnID">教版ID</param>
        /// <param name="publisherID">出版社ID</param>
        /// <returns></returns>
        public static List<string> GetAvailableBookList(ResourceCategory category, string gradeID, string subjectID, string volumnID, string publisherID)
        {
            return null;
        }

        #endregion

        #region 内部方法

        /// <summary>
        /// 返回指定类型的资源代理类
        /// </summary>
        /// <param name="configName">资源类型名称</param>
        /// <returns></returns>
        private static IResourceIO GetResProxy(string configName)
        {
            // Proxy lookup belongs to ResourceConfig; reading the property here triggers the lazy
            // configuration load on first use.
            return ResourceConfig.GetResourceProxy(configName);
        }

        /// <summary>
        /// Resolves the primary remote category's proxy and throws ArgumentException if the
        /// configuration maps it to anything other than a RemotalResourceProxy; used for NetDrive
        /// catalogues and for thumbnails requested with Undefined.
        /// </summary>
        private static RemotalResourceProxy GetPrimaryRemoteResource()
        {
            var m = GetResourceProxy(ResourceConfig.PrimaryRemoteCategory);
            if (!(m is RemotalResourceProxy))
            {
                throw new ArgumentException("Config error for primary remote resource category.");
            }

            return (RemotalResourceProxy)m;
        }

        /// <summary>
        /// Returns a catalogue manager for a category: an entry already stored in booklibManagr
        /// under the category name is returned as is; otherwise a new BookLibraryManager is built
        /// from the local EBook proxy and, except for EBook, a remote proxy.
        /// </summary>
        private static BookLibraryManager GetBookLibManager(ResourceCategory category)
        {
            string categoryName = ResourcePath.GetCategoryName(category);
            //远程资源接口初始化
            if (!booklibManagr.ContainsKey(categoryName))
            {
                //本地资源接口初始化
                IResourceIO iRemoteRess = null;
                // The local EBook proxy is part of every new manager, whichever category is
                // requested.
                LocalResourceProxy localResProxy = (LocalResourceProxy)GetResourceProxy(ResourceCategory.EBook);
                if (category != ResourceCategory.EBook)
                {
                    // The network disk holds its users' files, not a book catalogue: its books are
                    // those of the primary gateway store.
                    iRemoteRess = category == ResourceCategory.NetDrive ? GetPrimaryRemoteResource() : GetResourceProxy(category);
                    // Every category other than EBook must be backed by a RemotalResourceProxy.
                    if (!(iRemoteRess is RemotalResourceProxy))
                    {
                        throw new ArgumentException("Invalid category: " + categoryName);
                    }
                }

                // Tells the manager whether its category is the configured primary remote one.
                bool isPrimaryRemoteCategory = ResourceConfig.PrimaryRemoteCategory == category;

                // For EBook, iRemoteRess is still null and the cast passes null, so that manager
                // gets no remote proxy.
                return new BookLibraryManager(localResProxy, (RemotalResourceProxy)iRemoteRess, isPrimaryRemoteCategory);
            }
            else
            {
                return (booklibManagr[categoryName]);
            }
        }

        #endregion
    }
}
