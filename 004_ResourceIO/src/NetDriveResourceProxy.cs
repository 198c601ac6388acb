/*
 * Gives IResourceIO and IRemoteResourceIO access to a network-drive resource service over HTTP,
 * with a local RemoteResourceCache in front of it. Each server call is a form POST made by
 * sendRequst, whose "method" field names the operation, to a handler URL that
 * GetLocationHandlerUrl builds from the configured locations. JSON replies become ResourceIndex
 * objects through ParseResourceListJson, ParseResourceDetailJson and ParseResourceIndexJson.
 * Queries and index lookups read the cache first, or fall back to it when offline. GetResourceFile
 * downloads into a temporary file, stores it in the cache, splits card packages into single cards
 * and records the result in a lazily built map of downloaded resources. Running transfers sit in
 * per-ID dictionaries so CancelTaskByID can reach them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using Model;
using System.Web.Script.Serialization;
using System.Net;
using System.Text;
using GatewayProxy;
using System.Runtime.InteropServices;
using ResourceIO;
using Utils;

namespace ResourceIO
{
    /// <summary>
    /// 网盘资源访问服务代理
    /// </summary>
    public class NetDriveResourceProxy : IResourceIO, IRemoteResourceIO
    {
        /// <summary>
        /// Windows System Event Notification call that reports whether any network connection is
        /// alive. NetworkAvailable discards the connection-type flags it writes to the out
        /// parameter.
        /// </summary>
        [DllImport("sensapi.dll")]
        private extern static bool IsNetworkAlive(out int connectionDescription);
        public static bool NetworkAvailable
        {
            get
            {
                int conn = -1;
                return IsNetworkAlive(out conn);
            }
        }

        #region field
        /// <summary>
        /// Running download tasks keyed by resource ID, so CancelTaskByID can find them.
        /// GetResourceFile adds an entry just before a download starts and removes it in its
        /// finally block. A second download of the same ID replaces the earlier entry.
        /// </summary>
        private Dictionary<string, NetDownloadTask> downloadTaskList = new Dictionary<string, NetDownloadTask>();
        /// <summary>
        /// Running upload tasks keyed by resource ID. SaveResource adds an entry just before Run
        /// and removes it in a finally block, so an entry exists only while an upload is running.
        /// </summary>
        private Dictionary<string, NetUploadTask> uploadTaskList = new Dictionary<string, NetUploadTask>();

        /// <summary>
        /// Per-call handoff keyed by resource ID. GetResourceFile puts the caller's userData here
        /// so that the nested GetResourceIndex call can read a ResourceTaskItem from it. Both
        /// methods remove the key afterwards, so nothing is meant to stay here between calls.
        /// </summary>
        public Dictionary<string, object> UserData { get; set; }
        #endregion

        #region
        private UADControl control;
        private RemoteResourceCache resourceCache;
        private ResourceCategory category;
        /// <summary>
        /// Stays null until GetDownloadedResIDList first fills it. GetResourceFile and
        /// DeleteResource update it only once it exists, so an unbuilt map is later built fresh
        /// from the caches instead.
        /// </summary>
        private Dictionary<string, ResourceIndex> downloadedResList;
        private string resDbFile = string.Empty;
        private string cacheLocation = string.Empty;

        /// <summary>
        /// Set during type initialisation through the CloudServerNetDriveLocation getter, so the
        /// cloud handler URL is the default. Because the field is static, a new value given through
        /// CurrentServerLocation applies to every instance's later requests.
        /// </summary>
        private static string serverLocation = CloudServerNetDriveLocation;
        private static string schoolServerNetDriveLocation;
        /// <summary>
        /// 学校服务器网盘路径
        /// </summary>
        public static string SchoolServerNetDriveLocation
        {

            get
            {
                // The URL is resolved once and cached. An empty configured location leaves the
                // field empty, so the lookup runs again on the next read.
                if (string.IsNullOrEmpty(schoolServerNetDriveLocation))
                {
                    // 当前查询的用户为当前登录用户
                    string resKeys = string.Format("{0}{1}", ResourceCategory.School.ToString().ToLower(), ResourceCategory.NetDrive.ToString().ToLower());
                    // The configuration key is the two lower-cased category names joined with no
                    // separator, so School and NetDrive give "schoolnetdrive".
                    string resUrl = ResourceAccess.ResourceConfig.GetResourceLocation(resKeys);
                    schoolServerNetDriveLocation = GetLocationHandlerUrl(resUrl);
                }
                return schoolServerNetDriveLocation;
            }
        }

        private static string cloudServerNetDriveLocation;
        /// <summary>
        /// 云平台网盘路径
        /// </summary>
        public static string CloudServerNetDriveLocation
        {

            get
            {
                if (string.IsNullOrEmpty(cloudServerNetDriveLocation))
                {
                    // The cloud key is only the lower-cased NetDrive category name, "netdrive". It
                    // is turned into a handler URL in the same way as the school location.
                    string resKeys = string.Format("{0}", ResourceCategory.NetDrive.ToString().ToLower());
                    string resUrl = ResourceAccess.ResourceConfig.GetResourceLocation(resKeys);
                    cloudServerNetDriveLocation = GetLocationHandlerUrl(resUrl);
                }
                return cloudServerNetDriveLocation;
            }
        }

        public static string CurrentUserName
        {
            get; set;
        }

        /// <summary>
        /// 当前服务器地址
        /// </summary>
        public static string CurrentServerLocation
        {
            set
            {
                // The new value applies to all proxies at once because the field is static. A
                // proxy built earlier keeps, in its UAD control, the value it copied in its
                // constructor.
                serverLocation = value;
            }
            get
            {
                // An empty value falls back to the cloud handler URL, so this getter never returns
                // empty unless the cloud location is also unset.
                if (string.IsNullOrEmpty(serverLocation))
                {
                    serverLocation = CloudServerNetDriveLocation;
                }

                return serverLocation;
            }
        }

        static Converter<ResourceUsage, int> ag;

        public ResourceCategory Category
        {
            get
            {
                return this.category;
            }
            private set
            {
                category = value;
            }
        }
        #endregion

        #region

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="category">资源类别</param>
        /// <param name="cacheFolder">缓存目录</param>
        /// <param name="dbFile">缓存数据库文件</param>
        public NetDriveResourceProxy(ResourceCategory category, string cacheFolder, string dbFile)
        {
            // The UAD control takes the server location current at construction time. Later
            // changes through CurrentServerLocation do not reach it.
            control = new UADControl();
            control.ServiceUri = serverLocation;
            // The cache is bound to this proxy's category. GetDownloadedResources and
            // GetDownloadedResIDList also open a second cache on the same folder and database file
            // for the Remote category.
            resourceCache = new RemoteResourceCache(category, cacheFolder, dbFile);

            this.category = category;

            // The folder and database file are kept so that a Remote-category cache can be opened
            // over the same storage later.
            resDbFile = dbFile;
            cacheLocation = cacheFolder;

            UserData = new Dictionary<string, object>();
        }
        #endregion

        #region API
        /// <summary>
        /// 获取指定查询条件的资源列表
        /// </summary>
        /// <param name="queryParams">查询条件结构</param>
        /// <param name="totalCount">总记录数</param>
        /// <param name="locationId">资源位置Id：学校服务器Id，如果未指定该参数，则查询当前所在服务器的资源</param>
        /// <returns>结果资源列表</returns>
        public List<ResourceIndex> QueryResourceList(ResourceQueryParams queryParams, ref int totalCount, string locationId, int page = -1, int pageSize = 20)
        {
            // Returns null for any input. The overload without locationId is the one that queries
            // the server and the cache.
            return null;
        }

        public List<ResourceIndex> QueryResourceList(ResourceQueryParams queryParams, ref int totalCount, int page = -1, int pageSize = 20)
        {
            // A query whose user is the empty string returns an empty list without touching the
            // network or the cache. A null user does not match this test and goes on.
            if (queryParams.User == "")
            {
                return new List<ResourceIndex>();
            }

            // Offline, results come from the cache entry that SaveResourceListQuery stored after
            // an earlier online query with the same parameters, page and page size.
            if (!RemotalResourceProxy.NetworkAvailable)
            {
                LogUtil.Log.Info("QueryResourceList: 当前无网络连接");
                return this.resourceCache.GetResourceListQuery(queryParams, ref totalCount, page, pageSize);
            }
            // The request fields below are read by the server handler. Optional fields are sent
            // only when their query part is set, so the server applies its own defaults otherwise.
            NameValueCollection nvc = new NameValueCollection();
            nvc["method"] = "getnetdiskresources";
            nvc["username"] = queryParams.User;

            nvc["folder"] = queryParams.BelongToDirectory;

            if (queryParams.ExcludeFields.ResourceType != null)
            {
                // GetListQueryString yields bracketed text, and the Substring strips the brackets.
                // For example, excluded types with values 1 and 3 give "[1,3]" and then "1,3", and
                // an empty list gives "[]" and then "".
                nvc["elresourcetype"] = this.GetListQueryString(queryParams.ExcludeFields.ResourceType);
                nvc["elresourcetype"] = nvc["elresourcetype"].Substring(1, nvc["elresourcetype"].Length - 2);
            }

            if (queryParams.Keyword != "")
            {
                nvc["keyword"] = queryParams.Keyword;
                nvc["match"] = queryParams.MatchKeyword.ToString();
            }

            // A page below 1 means "everything": the default page -1 becomes page 1 with
            // int.MaxValue rows, so one request returns the whole result set.
            if (page < 1)
            {
                page = 1;
                pageSize = int.MaxValue;
            }

            // Only reached with a real page number. For example, page 2 with pageSize 0 is sent as
            // page 2 with 20 rows.
            if (pageSize < 1)
            {
                pageSize = 20;
            }

            nvc["page"] = page.ToString();
            nvc["rows"] = pageSize.ToString();

            if (queryParams.Usages != null && queryParams.Usages.Count > 0)
            {
                // Usages are sent as their integer enum values joined by commas, so usages with
                // values 2 and 5 become "2,5".
                List<int> iUsage = queryParams.Usages.ConvertAll<int>(delegate(ResourceUsage type)
                {
                    return (int)type;
                });

                string usages = string.Join(",", iUsage);

                nvc["usage"] = usages;
            }

            if (queryParams.OrderField != "")
            {
                // The sort field and direction are lower-cased before sending. The direction is
                // sent only when a sort field is given.
                nvc["sidx"] = queryParams.OrderField.ToLower();
                nvc["sord"] = queryParams.OrderBy.ToLower();
            }

            string strResult = "";
            // A failed POST returns null, unlike the offline path, which returns cached results.
            // Callers need to handle both null and an empty list.
            if (!sendRequst(nvc, ref strResult))
            {
                return null;
            }

            // totalCount changes only if the reply has a "records" key, so otherwise the caller's
            // value passes through unchanged.
            List<ResourceIndex> resourceList = ParseResourceListJson(ref strResult, ref totalCount);

            // The list is stored under the same query, page and page size, so an identical query
            // made offline later can be answered from the cache.
            this.resourceCache.SaveResourceListQuery(queryParams, totalCount, page, pageSize, resourceList);

            return resourceList;
        }

        /// <summary>
        /// 通过资源索引更新本地资源
        /// </summary>
        /// <param name="resources"></param>
        /// <returns></returns>
        public string QueryResourceUpdate(List<ResourceIndex> resources)
        {
            return string.Empty;
        }

        /// <summary>
        /// Builds bracketed, comma-separated text from a list using GetItemQueryString for each
        /// item. For example, the strings a and b give ["a","b"] with quotes, and an empty list
        /// gives "[]".
        /// </summary>
        private string GetListQueryString<T>(List<T> tList)
        {
            StringBuilder listQy = new StringBuilder("[");
            foreach (T t in tList)
            {
                listQy.Append(GetItemQueryString(t));
                listQy.Append(",");
            }

            // Each item was followed by a comma, so the last comma is removed. The check keeps the
            // opening bracket when there were no items.
            if (tList.Count > 0) listQy.Remove(listQy.Length - 1, 1);
            listQy.Append("]");

            return listQy.ToString();
        }

        /// <summary>
        /// Formats one value for GetListQueryString. Non-empty strings are quoted, enums become
        /// their integer value, and anything else uses ToString.
        /// </summary>
        private string GetItemQueryString<T>(T t)
        {
            string type = string.Empty;

            string str = t as string;
            // An empty string is not quoted. It falls through to ToString and adds nothing between
            // its commas.
            if (!String.IsNullOrEmpty(str))
            {
                type = string.Format("\"{0}\"", str);
                return type;
            }

            Enum e = t as Enum;
            if (e != null)
            {
                // Convert.ToInt32 gives the enum's underlying number rather than its name,
                // matching the integer form used for the usage field.
                int num = Convert.ToInt32(e);
                type = num.ToString();
                return type;
            }

            int? i = t as int?;
            if (i != null)
            {
                type = i.Value.ToString();
                return type;
            }

            type = t.ToString();

            return type;
        }

        /// <summary>
        ///获取上传文件大小限制
        /// </summary>
        /// <returns></returns>
        public double GetUploadSizeLimit()
        {
            // Returns 0 when offline, when the request fails or when "result" does not parse as a
            // number, so a zero result cannot be told apart from a real zero limit.
            double resultValue = 0.0;
            if (!RemotalResourceProxy.NetworkAvailable)
            {
                LogUtil.Log.Info("QueryResourceList: 当前无网络连接");
                return resultValue;
            }

            NameValueCollection nvc = new NameValueCollection();
            nvc["method"] = "uploadsizelimit";

            string strResult = "";
            if (!sendRequst(nvc, ref strResult))
            {
                return resultValue;
            }

            // The reply is expected to be a flat JSON object of strings with a "result" key.
            var json = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(strResult);
            double.TryParse(json["result"].ToString(), out resultValue);

            return resultValue;
        }

        /// <summary>
        /// 获取资源索引信息
        /// </summary>
        /// <param name="id">资源Id</param>
        /// <returns>资源信息结构</returns>
        public ResourceIndex GetResourceIndex(string id)
        {
            // The cache is consulted first. A cached index is returned even if the server copy has
            // changed, and no network check happens in that case.
            ResourceIndex resourceIndex = resourceCache.GetResourceIndex(id);
            if (resourceIndex != null)
            {
                return resourceIndex;
            }

            if (!RemotalResourceProxy.NetworkAvailable)
            {
                LogUtil.Log.Info("GetResourceIndex: 当前无网络连接");
                return null;
            }

            string userName = CurrentUserName;
            string location = serverLocation;

            ResourceTaskItem task = null;
            // A ResourceTaskItem left in UserData by GetResourceFile supplies the user name and
            // server for this lookup instead of the static defaults.
            if (UserData.Keys.Contains(id) && UserData[id] is ResourceTaskItem)
            {
                task = UserData[id] as ResourceTaskItem;
            }

            if (task != null)
            {
                // A task without UserParas ends the lookup with null, and no request is made. The
                // UserData entry for this ID is then left in place for GetResourceFile to remove.
                if (task.Task.UserParas == null)
                {
                    return null;
                }

                userName = task.Task.UserParas["UserName"].ToString();
                location = task.Task.UserParas["ResourceServerLocation"].ToString();
            }

            // The handoff entry is removed before the request so that a later lookup of the same
            // ID does not reuse a stale task.
            if (UserData.Keys.Contains(id))
            {
                UserData.Remove(id);
            }

            NameValueCollection nvc = new NameValueCollection();
            nvc["method"] = "getresourcedescriptor";
            nvc["resid"] = id;
            nvc["author"] = userName;

            string strResult = "";
            // The location argument overrides the static server, so a task can direct this lookup
            // to a different server's handler.
            if (!sendRequst(nvc, ref strResult, location))
            {
                return null;
            }

            ResourceIndex resInfo = null;
            try
            {
                // Parsing errors are logged and turned into a null result rather than thrown to
                // the caller.
                resInfo = ParseResourceDetailJson(strResult);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("GetResourceIndex: 解析 json 失败", ex);
            }

            if (resInfo == null)
            {
                return null;
            }

            // The requested ID overwrites whatever the reply's "id" field held, so the result
            // always carries the caller's key.
            resInfo.ID = id;

            return resInfo;
        }

        /// <summary>
        /// 获取资源文件（如果文件名为空，则用识别号作为检索标识）
        /// </summary>
        /// <param name="id">识别号</param>
        /// <param name="saveToFile">期望保存文件名</param>
        /// <param name="onProgress">进度回报方法</param>
        /// <param name="userData">用户设定的数据</param>
        /// <returns>获取到的文件路径</returns>
        public string GetResourceFile(string id, string saveToFile, OnResourceProgress onProgress, object userData = null)
        {
            // A null or empty ID returns an empty string without any callback.
            if (string.IsNullOrEmpty(id))
            {
                return string.Empty;
            }

            // The entry is added only when absent. If UserData already has a value under this ID,
            // the caller's userData is not what GetResourceIndex sees.
            if (!UserData.Keys.Contains(id))
            {
                UserData.Add(id, userData);
            }

            string resFile = "";
            ResourceIndex localResource = resourceCache.GetResourceIndex(id);
            // A cached index whose file exists short-circuits the whole download. No progress
            // callback is made on this path.
            if (localResource != null && !string.IsNullOrEmpty(localResource.ResourceFile) && File.Exists(localResource.ResourceFile))
            {
                if (UserData.Keys.Contains(id))
                {
                    UserData.Remove(id);
                }

                return localResource.ResourceFile;
            }

            // GetResourceIndex answers from the cache first. So when a cached index exists with
            // its file missing, serverResource is that same cached index, and the server is asked
            // only when the cache has no index.
            ResourceIndex serverResource = GetResourceIndex(id);

            if (UserData.Keys.Contains(id))
            {
                UserData.Remove(id);
            }

            if (localResource != null && File.Exists(localResource.ResourceFile))
            {
                // A local file is kept if no index was found or if the stored "checksum" values
                // match. A missing checksum on both sides compares as null equals null, which also
                // counts as a match.
                if (serverResource == null || localResource.ViewData["checksum"] as string == serverResource.ViewData["checksum"] as string)
                {
                    resFile = localResource.ResourceFile;
                    if (onProgress != null)
                        onProgress(id, (int)ResourceAccessTask.DownloadTask, 100, (int)EnumResponseState.OK, userData);

                    return resFile;
                }
            }

            // Without an index nothing can be downloaded. The callback reports OK only when a
            // local file exists, and the method returns that file's path or an empty string.
            if (serverResource == null)
            {
                LogUtil.Log.Error(("GetResourceFile, no resource index found: " + id));

                if (onProgress != null)
                    onProgress(id, (int)ResourceAccessTask.DownloadTask, 100, localResource != null && File.Exists(localResource.ResourceFile) ? (int)EnumResponseState.OK : (int)EnumResponseState.Failed, userData);

                if (localResource == null) return string.Empty;

                return localResource.ResourceFile;
            }

            // Offline, the callback's state depends on whether the local file exists, and the
            // method returns the cached path.
            if (!RemotalResourceProxy.NetworkAvailable)
            {
                LogUtil.Log.Error("GetResourceFile: 当前无网络连接");

                if (onProgress != null)
                {
                    if (localResource != null)
                    {
                        onProgress(id, (int)ResourceAccessTask.DownloadTask, 100,
                        File.Exists(localResource.ResourceFile) ? (int)EnumResponseState.OK : (int)EnumResponseState.Failed, userData);
                    }
                    else
                    {
                        onProgress(id, (int)ResourceAccessTask.DownloadTask, 100, (int)EnumResponseState.Failed, userData);
                    }
                }

                return localResource.ResourceFile;
            }

            string location = serverLocation;
            ResourceTaskItem task = userData as ResourceTaskItem;
            // A task with UserParas redirects the download to its own server, matching the server
            // used for the index lookup above.
            if (task != null && task.Task.UserParas != null)
            {
                location = task.Task.UserParas["ResourceServerLocation"].ToString();
            }

            // A fresh GUID names the temporary file and is also sent as the filename argument. For
            // example, the URL has the form
            // location?method=downloadresource&resid=ID&filename=GUID.
            string file = Guid.NewGuid().ToString();
            string urlFile = string.Format("{0}?method=downloadresource&resid={1}&filename={2}", location, id, file);

            // The extension comes from the index, so the cached copy keeps the resource's file
            // type.
            string saveFile = Path.Combine(resourceCache.TempFolder, file + serverResource.GetResourceExt());

            try
            {
                #region Download
                // Run is awaited here, and the outcome is judged only by whether saveFile exists
                // afterwards. A cancelled or failed download leaves no file, so control falls to
                // the error log after the finally block.
                NetDownloadTask task1 = new NetDownloadTask(id, urlFile, saveFile, serverResource.Size, onProgress, userData);
                downloadTaskList[id] = task1;
                task1.Run();

                if (File.Exists(saveFile))
                {
                    try
                    {
                        // The old cache entry is removed before saving the new one. Errors here
                        // are logged and the save still goes ahead.
                        resourceCache.DeleteResource(id);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log.Error(ex);
                    }

                    // SaveResource stores the file in the cache and returns the cached path. The
                    // temporary file itself is deleted in the finally block.
                    resFile = resourceCache.SaveResource(saveFile, serverResource);

                    #region 保存卡包中的单张卡片索引及文件信息
                    if (serverResource.ResourceType == ResourceType.Package)
                    {
                        // Each card in a package gets the package's ID, author, book, unit and
                        // course. It is then saved as its own cache entry with usage CardPackage,
                        // so single cards can be found and opened by their own IDs.
                        ResourcePackage package = ResourceAccess.GetResourcePackage(resFile, false);

                        if (package != null)
                        {
                            foreach (var card in package.Resources)
                            {
                                card.IndexInfo.PackageCode = serverResource.ID;
                                card.IndexInfo.Author = serverResource.Author;
                                card.IndexInfo.Book = serverResource.Book;
                                card.IndexInfo.Unit = serverResource.Unit;
                                card.IndexInfo.Course = serverResource.Course;
                                bool bNeedRemove = false;

                                // An existing .scard file next to the card is reused. Otherwise
                                // one is packed from the card's files and marked for deletion once
                                // it has been copied into the cache.
                                string packFilePath = Path.Combine(card.LocalFilePath, card.IndexInfo.Code + ".scard");
                                try
                                {
                                    if (!File.Exists(packFilePath))
                                    {
                                        packFilePath = ResourceAccess.PackResourceFiles("", card.IndexInfo, card.LocalFilePath, true);
                                        bNeedRemove = true;
                                    }

                                    card.IndexInfo.Usage = ResourceUsage.CardPackage;

                                    string resFilePath = resourceCache.SaveResource(packFilePath, card.IndexInfo);
                                    card.IndexInfo.ResourceFile = resFilePath;

                                    // This goes through GetDownloadedResIDList, which builds the
                                    // map first if needed. A failure for one card is logged and
                                    // does not stop the other cards or the package.
                                    this.GetDownloadedResIDList()[card.IndexInfo.ID] = card.IndexInfo;
                                }
                                catch (Exception ex)
                                {
                                    LogUtil.Log.Error(string.Format("卡包中单张卡片保存失败，卡包ID：{0} 卡片ID：{1}", package.IndexInfo.ID, card.IndexInfo.ID), ex);
                                }
                                finally
                                {
                                    if (bNeedRemove)
                                    {
                                        File.Delete(packFilePath);
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    // The package itself is added only to an already built map, unlike the cards
                    // above. An unbuilt map reads it from the cache when it is first built.
                    if (downloadedResList != null)
                    {
                        serverResource.ResourceFile = resFile;
                        GetDownloadedResIDList()[id] = serverResource;
                    }

                    // A non-empty saveToFile receives an overwriting copy and is returned. The
                    // cached file stays in place.
                    if (saveToFile != "")
                    {
                        File.Copy(resFile, saveToFile, true);
                        return saveToFile;
                    }

                    return resFile;
                }
                #endregion
            }
            finally
            {
                // Runs on success, failure and exceptions alike, so the task entry and the
                // temporary file never outlive the call.
                downloadTaskList.Remove(id);

                #region Delete File
                try
                {
                    if (File.Exists(saveFile))
                    {
                        File.Delete(saveFile);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error(ex);
                }
                #endregion
            }

            LogUtil.Log.Error(string.Format("下载网盘资源失败！资源ID：{0}", id));
            return string.Empty;
        }

        /// <summary>
        /// 网络上传资源文件
        /// </summary>
        /// <param name="isoFileName">资源ISO文件路径名</param>
        /// <param name="resourceInfo">资源信息结构</param>
        /// <param name="onProgress">进度回报方法</param>
        /// <param name="userData">用户设定的数据</param>
        /// <returns></returns>
        public string SaveResource(string isoFileName, ResourceIndex resourceInfo, OnResourceProgress onProgress, object userData = null)
        {
            // The upload works on a clone, so the caller's index keeps its descriptor and keyword
            // casing. The clone has its descriptor cleared and its keywords lower-cased.
            ResourceIndex resource = ObjectCopier.Clone<ResourceIndex>(resourceInfo);
            if (!string.IsNullOrEmpty(resource.ResourceDescriptor))
            {
                resource.ResourceDescriptor = string.Empty;
            }

            if (!string.IsNullOrEmpty(resource.Keywords))
            {
                resource.Keywords = resource.Keywords.ToLower();
            }

            if (!RemotalResourceProxy.NetworkAvailable)
            {
                LogUtil.Log.Error("SaveResource: 当前无网络连接");

                if (onProgress != null)
                {
                    // The failure callback uses the original index's ID, which the clone shares.
                    onProgress(resourceInfo.ID, (int)ResourceAccessTask.SaveTask, 100, (int)EnumResponseState.Failed, userData);
                }

                return string.Empty;
            }

            string url = string.Format("{0}?method=uploadpageresource", serverLocation);

            // The upload sends the file to the resource's BelongToDirectory folder, with the
            // modified clone as its metadata.
            NetUploadTask uploadTask = new NetUploadTask(resource.ID, url, isoFileName, resource.BelongToDirectory, resource, onProgress, userData);
            uploadTaskList[resource.ID] = uploadTask;
            try
            {
                uploadTask.Run();
            }
            finally
            {
                // The task entry is removed even if Run throws. The exception still reaches the
                // caller, and GetResult is then never reached.
                uploadTaskList.Remove(resource.ID);
            }

            string sId = uploadTask.GetResult();

            #region 保存交互资源文件到本地缓存区
            // A result of "1" counts as success. TemplateAndNote resources are uploaded but not
            // copied into the local cache, and those calls return an empty string.
            if (sId == "1" && resourceInfo.Usage != ResourceUsage.TemplateAndNote)
            {
                // The cached copy stores the modified clone, so its descriptor is empty and its
                // keywords are lower-cased.
                string resFile = resourceCache.SaveResource(isoFileName, resource, onProgress);
                //记录资源上传操作
                resourceCache.AddResourceUploadRecord(resource.ID);
                return resFile;
            }
            #endregion

            return string.Empty;
        }

        /// <summary>
        /// 保存资源描述文件
        /// </summary>
        /// <param name="resourceIndex">资源索引</param>
        /// <param name="descriptorContent">资源描述文件的 Xml 内容</param>
        public void SaveResourceDescriptor(ResourceIndex resourceIndex, string descriptorContent)
        {

        }
        /// <summary>
        /// 单独保存资源信息描述
        /// </summary>
        /// <param name="id"></param>
        /// <param name="resourceInfo"></param>
        public void SaveResourceIndexInfo(string id, ResourceIndex resourceInfo)
        {

        }

        /// <summary>
        /// 判断资源是否存在（本地、服务器端）
        /// </summary>
        /// <param name="id">资源Id</param>
        /// <returns>true：资源存在，false：无资源</returns>
        public bool ResourceExists(string id)
        {
            // Returns false for every ID. No local or server check is made.
            return false;
        }

        public bool ResourceExist()
        {
            return true;
        }

        /// <summary>
        /// 删除资源
        /// </summary>
        /// <param name="id">资源Id</param>
        public void DeleteResource(string id)
        {
            // The server delete runs under the static CurrentUserName, and local state is cleaned
            // only after the POST succeeds.
            NameValueCollection nvc = new NameValueCollection();
            nvc["method"] = "deleteresource";
            nvc["resid"] = id;
            nvc["author"] = CurrentUserName;

            string strResult = "";
            // Success means only that the POST completed. The reply text is not examined.
            if (sendRequst(nvc, ref strResult))
            {
                if (downloadedResList != null && (downloadedResList.ContainsKey(id)))
                {
                    downloadedResList.Remove(id);
                }

                //删除资源上传记录
                resourceCache.DeleteResourceUploadRecord(id);

                ResourceIndex localResource = resourceCache.GetResourceIndex(id);
                // The cached copy is removed after the upload record, and only if the cache still
                // holds an index for this ID.
                if (localResource != null) resourceCache.DeleteResource(localResource.ID);

                LogUtil.Log.Info("Delete resource success: " + id);
                return;
            }

            // Thrown only when the POST itself fails. In that case the local cache and downloaded
            // map are left untouched.
            throw new InvalidDataException("Delete resource failed: " + id);
        }

        /// <summary>
        /// 获取资源树（默认树）
        /// </summary>
        /// <returns>树的 JSON 内容</returns>
        public string GetResourceTree(string name)
        {
            NameValueCollection nvc = new NameValueCollection();
            // Returns the server's JSON text unchanged, or null when the request fails.
            // SaveResourceTreeCache and GetCachedResourceTree keep a local copy.
            nvc["method"] = "getvisualfoldertree";
            nvc["username"] = name;

            string strResult = "";
            if (sendRequst(nvc, ref strResult))
            {
                return strResult;
            }

            return null;
        }

        /// <summary>
        /// 删除已下载的资源缓存
        /// </summary>
        /// <param name="resourceId"></param>
        public void DeleteResourceCache(string resourceId)
        {
            // The in-memory entry is dropped before the cache delete. If the delete throws, the
            // map is rebuilt from the cache and the exception is rethrown.
            ResourceIndex resIndex = resourceCache.GetResourceIndex(resourceId);
            DownloadListRemove(resIndex);
            try
            {
                resourceCache.DeleteResource(resourceId);
            }
            catch (Exception ex)
            {
                RollBackDownloadList();
                throw ex;
            }
        }

        /// <summary>
        /// Rebuilds the downloaded map from this category's cache only, unlike
        /// GetDownloadedResIDList, which also merges in Remote-category entries. When an ID appears
        /// twice, the first one is kept.
        /// </summary>
        private void RollBackDownloadList()
        {
            int total = 0;
            List<ResourceIndex> resList = this.resourceCache.QueryResourceList(new ResourceQueryParams(), ref total, -1, 20);
            this.downloadedResList = new Dictionary<string, ResourceIndex>();
            foreach (ResourceIndex resource in resList)
            {
                if (!this.downloadedResList.ContainsKey(resource.ID))
                {
                    lock (this.downloadedResList)
                        this.downloadedResList.Add(resource.ID, resource);
                }
            }
        }
        /// <summary>
        /// Removes a resource from the downloaded map. For a card package or package-type resource,
        /// every contained card's ID is removed too. Errors are logged and not thrown.
        /// </summary>
        private void DownloadListRemove(ResourceIndex ri)
        {
            try
            {
                if (ri != null)
                {
                    if (ri.Usage == ResourceUsage.CardPackage || ri.ResourceType == ResourceType.Package)
                    {
                        // The package is opened from the cached index to list its cards. A null
                        // package removes only the resource's own ID.
                        ResourcePackage pkg = ResourceAccess.GetResourcePackage(ri, null, false);
                        if (pkg != null)
                        {
                            foreach (ResourceObject ro in pkg.Resources)
                            {
                                string id = ro.IndexInfo.ID;
                                if (downloadedResList.Keys.Contains<string>(id))
                                    downloadedResList.Remove(id);
                            }
                        }
                    }
                }

                if (this.downloadedResList != null && this.downloadedResList.Keys.Contains<string>(ri.ID))
                    this.downloadedResList.Remove(ri.ID);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(string.Format("DownloadListRemove Error[{0}]", ex.Message));
            }
        }

        /// <summary>
        /// 保存资源树
        /// </summary>
        /// <param name="name"></param>
        /// <param name="treeJson"></param>
        public string SaveResourceTree(string name, string treeJson)
        {
            // Returns an empty string without contacting the server.
            return string.Empty;
        }

        public void DeleteResourceTree(string name)
        {
            // Removes only the locally cached tree. No request is sent to the server.
            this.resourceCache.DeleteResourceTree(name);
        }

        public Dictionary<string, int> GetBooksResourceStatistics()
        {
            return this.resourceCache.GetBooksResourceStatistics();
        }

        public Dictionary<string, Dictionary<string, int>> GetBookDirectoryResourceStatistics(string bookCode)
        {
            return this.resourceCache.GetBookDirectoryResourceStatistics(bookCode);
        }

        /// <summary>
        /// An actionType of 2 cancels a download, and any other value cancels an upload. An unknown
        /// ID does nothing, and the result is always false.
        /// </summary>
        public bool CancelTaskByID(string id, int actionType)
        {
            if (actionType == 2)
            {
                if (downloadTaskList.ContainsKey(id)) downloadTaskList[id].Cancel();
            }
            else
            {
                if (uploadTaskList.ContainsKey(id)) uploadTaskList[id].Cancel();
            }
            return false;
        }

        public bool IsResourceUploaded(string id)
        {
            // Reads the upload record that SaveResource adds after a successful upload and that
            // DeleteResource removes.
            return resourceCache.IsResourceUploaded(id);
        }

        public bool IsResourceDownloaded(string id)
        {
            // A resource counts as downloaded only if it is in the map and its file still exists
            // on disk.
            Dictionary<string, ResourceIndex> downloadedResList = GetDownloadedResIDList();
            if (downloadedResList.ContainsKey(id))
            {
                string file = downloadedResList[id].ResourceFile;
                if (File.Exists(file)) return true;
            }

            return false;
        }

        /// <summary>
        /// 获取已下载的资源列表
        /// </summary>
        /// <param name="queryParam">查询条件</param>
        /// <param name="totalCount">总共条数</param>
        /// <param name="page">当前页数</param>
        /// <param name="pageSize">每页显示条数</param>
        /// <returns></returns>
        public List<ResourceIndex> GetDownloadedResources(ResourceQueryParams queryParam, ref int totalCount, int page = -1, int pageSize = 20)
        {
            // Merges this category's cache with the Remote-category cache over the same storage.
            // Duplicate IDs keep the network-drive entry.
            List<ResourceIndex> dLRes = new List<ResourceIndex>();
            Hashtable h = new Hashtable();

            RemoteResourceCache cache = new RemoteResourceCache(ResourceCategory.Remote, cacheLocation, resDbFile);
            // Clearing User changes the caller's query object. It also makes both cache queries
            // ignore the user.
            queryParam.User = null;
            List<ResourceIndex> netDriveRes = resourceCache.QueryResourceList(queryParam, ref totalCount, page, pageSize);
            // The second query overwrites totalCount, so it reflects the Remote cache alone rather
            // than the merged list.
            List<ResourceIndex> cacheRes = cache.QueryResourceList(queryParam, ref totalCount, page, pageSize);
            foreach (ResourceIndex ri in netDriveRes)
            {
                if (!h.Contains(ri.ID))
                {
                    h.Add(ri.ID, ri);
                    dLRes.Add(ri);
                }
            }

            foreach (ResourceIndex ri in cacheRes)
            {
                if (!h.Contains(ri.ID))
                {
                    h.Add(ri.ID, ri);
                    dLRes.Add(ri);
                }
            }

            foreach (var res in dLRes)
            {
                // Missing thumbnails are fetched at 120 by 90. This can make a network request for
                // each resource, even offline, where DownloadThumbnail falls back to any existing
                // file.
                if (!File.Exists(res.Thumbnail))
                {
                    string thumb = DownloadThumbnail(res.ID, null, 120, 90);
                    if (File.Exists(thumb)) res.Thumbnail = thumb;
                }
            }
            return dLRes;
        }
        #endregion

        #region
        /// <summary>
        /// 获取资源下载地址
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public string GetResourceDownloadUrl(string resourceId) { return string.Empty; }

        /// <summary>
        /// 获取缩略图地址
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public string GetThumbnailUrl(string resourceId)
        {
            // The base URL is the school location when the current server is the school handler,
            // and the Remote location otherwise. The resource ID is added as the last path
            // segment.
            string thumUrl = string.Empty;

            if (CurrentServerLocation.Equals(SchoolServerNetDriveLocation))
            {
                thumUrl = ResourceAccess.ResourceConfig.GetResourceLocation(ResourceCategory.School);
            }
            else
            {
                thumUrl = ResourceAccess.ResourceConfig.GetResourceLocation(ResourceCategory.Remote);
            }


            return thumUrl + "/resourcethumbnail/" + resourceId;
        }

        /// <summary>
        /// 获取缩略图
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="paras"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public string DownloadThumbnail(string resourceId, object paras, int width, int height)
        {
            bool network = NetworkAvailable;
            // Thumbnails are cached as thumb/netDrive/ID.png under the resources path. The folders
            // are created on demand.
            string thumbFolder = Path.Combine(DirectoryStructure.ResourcesPath, "thumb");
            if (!Directory.Exists(thumbFolder)) Directory.CreateDirectory(thumbFolder);

            string remoteFolder = Path.Combine(thumbFolder, "netDrive");
            if (!Directory.Exists(remoteFolder)) Directory.CreateDirectory(remoteFolder);

            string desFilePath = Path.Combine(remoteFolder, string.Format("{0}.png", resourceId));

            bool isExist = File.Exists(desFilePath);
            FileInfo filein = new FileInfo(desFilePath);

            if (isExist)
            {
                //缓存一星期自动刷新
                int result = DateTime.Compare(filein.CreationTime.AddDays(7), System.DateTime.Now);
                if (result > 0)
                {
                    return desFilePath;
                }
            }

            try
            {
                // Download failures give an empty path, so the move is skipped and an older
                // thumbnail, if present, is still returned below.
                string tempFilePath = DownLoadThumb(resourceId);
                //文件移动
                if (File.Exists(tempFilePath))
                {
                    if (File.Exists(desFilePath))
                    {
                        // The old file is deleted first because File.Move fails when the
                        // destination exists.
                        DelThumbnali(desFilePath);
                    }
                    File.Move(tempFilePath, desFilePath);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(string.Format("NetDriveProxy GetRemotalThumbnailPathFromId\r\n" +
                                       "FileMove TempFile Error filepath resid:{0}\r\n" +
                                       "ex.StackTrace:{1}"
                                       , resourceId,
                                       ex.StackTrace), ex);
            }

            // Returns the thumbnail path whether it is fresh or stale, and an empty string only
            // when no file exists.
            if (File.Exists(desFilePath))
            {
                return desFilePath;
            }

            return string.Empty;
        }

        /// <summary>
        /// Fetching takes two steps. First it asks the network-drive handler for the thumbnail's
        /// URL, then it downloads that URL into thumb/netDrive/temp/ID.png. Any failure is logged
        /// and an empty path is returned.
        /// </summary>
        private string DownLoadThumb(string resourceId)
        {
            string thumbFolder = Path.Combine(DirectoryStructure.ResourcesPath, "thumb");
            if (!Directory.Exists(thumbFolder)) Directory.CreateDirectory(thumbFolder);

            string remoteFolder = Path.Combine(thumbFolder, "netDrive");
            if (!Directory.Exists(remoteFolder)) Directory.CreateDirectory(remoteFolder);

            string tempFolder = Path.Combine(remoteFolder, "temp");
            if (!Directory.Exists(tempFolder)) Directory.CreateDirectory(tempFolder);


            string tempFilePath = Path.Combine(tempFolder, string.Format("{0}.png", resourceId));

            string thumbPath = string.Empty;

            string thumbUrl;

            thumbUrl = ResourceAccess.ResourceConfig.GetResourceLocation(ResourceCategory.NetDrive);
            // This request asks the server for a URL. The reply body is used directly as the
            // download address.
            string getReposityItemListUrl = string.Format("{0}/httphandler.php?method=getresourceurl&resid={1}&type=thumbnail", thumbUrl, resourceId);
            WebClient client = new WebClient();
            try
            {
                // An empty query string adds no "?", so the URL above is requested exactly as
                // built.
                string url = HttpGet(getReposityItemListUrl, "");

                client.DownloadFile(url, tempFilePath);
                thumbPath = tempFilePath;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.StackTrace.ToString(), ex);
            }

            return thumbPath;
        }

        /// <summary>
        /// HTTP GET 方式请求响应数据
        /// </summary>
        /// <param name="Url">动态页面Url</param>
        /// <param name="postDataStr">Post数据</param>
        /// <returns>响应数据</returns>
        public string HttpGet(string Url, string postDataStr)
        {
            string retString = string.Empty;
            try
            {
                // A non-empty postDataStr is appended after a "?" as a query string. For example,
                // Url "u" with "a=1" requests "u?a=1". Any error is logged and returns an empty
                // string.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url + (postDataStr == "" ? "" : "?") + postDataStr);
                request.Method = "GET";
                request.ContentType = "text/html;charset=UTF-8";

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream myResponseStream = response.GetResponseStream();
                StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.GetEncoding("utf-8"));
                retString = myStreamReader.ReadToEnd();
                myStreamReader.Close();
                myResponseStream.Close();
            }
            catch (Exception e)
            {
                Logger.Log.Error(e.StackTrace.ToString(), e);
            }
            return retString;
        }

        /// <summary>
        /// 删除缩略图  
        /// filePath 
        /// </summary>
        private void DelThumbnali(string filePath)
        {
            // Deletes the file if it exists. Failures are logged so that the thumbnail refresh can
            // go on.
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(string.Format("GetRemotalThumbnailPathFromId\r\n" +
                    "Delete TempFile Error filepath:{0}\r\n" +
                    "ex.StackTrace:{1}", filePath, ex.StackTrace), ex);
            }
        }

        /// <summary>
        /// 获取已保存的资源树
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetCachedResourceTree(string name)
        {
            return this.resourceCache.GetResourceTree(name);
        }

        /// <summary>
        /// 保存资源树到本地缓存
        /// </summary>
        /// <param name="name"></param>
        /// <param name="json"></param>
        public void SaveResourceTreeCache(string name, string json)
        {
            this.resourceCache.SaveResourceTree(name, json);
        }

        /// <summary>
        /// 根据指定文件夹清理缓存资源
        /// </summary>
        public void DeleteTempFiles()
        {
            this.resourceCache.ClearCacheFiles();
        }

        /// <summary>
        /// 判断指定资源是否更新
        /// </summary>
        public bool IsResourceUpdate(string id)
        {
            return false;
        }
        #endregion

        #region tool method
        private static string GetLocationHandlerUrl(string resLocation)
        {
            // Appends the handler script to a configured base. For example, "base/drive" and
            // "base/drive/" both give "base/drive/httphandler.php". A null or empty base gives an
            // empty string.
            if (string.IsNullOrEmpty(resLocation))
            {
                return string.Empty;
            }

            if (!resLocation.EndsWith("/"))
            {
                resLocation = resLocation + "/";
            }
            string serverLocation = resLocation + "httphandler.php";
            return serverLocation;
        }

        private bool isNetWorkAlive()
        {
            return RemotalResourceProxy.NetworkAvailable;
        }

        private Dictionary<string, ResourceIndex> GetDownloadedResIDList()
        {
            // Built once, on first use, from this category's cache and the Remote-category cache
            // over the same folder and database. The first entry seen for an ID wins. Later
            // changes go through the methods that edit this map directly.
            if (downloadedResList == null)
            {
                int total = 0;
                List<ResourceIndex> resList = resourceCache.QueryResourceList(new ResourceQueryParams(), ref total, -1, 20);
                RemoteResourceCache cache = new RemoteResourceCache(ResourceCategory.Remote, cacheLocation, resDbFile);
                List<ResourceIndex> cacheList = cache.QueryResourceList(new ResourceQueryParams(), ref total, -1, 20);
                downloadedResList = new Dictionary<string, ResourceIndex>();
                foreach (ResourceIndex resource in resList)
                {
                    if (!downloadedResList.ContainsKey(resource.ID))
                    {
                        lock (downloadedResList)
                            downloadedResList.Add(resource.ID, resource);
                    }
                }
                foreach (ResourceIndex resource in cacheList)
                {
                    if (!downloadedResList.ContainsKey(resource.ID))
                    {
                        lock (downloadedResList)
                            downloadedResList.Add(resource.ID, resource);
                    }
                }
            }

            return downloadedResList;
        }

        /// <summary>
        /// POSTs the form fields with UTF-8 decoding of the reply. The url argument overrides the
        /// static server location. Any exception is logged and returns false, leaving
        /// responseString as it was.
        /// </summary>
        private bool sendRequst(NameValueCollection postVars, ref string responseString, string url = null)
        {
            try
            {
                string location = serverLocation;
                if (!string.IsNullOrEmpty(url))
                {
                    location = url;
                }
                WebClient webClient = new WebClient();
                byte[] responseData = webClient.UploadValues(location, "POST", postVars);
                responseString = System.Text.Encoding.UTF8.GetString(responseData);
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// 从网络获取的Json数据中，以分页方式构建本地的资源索引list
        /// </summary>
        /// <param name="json">网络获取的Json数据</param>
        /// <param name="totalCount">网络获取的Json数据，总条数</param>
        /// <returns></returns>
        private List<ResourceIndex> ParseResourceListJson(ref string json, ref int totalCount)
        {
            // Expects an object with "records" for the total count and "rows" as an array of
            // resource objects. Empty text, a null result or missing rows give an empty list.
            List<ResourceIndex> resourceList = new List<ResourceIndex>();
            if (string.IsNullOrEmpty(json))
            {
                return resourceList;
            }

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Dictionary<string, object> jsonData = (Dictionary<string, object>)serializer.DeserializeObject(json);

            if (jsonData == null)
            {
                return resourceList;
            }

            //返回数据
            if (jsonData.ContainsKey("records"))
            {
                totalCount = Convert.ToInt32(jsonData["records"]);
            }

            if (jsonData != null && !jsonData.ContainsKey("rows"))
            {
                return resourceList;
            }
            // Each row is parsed on its own by ParseResourceIndexJson, which also sets the
            // "updated" flag for resources already downloaded.
            foreach (var info in (object[])jsonData["rows"])
            {
                ResourceIndex resInfo = ParseResourceIndexJson((Dictionary<string, object>)info);
                if (resInfo != null)
                {
                    resourceList.Add(resInfo);
                }
            }

            return resourceList;
        }

        /// <summary>
        /// 从 Json 获取资源详细信息
        /// </summary>
        /// <param name="resInfo"></param>
        /// <returns></returns>
        private ResourceIndex ParseResourceIndexJson(Dictionary<string, object> resInfo)
        {
            // Maps server JSON keys onto a new ResourceIndex. Unknown keys are ignored, and
            // "statistics" and "md5" go into ViewData, with the md5 value used as "checksum".
            ResourceIndex res = new ResourceIndex();
            res.Category = category;
            res.ViewData = new Hashtable();

            string fileName = "";
            string visualFolder = "";

            // Keys are handled in the order the JSON gives them. If "shared" is "0" it sets
            // Other, but a "resourcetype" key that comes later overrides it, and an earlier one
            // is overridden.
            foreach (KeyValuePair<string, object> kv in resInfo)
            {
                switch (kv.Key)
                {
                    case "author":
                        res.Author = kv.Value.ToString();
                        break;
                    case "title":
                        // A null title becomes "未命名". Other string fields with a null value become
                        // empty strings instead.
                        res.Title = kv.Value == null ? "未命名" : kv.Value.ToString();
                        break;
                    case "id":
                        res.ID = kv.Value.ToString();
                        break;
                    case "shared":
                        if (kv.Value != null && kv.Value.ToString() == "0")
                        {
                            res.ResourceType = ResourceType.Other;
                        }
                        break;
                    case "size":
                        int size = 0;
                        // A "-" or unparsable size leaves Size at its default.
                        if (kv.Value == null || kv.Value.ToString() == "-") break;
                        if (int.TryParse(kv.Value.ToString(), out size))
                        {
                            res.Size = size;
                        }
                        break;
                    case "uploadtime":
                        //判断无效时间【'-'】
                        if (kv.Value != null && kv.Value.ToString() == "-") break;
                        res.UploadTime = kv.Value == null ? "" : kv.Value.ToString();
                        break;
                    case "lastmodified":
                        //判断无效时间【'-'】
                        if (kv.Value != null && kv.Value.ToString() == "-") break;
                        res.LastModified = kv.Value == null ? "" : kv.Value.ToString();
                        break;
                    case "createtime":
                        //判断无效时间【'-'】
                        if (kv.Value != null && kv.Value.ToString() == "-") break;
                        res.CreateTime = kv.Value == null ? "" : kv.Value.ToString();
                        break;
                    case "filename":
                        fileName = kv.Value.ToString();
                        break;
                    case "visualfolder":
                        visualFolder = kv.Value.ToString();
                        break;
                    case "subject":
                        res.Book.Subject = kv.Value == null ? "" : kv.Value.ToString();
                        break;
                    case "grade":
                        res.Book.Grade = kv.Value == null ? "" : kv.Value.ToString();
                        break;
                    case "volumn":
                        res.Book.Volumn = kv.Value == null ? "" : kv.Value.ToString();
                        break;
                    case "publisher":
                        res.Book.Publisher = kv.Value == null ? "" : kv.Value.ToString();
                        break;
                    case "description":
                        res.Description = kv.Value == null ? "" : kv.Value.ToString();
                        break;
                    case "resourcetype":
                        int resType = 0;
                        if (kv.Value == null) break;
                        if (int.TryParse(kv.Value.ToString(), out resType))
                        {
                            res.ResourceType = (ResourceType)resType;
                        }
                        break;
                    case "keywords":
                        res.Keywords = kv.Value == null ? "" : kv.Value.ToString();
                        break;
                    case "statistics":
                        // Every statistics entry is copied into ViewData as a string, with null
                        // values stored as empty strings.
                        Dictionary<string, object> stat = (Dictionary<string, object>)kv.Value;
                        foreach (KeyValuePair<string, object> kv1 in stat)
                        {
                            res.ViewData[kv1.Key] = kv1.Value == null ? "" : kv1.Value.ToString();
                        }
                        break;
                    case "md5":
                        // The md5 value is trimmed so that it compares equal to the checksum
                        // stored in the local cache.
                        res.ViewData["checksum"] = kv.Value.ToString().Trim();
                        break;
                    default:
                        break;
                }
            }

            // 网盘文件名+扩展名构建出正确的文件名
            if (res.ResourceFile != "" && res.ResourceType != ResourceType.Other)
            {
                // This reads ResourceFile as it was before the assignment below, so the extension
                // comes from any value the new index already held.
                res.Title = res.Title + Path.GetExtension(res.ResourceFile);
            }

            // Anything up to and including the first colon is dropped, and a trailing slash is
            // added. For example, "x:docs/sub" becomes "docs/sub/", and an empty folder stays
            // empty.
            int idx = visualFolder.IndexOf(":");

            if (idx > -1)
            {
                visualFolder = visualFolder.Substring(idx + 1);
            }

            if (visualFolder != "" && !visualFolder.EndsWith("/"))
            {
                visualFolder += "/";
            }

            // Other-type entries get the folder path plus title as ResourceFile. Typed entries
            // get the folder path plus the server file name.
            if (res.ResourceType == ResourceType.Other)
            {
                res.ResourceFile = visualFolder + res.Title;
            }
            else
            {
                res.ResourceFile = visualFolder + fileName;
            }
            //[注]当前服务器返还的描述信息非完全体，数据信息有缺失
            res.AutoFixInfor(category);

            //检查远端与本地资源描述信息是否一致，如若不一致判断此资源需要要版本更新
            if (!string.IsNullOrEmpty(res.LastModified) && IsResourceDownloaded(res.ID))
            {
                // Only downloaded resources are compared with the cached index. "updated" is set
                // when the local LastModified is empty or unparsable, or when the server time is
                // later.
                ResourceIndex localRes = resourceCache.GetResourceIndex(res.ID);
                if (localRes != null)
                {
                    if (string.IsNullOrEmpty(localRes.LastModified))
                    {
                        res.ViewData["updated"] = true;
                    }
                    else
                    {
                        DateTime net, locale;
                        if (DateTime.TryParse(res.LastModified, out net))
                        {
                            if (DateTime.TryParse(localRes.LastModified, out locale))
                            {
                                if (net > locale)
                                {
                                    res.ViewData["updated"] = true;
                                }
                                else if (localRes.ViewData.ContainsKey("checksum") && res.ViewData.ContainsKey("checksum") && res.ViewData["checksum"] as string != localRes.ViewData["checksum"] as string)
                                {
                                    res.ViewData["updated"] = true;
                                }
                            }
                            else
                            {
                                // An unparsable local time marks the resource as updated. An
                                // unparsable server time sets nothing.
                                res.ViewData["updated"] = true;
                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Walks result, then data, then the first array element, then filemeta. Each missing level
        /// is logged and gives null.
        /// </summary>
        private ResourceIndex ParseResourceDetailJson(string json)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            Dictionary<string, object> jsonData = (Dictionary<string, object>)serializer.DeserializeObject(json);
            if (!jsonData.ContainsKey("result"))
            {
                LogUtil.Log.Error(("ParseResourceDetailJson, no result node."));
                return null;
            }

            Dictionary<string, object> resultData = (Dictionary<string, object>)jsonData["result"];
            if (!resultData.ContainsKey("data"))
            {
                LogUtil.Log.Error(("ParseResourceDetailJson, no data node."));
                return null;
            }
            // The "data" value is itself JSON text, so it is deserialized a second time. Only its
            // first element is used.
            object[] resData = (object[])serializer.DeserializeObject(resultData["data"].ToString());
            if (resData.Length == 0)
            {
                LogUtil.Log.Error(("ParseResourceDetailJson, invalid data node."));
                return null;
            }
            Dictionary<string, object> data = (Dictionary<string, object>)resData[0];
            if (!data.ContainsKey("filemeta"))
            {
                LogUtil.Log.Error(("ParseResourceDetailJson, invalid filemeta node."));
                return null;
            }
            Dictionary<string, object> filemeta = (Dictionary<string, object>)data["filemeta"];
            ResourceIndex resInfo = ParseResourceIndexJson(filemeta);

            if (resInfo != null)
            {
                // Statistics and md5 at the data level are written after parsing filemeta, so they
                // override any values filemeta supplied.
                if (data.ContainsKey("statistics"))
                {
                    Dictionary<string, object> stat = (Dictionary<string, object>)data["statistics"];
                    foreach (KeyValuePair<string, object> kv1 in stat)
                    {
                        resInfo.ViewData[kv1.Key] = kv1.Value == null ? "" : kv1.Value.ToString();
                    }
                }

                if (data.ContainsKey("md5"))
                {
                    resInfo.ViewData["checksum"] = data["md5"].ToString().Trim();
                }
            }

            return resInfo;
        }
        #endregion
    }
}
