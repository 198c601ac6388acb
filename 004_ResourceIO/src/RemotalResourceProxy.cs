/*
 * Routes resource queries, downloads, uploads, deletions and thumbnail fetches for one resource
 * category to a remote gateway through UADControl, and uses a RemoteResourceCache both as an
 * offline fallback and as a local mirror. Many public methods consult NetworkAvailable, a fresh
 * native connectivity check. When offline they fall back to the cache or give up with null, an
 * empty string, false or no action. Online results flow back into the cache: query pages are saved
 * per parameter set and page, downloaded files replace their cache records, and successful uploads
 * are copied in and recorded. A dictionary of downloaded resources is rebuilt from this category's
 * cache plus a NetDrive cache over the same folder and database, and FixResourceInfo uses it to
 * flag remote entries newer than the local copies.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Utils;
using GatewayProxy;
using GatewayProxy.Interface;
using Model;
using System.Runtime.InteropServices;
using System.Net;
using System.Text;
using System.Linq;

namespace ResourceIO
{
    /// <summary>
    /// Each instance is bound to the single category given to the constructor. That category
    /// selects its cache and is passed to AutoFixInfor for every remote index it returns.
    /// </summary>
    public class RemotalResourceProxy : IResourceIO, IRemoteResourceIO
    {
        #region 网络是否可用
        /// <summary>
        /// 判断是否有可用的网络，true 为有网络，false 为无网络。
        /// </summary>
        /// <param name="connectionDescription"></param>
        /// <returns></returns>
        [DllImport("sensapi.dll")]
        private extern static bool IsNetworkAlive(out int connectionDescription);

        /// <summary>
        /// 网络是否可用
        /// </summary>
        public static bool NetworkAvailable
        {
            // Every read makes a new native call with no caching, so two reads inside one method
            // can disagree. DownloadThumbnail reads it once into a local for that reason. The
            // connection flags written to connectionDescription are discarded, and the -1 it
            // starts with is never read.
            get
            {
                int connectionDescription = -1;
                return IsNetworkAlive(out connectionDescription);
            }
        }
        #endregion

        /// <summary>
        /// The gateway client behind every remote call. It also holds the progress callbacks
        /// registered through AddOnProcessCallBackId, keyed by resource ID and task code.
        /// </summary>
        private UADControl control;
        
        // store the remote resource cache service
        private RemoteResourceCache resourceCache;

        // Store the qualification table for resource, used by UAC
        private Hashtable resourceQualificationTable;
        /// <summary>
        /// Stays null until GetDownloadedResIDList or RollBackDownloadList first builds it, which
        /// is why DeleteResource checks it for null. Each rebuild replaces the instance instead of
        /// clearing it.
        /// </summary>
        private Dictionary<string, ResourceIndex> downloadedResList;

        // url of the resource server.
        private string serverLocation;
        
        //云资源的类型：素材库/教材库/
        private ResourceCategory category;

        public ResourceCategory Category
        {
            get { return category; }
            private set { category = value; }
        }

        private string resDbFile = string.Empty;
        private string cacheLocation = string.Empty;
        public RemotalResourceProxy(ResourceCategory category, string resLocation, string cacheFolder, string dbFile)
        {
            control = new UADControl();
            // Only the ServiceUri falls back to configuration; serverLocation below still uses the
            // caller's value, even when that value is empty.
            if (string.IsNullOrEmpty(resLocation))
            {
                // If no url defined, read it from configuration file.
                control.ServiceUri = System.Configuration.ConfigurationManager.AppSettings[@"ClientSettingsProvider.ServiceUri"];
            }
            else
            {
                control.ServiceUri = resLocation;
            }

            if (resLocation != null && !resLocation.EndsWith("/"))
            {
                resLocation += "/";
            }
            this.serverLocation = resLocation;
            this.category = category;
            // cacheFolder and dbFile are kept as well, so a second cache of category NetDrive can
            // be opened over the same store in GetDownloadedResources and GetDownloadedResIDList.
            resourceCache = new RemoteResourceCache(category, cacheFolder, dbFile);
           
            resDbFile = dbFile;
            cacheLocation = cacheFolder;
            // Must run before any search, because both QueryResourceList overloads pass this table
            // to SearchByPage.
            InitResourceQualificationTable();
        }

        #region Remote Server Access
        /// <summary>
        /// When offline, the page is served from the cache, and locationId is ignored because the
        /// cache query takes no location. Online, the gateway page is annotated by FixResourceInfo
        /// and then saved under the same parameters, page and page size, so a later offline call
        /// with identical arguments can replay it.
        /// </summary>
        public List<ResourceIndex> QueryResourceList(ResourceQueryParams queryParams, ref int totalCount, string locationId, int page = -1, int pageSize = 20)
        {
            if (!NetworkAvailable)
            {
                LogUtil.Log.Info("QueryResourceList: 当前无网络连接");
                return resourceCache.GetResourceListQuery(queryParams, ref totalCount, page, pageSize); //断网后获取本地缓存数据
            }

            // Paging is optional offline but required online: page -1 (the default) is accepted
            // from the cache, yet throws here before any network search.
            if (-1 == page)
            {
                throw new Exception("网络查询强制要求分页！");
            }

            List<ResourceIndex> lstsrchResource;
            int searchstate = -1;
            lstsrchResource = control.SearchByPage(queryParams, page, pageSize, out totalCount, out searchstate, locationId, resourceQualificationTable);
            // Annotation runs before the save, so the list handed to the cache already carries the
            // AutoFixInfor changes and any "updated" flags.
            FixResourceInfo(lstsrchResource, this.category);
            resourceCache.SaveResourceListQuery(queryParams, totalCount, page, pageSize, lstsrchResource);
            return lstsrchResource;
        }

        /// <summary>
        /// Same flow as the locationId overload, except that SearchByPage is called without a
        /// location.
        /// </summary>
        public List<ResourceIndex> QueryResourceList(ResourceQueryParams queryParams, ref int totalCount, int page = -1, int pageSize = 20)
        {
            //如果无网络，直接从本地缓存获取资源
            if (!NetworkAvailable)
            {
                LogUtil.Log.Info("QueryResourceList: 当前无网络连接");
                return resourceCache.GetResourceListQuery(queryParams, ref totalCount, page, pageSize); //断网后获取本地缓存数据
            }

            if (-1 == page)
            {
                throw new Exception("网络查询强制要求分页！");
            }

            List<ResourceIndex> lstsrchResource;
            int searchstate = -1;
            lstsrchResource = control.SearchByPage(queryParams, page, pageSize, out totalCount, out searchstate, resourceQualificationTable);
            FixResourceInfo(lstsrchResource, this.category);
            resourceCache.SaveResourceListQuery(queryParams, totalCount, page, pageSize, lstsrchResource);
            return lstsrchResource;
        }

        /// <summary>
        /// 根据指定的资源列表，查询云中指定资源列表的更新情况
        /// </summary>
        /// <param name="resources"></param>
        /// <returns></returns>
        public string QueryResourceUpdate(List<ResourceIndex> resources)
        {
            if (!NetworkAvailable)
            {
                LogUtil.Log.Info("QueryResourceUpdate: 当前无网络连接");
                return null;
            }
            if (resources.Count==0)
            {
                LogUtil.Log.Info("QueryResourceUpdate: 待检查更新列表为空");
                return null;
            }
            return control.SearchResourceUpdate(resources);
        }

        /// <summary>
        /// Fetch a single ResourceIndex from remote server.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ResourceIndex GetResourceIndex(string id)
        {
            ResourceIndex resourceInfo = resourceCache.GetResourceIndex(id);
            
            if (resourceInfo != null)
            {
                return resourceInfo;
            }


            // Offline with no cached record gives null rather than an exception.
            if (!NetworkAvailable)
            {
                LogUtil.Log.Info("GetResourceIndex: 当前无网络连接");
                return null;
            }

            ResourceIndexDescriptor resIndexDescriptor = control.GetResourceDescriptor(id);
            if (resIndexDescriptor == null || resIndexDescriptor.Filemeta == null)
            {
                LogUtil.Log.Error(string.Format("GetResourceIndex Error\r\n查询id为{0}的资源索引错误：没有符合条件的资源", id));
                return null;
            }

            resourceInfo = resIndexDescriptor.Filemeta;
            string checksum = resIndexDescriptor.Md5;
            if (resourceInfo.ViewData == null)
            {
                resourceInfo.ViewData = new Hashtable();
            }
            if (!string.IsNullOrEmpty(checksum))
            {
                // Hashtable.Add throws on a duplicate key, so this step needs Filemeta's ViewData
                // to arrive without a "checksum" entry.
                resourceInfo.ViewData.Add("checksum", checksum);
            }
            FixResourceInfo(resourceInfo, this.category);

            return resourceInfo;
        }

        /// <summary>
        /// 拿到远程的资源信息,便于做一些判断
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private ResourceIndex GetRemoteResourceIndex(string id)
        {
            ResourceIndex resourceInfo = null;
            ResourceIndexDescriptor resIndexDescriptor = control.GetResourceDescriptor(id);
            if (resIndexDescriptor == null || resIndexDescriptor.Filemeta == null)
            {
                LogUtil.Log.Error(string.Format("GetResourceIndex Error\r\n查询id为{0}的资源索引错误：没有符合条件的资源", id));
                return null;
            }

            resourceInfo = resIndexDescriptor.Filemeta;
            string checksum = resIndexDescriptor.Md5;
            if (resourceInfo.ViewData == null)
            {
                resourceInfo.ViewData = new Hashtable();
            }
            if (!string.IsNullOrEmpty(checksum))
            {
                resourceInfo.ViewData.Add("checksum", checksum);
            }
            FixResourceInfo(resourceInfo, this.category);

            return resourceInfo;
        }

        /// <summary>
        /// 查询资源是否已经存在
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ResourceExists(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            if (!NetworkAvailable)
            {
                LogUtil.Log.Error("ResourceExists: 当前无网络连接");
                return resourceCache.ResourceExists(id);
            }

            string strQuery = "filemeta.id";
            Hashtable resourceProperty = control.GetMetaFields(id, new string[] { strQuery });

            if (resourceProperty.ContainsKey(strQuery) && id == resourceProperty[strQuery] as string)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Takes no ID and returns true unconditionally, with no cache or network access.
        /// </summary>
        public bool ResourceExist()
        {
            return true;
        }

        /// <summary>
        /// Save the resource descriptor to the remote server.
        /// </summary>
        /// <param name="resourceIndex"></param>
        /// <param name="descriptorContent"></param>
        public void SaveResourceDescriptor(ResourceIndex resourceIndex, string descriptorContent)
        {
            if (!NetworkAvailable)
            {
                LogUtil.Log.Error("SaveResourceDescriptor: 当前无网络连接");
                return;
            }

            control.UpdateResourceDescriptor(resourceIndex);
        }

        /// <summary>
        /// 统一下载方法
        /// </summary>
        /// <param name="id"></param>
        /// <param name="saveToFile"></param>
        /// <param name="onProgress"></param>
        /// <param name="userData"></param>
        /// <returns></returns>
        public string GetResourceFile(string id, string saveToFile, OnResourceProgress onProgress, object userData = null)
        {
            if (string.IsNullOrEmpty(id))
            {
                return string.Empty;
            }

            string fileFullPath = "";

            //1.1 从本地缓存读取文件
            ResourceIndex localResourceInfo = resourceCache.GetResourceIndex(id);
            // All three checks must pass for the fast path. A record whose file was removed from
            // disk falls through and, when online, is downloaded again.
            if (localResourceInfo !=null && !string.IsNullOrEmpty(localResourceInfo.ResourceFile) && File.Exists(localResourceInfo.ResourceFile))
            {
                fileFullPath = localResourceInfo.ResourceFile;
                return fileFullPath;
            }

            if (!NetworkAvailable)
            {
                LogUtil.Log.Error("DownloadResource: 当前无网络连接");
                if (onProgress !=null)
                {
                    if (localResourceInfo!=null)
                    {
                        // The literal codes passed here (2, 100, then 2 or 0) are the ones the
                        // inline notes pair with cache success and cache failure.
                        onProgress(id, 2, 100, File.Exists(localResourceInfo.ResourceFile)?2:0, userData);//从本地缓存获取，成功
                    }
                    else
                    {
                        onProgress(id, 2, 100, 0, userData);//从本地缓存获取，失败
                    }
                }                
                // Returns the recorded ResourceFile whenever a record exists, without re-checking
                // the file, and an empty string when there is no record.
                return localResourceInfo != null ? localResourceInfo.ResourceFile : string.Empty;
            }
            

            //1.2 如果本地没有此资源,从远程服务器下载
            ResourceIndex remoteResourceInfo = GetResourceIndex(id);
            if(remoteResourceInfo==null)
            {
                // Used only when the index cannot be found elsewhere. GetResourceIndexFromUserData
                // returns an index only for NetDrive download task items that carry one.
                remoteResourceInfo= GetResourceIndexFromUserData(userData);
            }
            if (remoteResourceInfo == null)
            {
                LogUtil.Log.Error("下载文件失败：" + id);
                return string.Empty;
            }
            //比较资源的修改时间，如果本地修改时间大于资源服务器的资源修改时间，则重新下载
            try
            {
                if (!string.IsNullOrEmpty(fileFullPath) && remoteResourceInfo != null
                    && !string.IsNullOrEmpty(remoteResourceInfo.LastModified) && !string.IsNullOrEmpty(localResourceInfo.LastModified))
                {
                    // DateTime.Parse uses the current culture. A string it cannot parse lands in
                    // the catch below, which logs and continues to a fresh download.
                    if (DateTime.Parse(remoteResourceInfo.LastModified) <= DateTime.Parse(localResourceInfo.LastModified))
                    {
                        if (localResourceInfo.ViewData[@"checksum"] as string == remoteResourceInfo.ViewData[@"checksum"] as string)
                        {
                            if (onProgress != null)
                            {
                                onProgress(id, 2, 100, 2, userData);//从本地缓存获取
                            }
                            return fileFullPath;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(fileFullPath) && remoteResourceInfo == null)
                {
                    return fileFullPath;
                }

            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("DownloadResource, parse DateTime error.", ex);
            }

            if (onProgress !=null)
            {
                // The callback is registered before the download starts, keyed by id and DownloadTask,
                // so progress reaches the caller.
                control.AddOnProcessCallBackId(id, (int)ResourceAccessTask.DownloadTask, onProgress, userData);
            }

            // Empty unless userData is a NetDrive download task item; in that case the URL comes
            // from the task's interface URL through Post.
            string downloadUrl = GetDownloadUrl(userData);
            //从资源服务器获取资源
            string localresource = control.DownloadResource(id, downloadUrl);
            string tempPath;
            //2.1 打卡片包特殊处理
            if (remoteResourceInfo.Usage == ResourceUsage.Card
                && Path.GetExtension(localresource).ToLower() == @".card")
            {
                tempPath = Path.ChangeExtension(localresource, @".scard");
                try
                {
                    File.Move(localresource, tempPath);
                    localresource = tempPath;
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error("修改卡片扩展名为 .scard 失败！", ex);
                }
            }
            if (string.IsNullOrEmpty(localresource))
            {
                LogUtil.Log.Error("下载文件失败：" + id);
                return string.Empty;
            }
            //2.2 保存在了资源服务器的临时目录中，ResourceIndex的ResourceFile属性记录的是下载到本地的路径
            if (localResourceInfo != null)
            {
                resourceCache.DeleteResource(localResourceInfo.ID);
            }
            //2.3 add new record for the updated resource
            string localFileName = resourceCache.SaveResource(localresource, remoteResourceInfo, null);


            //2.4打卡包的情况下，保存资源包中的卡片为独立的scard卡片
            if (remoteResourceInfo.ResourceType == ResourceType.Package)
            {
                // The package must be read from the temporary download here, before that file is
                // deleted further down.
                ResourcePackage resPackage = ResourceAccess.GetResourcePackage(localresource, false);
                if (resPackage != null)
                {
                    foreach (ResourceObject resource in resPackage.Resources)
                    {
                        string zipOrSCard = null;
                        var needPackedFileDel = false;
                        // A member that already has Code.scard in its local folder is cached from
                        // that file as is. Otherwise a card is packed into a temporary file that
                        // the finally block deletes after caching.
                        zipOrSCard = Path.Combine(resource.LocalFilePath, resource.IndexInfo.Code + @".scard");
                        try
                        {
                            if (!File.Exists(zipOrSCard))
                            {
                                zipOrSCard = ResourceAccess.PackResourceFiles(@"", resource.IndexInfo, resource.LocalFilePath, true);
                                needPackedFileDel = true; //delete file after the end of finally
                            }

                            resource.IndexInfo.Usage = ResourceUsage.Card;
                            string cachedfilename = resourceCache.SaveResource(zipOrSCard, resource.IndexInfo, null);
                            resource.IndexInfo.ResourceFile = cachedfilename;

                            // GetDownloadedResIDList rebuilds the whole dictionary from both
                            // caches on each call, so every card costs a full reload. The
                            // assignment then replaces the entry with this in-memory index, which
                            // carries the new ResourceFile.
                            GetDownloadedResIDList()[resource.IndexInfo.ID] = resource.IndexInfo;
                        }
                        catch (Exception ex)
                        {
                            // One failing card is logged and skipped, and the loop goes on with
                            // the remaining members of the package.
                            LogUtil.Log.Error(string.Format("卡包中单张卡片保存失败，卡包ID：{0} 卡片ID：{1}", resPackage.IndexInfo.ID, resource.IndexInfo.ID), ex);
                        }
                        finally
                        {
                            if (needPackedFileDel)
                            {
                                File.Delete(zipOrSCard);
                            }
                        }
                    }
                }
            }

            remoteResourceInfo.ResourceFile = localFileName;
            GetDownloadedResIDList()[remoteResourceInfo.ID] = remoteResourceInfo;

            //2.5 delete the temp file after import into resource cache.
            try
            {
                // A failed delete is only logged; the cached path is still returned.
                File.Delete(localresource);
            }
            catch (System.Exception ex)
            {
                LogUtil.Log.Error(ex);
            }

            return localFileName;
        }

        /// <summary>
        /// Save resource mataData and resource data to the remote server.
        /// </summary>
        /// <param name="isoFileName"></param>
        /// <param name="resourceInfo"></param>
        public string SaveResource(string isoFileName, ResourceIndex resourceInfo, OnResourceProgress onProgress, object userData = null)
        {
            if (resourceInfo == null || !File.Exists(isoFileName))
            {
                return string.Empty;
            }

            ResourceIndex tempResourceInfo = Utils.ObjectCopier.Clone(resourceInfo);
            if (resourceInfo.Status == null)
            {
                tempResourceInfo.Status ="2"; //默认发布成功
            }
            // The descriptor text is blanked, and keywords are lowercased, before anything is sent
            // to the gateway or the cache.
            if (!string.IsNullOrEmpty(tempResourceInfo.ResourceDescriptor))
            {
                tempResourceInfo.ResourceDescriptor = string.Empty;
            }
            if (!string.IsNullOrEmpty(tempResourceInfo.Keywords))
            {
                tempResourceInfo.Keywords = tempResourceInfo.Keywords.ToLower();
            }

            //Check the network and save local
            if (!NetworkAvailable)
            {
                LogUtil.Log.Error("SaveResource: 当前无网络连接");
                if (onProgress != null)
                {
                    onProgress(resourceInfo.ID, (int)ResourceAccessTask.SaveTask, 100, (int)EnumResponseState.Failed, userData);
                }
                return string.Empty;
            }
            if ( onProgress !=null)
            {
                control.AddOnProcessCallBackId(tempResourceInfo.ID, (int)ResourceAccessTask.SaveTask, onProgress, userData);
            }

            string ret = string.Empty;
            try
            {
                // When the server already holds a file with the same MD5, only the metadata is
                // updated, and the server's existing upload time is kept.
                if (UADHelper.HasSameMD5(control.ServiceUri, tempResourceInfo.ID, (int)ResultType.Resource, isoFileName))
                {
                    tempResourceInfo.UploadTime = GetResourceUploadDate(tempResourceInfo.ID);
                    bool state = control.UpdateResourceDescriptor(tempResourceInfo);
                    ret = state ? tempResourceInfo.ID : string.Empty;
                }
                else
                {
                    // A changed file is replaced by delete and re-upload. The upload time is
                    // carried over from the server when the resource existed, otherwise it is the
                    // local current time, formatted by the current culture.
                    bool resourceState = ResourceExists(tempResourceInfo.ID);
                    tempResourceInfo.UploadTime =
                        resourceState ? GetResourceUploadDate(tempResourceInfo.ID) : DateTime.Now.ToString();
                    if (resourceState)
                    {
                        // DeleteResource also removes this ID's local cache record, upload record
                        // and downloaded-list entry. The save below re-adds the first two on
                        // success.
                        DeleteResource(tempResourceInfo.ID);
                    }
                    bool state = control.UploadResource(tempResourceInfo, isoFileName);
                    ret = state ? tempResourceInfo.ID : string.Empty;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(ex);
            }

            if (string.IsNullOrEmpty(ret))
            {
                LogUtil.Log.Error(string.Format("上传失败！资源ID：{0}", tempResourceInfo.ID));
                return ret;
            }
            // ICP uploads are not copied into the local cache and get no upload record, so
            // IsResourceUploaded stays false for them.
            if (resourceInfo.Usage != ResourceUsage.ICP)
            {
                resourceCache.SaveResource(isoFileName, tempResourceInfo, onProgress);
                resourceCache.AddResourceUploadRecord(tempResourceInfo.ID);
            }

            return ret;
        }

        /// <summary>
        /// 保存资源索引
        /// </summary>
        /// <param name="id"></param>
        /// <param name="resourceInfo"></param>
        public void SaveResourceIndexInfo(string id, ResourceIndex resourceInfo)
        {
            if (!NetworkAvailable)
            {
                LogUtil.Log.Error("SaveResourceIndexInfo: 当前无网络连接");
                return;
            }
            if (!string.IsNullOrEmpty(resourceInfo.ResourceDescriptor))
            {
                resourceInfo.ResourceDescriptor = string.Empty;
            }
            resourceInfo.UploadTime = ResourceExists(id) ? GetResourceUploadDate(id) : DateTime.Now.ToString();
            control.UploadResource(resourceInfo, string.Empty);
        }

        /// <summary>
        /// Delete a resource from the remote server.
        /// </summary>
        /// <param name="id"></param>
        public void DeleteResource(string id)
        {
            if (!NetworkAvailable)
            {
                LogUtil.Log.Error("当前无网络连接");
                return;
            }

            if (ResourceExists(id))
            {
                control.DeleteResource(id);
            }
            if (downloadedResList != null && downloadedResList.ContainsKey(id))
            {
                downloadedResList.Remove(id);
            }

            resourceCache.DeleteResourceUploadRecord(id);

            ResourceIndex resInx = resourceCache.GetResourceIndex(id);
            if (resInx != null)
            {
                resourceCache.DeleteResource(resInx.ID);
            }
        }

        /// <summary>
        /// 查询是否可以从远程服务器上更新资源
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsResourceUpdate(string id)
        {
            bool retValue = false;
            if (string.IsNullOrEmpty(id))
            {
                return retValue;
            }

            ResourceIndex localResourceInfo = resourceCache.GetResourceIndex(id);
            if (localResourceInfo == null)
            {
                return retValue;
            }

            if (!NetworkAvailable)
            {
                LogUtil.Log.Error("IsResourceUpdate: 当前无网络连接");
                return retValue;
            }

            ResourceIndex remoteResourceInfo = GetRemoteResourceIndex(id);
            if (remoteResourceInfo == null)
            {
                return retValue;
            }
            try
            {
                if (DateTime.Parse(remoteResourceInfo.LastModified) > DateTime.Parse(localResourceInfo.LastModified))
                {
                    retValue = true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("DownloadResource, parse DateTime error.", ex);
            }
            return retValue;
        }
        #endregion

        #region Support disk access
        /// <summary>
        /// Fetch the resource tree json content from remote server.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetResourceTree(string name)
        {
            if (!NetworkAvailable)
            {
                LogUtil.Log.Error("GetResourceTree: 当前无网络连接");
                return string.Empty;
            }

            string retValue = string.Empty;
            try
            {
                retValue = control.GetResourceDirectory(name, false);//目录json格式
            }
            catch (GatewayProxy.NoResourceDirectory)
            {
                LogUtil.Log.Info("没有找到对应的资源目录");
            }

            if (string.IsNullOrEmpty(retValue))
            {
                LogUtil.Log.Error("从资源网关获取资源树错误，获取信息为空");
                return "";
            }
            return retValue;
        }

        public string SaveResourceTree(string name, string treeJson)
        {
            return string.Empty;
        }

        /// <summary>
        /// Acts on the local tree cache only. An empty name, "1", or any name that
        /// DateTime.TryParse accepts under the current culture is redirected to the fixed key
        /// "bbt20_bookstructure". Any other name, such as "math", is deleted under its own key.
        /// </summary>
        public void DeleteResourceTree(string name)
        {
            DateTime dt;
            if (string.IsNullOrEmpty(name) || name == "1" || DateTime.TryParse(name, out dt))
            {
                resourceCache.DeleteResourceTree("bbt20_bookstructure");
            }
            else
            {
                resourceCache.DeleteResourceTree(name);
            }
        }

        /// <summary>
        /// Returns null offline; otherwise the gateway's result is returned unchanged.
        /// </summary>
        public Book GetBookInfo(string bookCode)
        {
            if (!NetworkAvailable)
            {
                LogUtil.Log.Error("GetBookInfo: 当前无网络连接");
                return null;
            }
            return control.GetBookInfo(bookCode, false);
        }

        /// <summary>
        /// Forwarded to the gateway control with no network check.
        /// </summary>
        public bool CancelTaskByID(string id, int actionType)
        {
            return control.CancelTaskById(id, actionType);
        }

        /// <summary>
        /// Each call rebuilds the downloaded list from both caches, and the ID must be in it with
        /// its file still on disk. FixResourceInfo calls this once per item, so annotating a page
        /// of 20 results makes 20 rebuilds and 40 cache queries. Any exception gives false.
        /// </summary>
        public bool IsResourceDownloaded(string id)
        {
            try
            {
                Dictionary<string, ResourceIndex> list = GetDownloadedResIDList();
                if (list.ContainsKey(id))
                {
                    string file = list[id].ResourceFile;
                    if (File.Exists(file))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.StackTrace, ex);
            }
            return false;
        }

        /// <summary>
        /// Reads the local upload record, which SaveResource adds and DeleteResource removes; the
        /// server is not asked.
        /// </summary>
        public bool IsResourceUploaded(string id)
        {
            return resourceCache.IsResourceUploaded(id);
        }

        /// <summary>
        /// NetDrive cache entries come first, and duplicates by ID are dropped. Paging is applied
        /// to each cache separately, and totalCount ends as the NetDrive query's count because that
        /// query runs second. Example: pageSize 20 with 20 distinct hits in each cache returns 40
        /// items.
        /// </summary>
        public List<ResourceIndex> GetDownloadedResources(ResourceQueryParams queryParam, ref int totalCount, int page = -1, int pageSize = 20)
        {
            List<ResourceIndex> retList = new List<ResourceIndex>();

            // Keyed by resource ID so that an ID present in both caches is added only once.
            Hashtable temp = new Hashtable();
            
            // A fresh NetDrive cache object is opened over the same folder and database on every
            // call.
            RemoteResourceCache resCache = new RemoteResourceCache(ResourceCategory.NetDrive, cacheLocation, resDbFile);
            
            List<ResourceIndex> lstCachedResources = this.resourceCache.QueryResourceList(queryParam, ref totalCount, page, pageSize);

            List<ResourceIndex> resCacheResult = resCache.QueryResourceList(queryParam, ref totalCount, page, pageSize);
            foreach (ResourceIndex index in resCacheResult)
            {
                if (temp.Contains(index.ID) == false)
                {
                    temp.Add(index.ID, index);
                    retList.Add(index);
                }
            }
            foreach (ResourceIndex index in lstCachedResources)
            {
                if (temp.Contains(index.ID) == false)
                {
                    temp.Add(index.ID, index);
                    retList.Add(index);
                }
            }
            return retList;
        }

        /// <summary>
        /// 获取网盘中的资源的下载uri
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public string GetResourceDownloadUrl(string resourceId)
        {
            string downurl = control.GetResDownloadUrl(resourceId, ResultType.Resource);
            return downurl;
        }
        #endregion

        #region Support Thumbnail Access
        /// <summary>
        /// Uses the fixed layout ThumbnailsTempDirectory/"ResourceId"/resourceId, for example id
        /// "abc" maps to &lt;ThumbnailsTempDirectory&gt;\ResourceId\abc. An existing file is
        /// returned offline, or online when its MD5 matches the server's. Otherwise it is deleted
        /// and the path from DownloadResourceThumbnail is returned as is. If that delete fails, the
        /// old file's path is returned. Offline with no local file, the result is empty.
        /// </summary>
        public string DownloadThumbnail(string resourceId, int width, int height)
        {
            bool networkState = NetworkAvailable;
            string filePath = Path.Combine(control.ThumbnailsTempDirectory, "ResourceId", resourceId);
            bool localTempFile = File.Exists(filePath);
            if (localTempFile)
            {
                if (!networkState)
                {
                    return filePath;
                }
                
                if (UADHelper.HasSameMD5(control.ServiceUri, resourceId, (int)ResultType.Thumbnail, filePath))
                {
                    return filePath;
                }
            }

            //delete the temp thumbnails no matter if it is saved
            if (localTempFile)
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error(string.Format("GetRemotalThumbnailPathFromId\r\nDelete TempFile Error filepath:{0}\r\nex.StackTrace:{1}", filePath, ex.StackTrace), ex);
                    return filePath;
                }
            }

            if (!networkState)
            {
                return string.Empty;
            }

            return control.DownloadResourceThumbnail(resourceId, width, height);
        }

        public string GetThumbnailUrl(string resourceId)
        {
            return serverLocation + @"/resourcethumbnail/" + resourceId;
        }

        /// <summary>
        /// paras must be a Hashtable whose "ResourceCategory" entry is a boxed ResourceCategory,
        /// because the cast unboxes it directly. Categories other than School, Remote, Regional and
        /// Provinces go to the temp-folder overload. These four keep thumbnails under
        /// ResourcesPath/thumb in a per-category folder: Regional with id "abc" maps to
        /// ...\thumb\region\abc. Folders are created on demand.
        /// </summary>
        public string DownloadThumbnail(string resourceId, object paras, int width, int height)
        {
            bool networkState = NetworkAvailable;
            Hashtable rsBaseformat = paras as Hashtable;
            ResourceCategory category = (ResourceCategory)rsBaseformat[@"ResourceCategory"];
            if (category != ResourceCategory.School && category != ResourceCategory.Remote &&
                category != ResourceCategory.Regional && category != ResourceCategory.Provinces)
            {
                return DownloadThumbnail(resourceId, width, height);
            }
            string filePath = string.Empty;
            string imgRootPath = Path.Combine(DirectoryStructure.ResourcesPath, @"thumb");
            if (!Directory.Exists(imgRootPath))
            {
                Directory.CreateDirectory(imgRootPath);
            }
            switch (category)
            {
                case ResourceCategory.Remote:
                    string remoteRootPath = Path.Combine(imgRootPath, "remote");

                    if (!Directory.Exists(remoteRootPath))
                    {
                        Directory.CreateDirectory(remoteRootPath);
                    }
                    filePath = Path.Combine(remoteRootPath, resourceId);
                    break;
                case ResourceCategory.Regional:
                    string fieldRootPath = Path.Combine(imgRootPath, "region");
                    if (!Directory.Exists(fieldRootPath))
                    {
                        Directory.CreateDirectory(fieldRootPath);
                    }
                    filePath = Path.Combine(fieldRootPath, resourceId);
                    break;
                case ResourceCategory.Provinces:
                    string provinceRootPath = Path.Combine(imgRootPath, "province");
                    if (!Directory.Exists(provinceRootPath))
                    {
                        Directory.CreateDirectory(provinceRootPath);
                    }
                    filePath = Path.Combine(provinceRootPath, resourceId);
                    break;
                case ResourceCategory.School:
                    string schoolRootPath = Path.Combine(imgRootPath, "school");
                    if (!Directory.Exists(schoolRootPath))
                    {
                        Directory.CreateDirectory(schoolRootPath);
                    }
                    filePath = Path.Combine(schoolRootPath, resourceId);
                    break;
                case ResourceCategory.NetDrive:
                    string netDriveRootPath = Path.Combine(imgRootPath, "netDrive");
                    if (!Directory.Exists(netDriveRootPath))
                    {
                        Directory.CreateDirectory(netDriveRootPath);
                    }
                    filePath = Path.Combine(netDriveRootPath, string.Format(@"{0}.png", resourceId));
                    return filePath;
            }

            // Reuse follows the same rule as the other overload: any local file is used offline,
            // and online only when the server reports the same MD5.
            bool localFile = File.Exists(filePath);
            if (localFile)
            {
                if (!networkState)
                {
                    return filePath;
                }

                if (UADHelper.HasSameMD5(control.ServiceUri, resourceId, (int)ResultType.Thumbnail, filePath))
                {
                    return filePath;
                }
            }

            // Reached both online and offline whenever no local file was reused, so an offline
            // call still asks the gateway control for a thumbnail.
            string tempFile = control.DownloadResourceThumbnail(resourceId, width, height);
            if (File.Exists(tempFile))
            {
                try
                {
                    // The old file is removed before the move because File.Move throws when the
                    // destination exists. If the move fails anyway, the downloaded temp file is
                    // returned in place of the stable path.
                    DelThumbnali(filePath);
                    File.Move(tempFile, filePath);
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error(string.Format("NetDriveProxy GetRemotalThumbnailPathFromId\r\nFileMove TempFile Error filepath:{0}\r\nex.StackTrace:{1}", tempFile, ex.StackTrace), ex);
                    if (!string.IsNullOrEmpty(tempFile) && File.Exists(tempFile))
                    {
                        return tempFile;
                    }
                }
            }

            // Empty only when neither the move nor an earlier copy left a file at the per-category
            // path.
            if (File.Exists(filePath))
            {
                return filePath;
            }

            return string.Empty;
        }


        /// <summary>
        /// Delete errors are logged and swallowed. A file left behind then makes the following
        /// File.Move throw, which sends DownloadThumbnail to its temp-file fallback.
        /// </summary>
        private void DelThumbnali(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(string.Format("GetRemotalThumbnailPathFromId\r\nDelete TempFile Error filepath:{0}\r\nex.StackTrace:{1}", filePath, ex.StackTrace), ex);

            }
        }
        #endregion

        /// <summary>
        /// A gateway-level check made through the control; it is separate from NetworkAvailable,
        /// which only asks the operating system.
        /// </summary>
        public bool IsGatewayProxyAvailable()
        {
            return control.IsGatewayProxyAvailable();
        }

        /// <summary>
        /// Reads only the local tree cache, with no network access; GetBooksResourceStatistics
        /// writes one such entry.
        /// </summary>
        public string GetCachedResourceTree(string name)
        {
            return resourceCache.GetResourceTree(name);
        }

        public void SaveResourceTreeCache(string name, string json)
        {
            resourceCache.SaveResourceTree(name, json);
        }

        /// <summary>
        /// The in-memory list is pruned first, including the members of a package or EBook, and
        /// then the cache record is deleted. The remote server is not touched. If the cache delete
        /// throws, the list is rebuilt from this category's cache and the exception is rethrown.
        /// </summary>
        public void DeleteResourceCache(string resourceId)
        {
            ResourceIndex ri = resourceCache.GetResourceIndex(resourceId);

            DownloadListRemove(ri);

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
        /// Rebuilds from this category's cache only, unlike GetDownloadedResIDList, which also adds
        /// NetDrive entries.
        /// </summary>
        private void RollBackDownloadList()
        {
            int resCount = 0;
            List<ResourceIndex> listCachedResource = this.resourceCache.QueryResourceList(new ResourceQueryParams(), ref resCount);
            downloadedResList = new Dictionary<string, ResourceIndex>();
            foreach (ResourceIndex sourceIndex in listCachedResource)
            {
                if (!downloadedResList.ContainsKey(sourceIndex.ID))
                {
                    lock (downloadedResList)
                    {
                        downloadedResList.Add(sourceIndex.ID, sourceIndex);
                    }
                }
            }
        }

        /// <summary>
        /// For an EBook or Package record, the package is opened from that record and each member
        /// ID is removed, and then the record's own ID is removed. Any exception is logged only, so
        /// the list can be left partly pruned.
        /// </summary>
        private void DownloadListRemove(ResourceIndex ri)
        {
            try
            {
                if (ri != null)
                {
                    if (ri.Usage == ResourceUsage.EBook || ri.ResourceType == ResourceType.Package)
                    {
                        ResourcePackage rp = ResourceAccess.GetResourcePackage(ri, null, false);
                        if (rp != null)
                        {
                            string resId;
                            foreach (ResourceObject ro in rp.Resources)
                            {
                                resId = ro.IndexInfo.ID;
                                if (downloadedResList.Keys.Contains(resId))
                                {
                                    downloadedResList.Remove(resId);
                                }
                            }
                        }
                    }
                }

                if (downloadedResList != null && downloadedResList.Keys.Contains(ri.ID))
                {
                    downloadedResList.Remove(ri.ID);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(string.Format("DownloadListRemove Error[{0}]", ex.Message));
            }
        }

        /// <summary>
        /// Deletes the whole UADDirectory tree and then the cache's files. If the tree delete
        /// throws, for example because a file is locked, ClearCacheFiles is skipped for that call.
        /// The finally block recreates the directory in every case, so later downloads find it
        /// present.
        /// </summary>
        public void DeleteTempFiles()
        {
            try
            {
                if (Directory.Exists(control.UADDirectory))
                {
                    GatewayProxy.UADHelper.DeleteFileOrDir(new DirectoryInfo(control.UADDirectory));
                }
                this.resourceCache.ClearCacheFiles();
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(string.Format("DeleteTempData {0}目录中文件被占用！", control.UADDirectory), ex);
            }
            finally
            {
                if (!Directory.Exists(control.UADDirectory))
                {
                    Directory.CreateDirectory(control.UADDirectory);
                }
            }
        }

        /// <summary>
        /// 获取大书包模式下的书籍资源统计
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, int> GetBooksResourceStatistics()
        {
            var stat = control.GetBooksResourceStatistics();
            if (stat != null)
            {
                var statJson = SerializeUtil.SerializeToJSON(stat);
                SaveResourceTreeCache("bbt20_bookstructure_stat", statJson);
            }
            return stat;
        }

        public Dictionary<string, Dictionary<string, int>> GetBookDirectoryResourceStatistics(string bookCode)
        {
            return control.GetBookDirectoryResourceStatistics(bookCode);
        }

        #region privated Tools
        /// <summary>
        /// Sets ViewData["updated"] only for downloaded items with a remote LastModified and a
        /// cache record. It is set when the local date is empty or unparsable, when the remote date
        /// is later than the local one, or when both checksums exist and differ. An unparsable
        /// remote date sets nothing. ViewData must not be null here.
        /// </summary>
        private void FixResourceInfo(ResourceIndex indexInfo, ResourceCategory category)
        {
            if (indexInfo == null)
            {
                return;
            }

            // AutoFixInfor runs on every non-null item, whether or not it was ever downloaded;
            // only the update flag depends on the cache.
            indexInfo.AutoFixInfor(category);
            //设置更新标记
            // 查询出本地资源数据后，查看资源是否需要更新，更新依据是资源索引中的lastmodified(如果不为空则与本地lastmodified比较)，
            // 如果为空则根据资源数据的md5值判断(远程md5与本地md5比较)。
            if (!string.IsNullOrEmpty(indexInfo.LastModified) && IsResourceDownloaded(indexInfo.ID))
            {
                ResourceIndex localSource = resourceCache.GetResourceIndex(indexInfo.ID);
                if (localSource == null)
                {
                    return;
                }
                //远程时间不为空，本地时间为空
                if (string.IsNullOrEmpty(localSource.LastModified))
                {
                    indexInfo.ViewData["updated"] = true;
                    return;
                }
                System.DateTime remote;
                if (DateTime.TryParse(indexInfo.LastModified, out remote))
                {
                    System.DateTime local;
                    if (DateTime.TryParse(localSource.LastModified, out local))
                    {
                        if (remote > local)
                        {
                            indexInfo.ViewData["updated"] = true;
                            return;
                        }

                        // Reached only when the remote date is not later than the local one.
                        // Example: equal dates with checksums "x" remote and "y" local set the
                        // flag, while a missing checksum on either side skips this check.
                        if (localSource.ViewData.ContainsKey("checksum") && indexInfo.ViewData.ContainsKey("checksum") 
                            && indexInfo.ViewData["checksum"] as string != localSource.ViewData["checksum"] as string)
                        {
                            indexInfo.ViewData["updated"] = true;
                            return;
                        }
                    }
                    else
                    {
                        indexInfo.ViewData["updated"] = true;
                    }
                }
            }
        }

        /// <summary>
        /// A null list is ignored; items are annotated in order, and each one may trigger a
        /// downloaded-list rebuild.
        /// </summary>
        private void FixResourceInfo(List<ResourceIndex> listResource, ResourceCategory category)
        {
            if (listResource == null)
            {
                return;
            }

            foreach (ResourceIndex indexInfo in listResource)
            {
                FixResourceInfo(indexInfo, category);
            }
        }

        /// <summary>
        /// Builds the 32 field paths passed to SearchByPage, each mapped to the value 1.
        /// Hashtable.Add throws on a repeated key, so adding a path that is already listed would
        /// make the constructor throw.
        /// </summary>
        private void InitResourceQualificationTable()
        {
            resourceQualificationTable = new Hashtable();
            resourceQualificationTable.Add(@"md5",1);
            resourceQualificationTable.Add(@"length",1);
            resourceQualificationTable.Add(@"filemeta.category", 1);
            resourceQualificationTable.Add(@"filemeta.book.category",1);
            resourceQualificationTable.Add(@"filemeta.book.publisher",1);
            resourceQualificationTable.Add(@"filemeta.book.code",1);
            resourceQualificationTable.Add(@"filemeta.book.title",1);
            resourceQualificationTable.Add(@"filemeta.book.grade",1);
            resourceQualificationTable.Add(@"filemeta.book.tchid",1);
            resourceQualificationTable.Add(@"filemeta.book.volumn",1);

            resourceQualificationTable.Add(@"filemeta.book.id",1);
            resourceQualificationTable.Add(@"filemeta.book.subject",1);
            resourceQualificationTable.Add(@"filemeta.code", 1);
            resourceQualificationTable.Add(@"filemeta.usage",1);
            resourceQualificationTable.Add(@"filemeta.title", 1);
            resourceQualificationTable.Add(@"filemeta.resourcetype",1);
            resourceQualificationTable.Add(@"filemeta.lastmodified", 1);
            resourceQualificationTable.Add(@"filemeta.resourcefile",1);
            resourceQualificationTable.Add(@"filemeta.author",1);
            resourceQualificationTable.Add(@"filemeta.packagecode",1);
            resourceQualificationTable.Add(@"filemeta.createtime", 1);
            resourceQualificationTable.Add(@"filemeta.course", 1);
            resourceQualificationTable.Add(@"filemeta.version", 1);

            resourceQualificationTable.Add(@"filemeta.id",1);
            resourceQualificationTable.Add(@"filemeta.description", 1);
            resourceQualificationTable.Add(@"filemeta.keywords",1);
            resourceQualificationTable.Add(@"filemeta.unit", 1);
            resourceQualificationTable.Add(@"filemeta.status", 1);
            resourceQualificationTable.Add(@"filemeta.uploadtime",1);
            resourceQualificationTable.Add(@"filemeta.belongtodirectory",1);
            resourceQualificationTable.Add(@"filemeta.localname", 1);

            resourceQualificationTable.Add(@"previewfile",1);
        }

        /// <summary>
        /// Discards and rebuilds the dictionary every call: this category's cache first, then
        /// NetDrive. On duplicate IDs the first entry is kept.
        /// </summary>
        private Dictionary<string, ResourceIndex> GetDownloadedResIDList()
        {
            int count = 0;
            // The previous dictionary is dropped, not cleared, so any reference to the old
            // instance keeps its old contents.
            this.downloadedResList = new Dictionary<string, ResourceIndex>();
            List<ResourceIndex> listCachedResource = this.resourceCache.QueryResourceList(new ResourceQueryParams(), ref count);
            foreach (ResourceIndex sourceIndex in listCachedResource)
            {
                if (!this.downloadedResList.ContainsKey(sourceIndex.ID))
                {
                    lock (this.downloadedResList)
                    {
                        this.downloadedResList.Add(sourceIndex.ID, sourceIndex);
                    }
                }
            }
            // count is reused; after this query it holds the NetDrive count, and it is not
            // returned.
            RemoteResourceCache resCache = new RemoteResourceCache(ResourceCategory.NetDrive, this.cacheLocation, this.resDbFile);
            List<ResourceIndex> listResCacheResource = resCache.QueryResourceList(new ResourceQueryParams(), ref count);
            foreach (ResourceIndex sourceIndex in listResCacheResource)
            {
                if (!this.downloadedResList.ContainsKey(sourceIndex.ID))
                {
                    lock (this.downloadedResList)
                    {
                        this.downloadedResList.Add(sourceIndex.ID, sourceIndex);
                    }
                }
            }
            return this.downloadedResList;

        }

        /// <summary>
        /// Only reverses the input order into a new list and never reads UploadTime. Input [a, b,
        /// c] returns [c, b, a], which is descending by upload time only if the input was
        /// ascending.
        /// </summary>
        private List<ResourceIndex> SortByUploadTime(List<ResourceIndex> lstResource)
        {
            //成功按照降序排列
            List<ResourceIndex> reversedlist = new List<ResourceIndex>();
            for (int idx = lstResource.Count - 1; idx > -1; idx--)
            {
                reversedlist.Add(lstResource[idx]);
            }
            return reversedlist;
        }

        /// <summary>
        /// Fetches just the filemeta.uploadtime field through UADHelper against ServiceUri. A
        /// missing or null field gives an empty string; any other value is returned through
        /// ToString.
        /// </summary>
        private string GetResourceUploadDate(string resourceId)
        {
            Hashtable searchResult = UADHelper.GetResourceIndexSpecifiedProperty(resourceId, control.ServiceUri, new string[] { @"filemeta.uploadtime" });
            if (searchResult != null && searchResult.ContainsKey(@"filemeta.uploadtime"))
            {
                if (searchResult[@"filemeta.uploadtime"] != null)
                {
                    return searchResult[@"filemeta.uploadtime"].ToString();
                }
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Rewrites every BelongToDirectory that is not an integer to "0" on the caller's objects,
        /// then sorts numerically by directory and, within a directory, by UploadTime compared as
        /// strings. Example: directories "3", "x", "1" end up ordered as "0" (formerly "x"), "1",
        /// "3".
        /// </summary>
        private List<ResourceIndex> SortResouceByDirectory(List<ResourceIndex> resIndexList)
        {
            int iRelustInt;
            for (int i = 0; i < resIndexList.Count; i++)
            {
                if (!int.TryParse(resIndexList[i].BelongToDirectory, out iRelustInt))
                {
                    resIndexList[i].BelongToDirectory = "0";
                }
            }

            var indexs = from res in resIndexList orderby Convert.ToInt32(res.BelongToDirectory), res.UploadTime select res;

            return indexs.ToList();
        }

        /// <summary>
        /// 根据传入的资源类型，组合资源类型
        /// 原理：拼接字符串，排除的类型用"|"分开;
        /// </summary>
        /// <param name="resourceTypeList"></param>
        /// <param name="excludeResourceTypeList"></param>
        /// <returns></returns>
        private string AnalyzeResourceTypeList(List<ResourceType> resourceTypeList, List<ResourceType> excludeResourceTypeList)
        {
            StringBuilder typelists = new StringBuilder();

            BuilderTypeList(ref typelists, resourceTypeList);
            typelists.Append('|');
            BuilderTypeList(ref typelists, excludeResourceTypeList);

            string ret = typelists.ToString();

            if (ret == "|") return string.Empty;

            return ret;
        }

        /// <summary>
        /// 根据前台传的排序字段和顺序，生成mongo排序字符串
        /// </summary>
        /// <param name="orderField"></param>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        private string AnalyzeOrderConditions(string orderField, string orderBy)
        {
            if (string.IsNullOrEmpty(orderField) || string.IsNullOrEmpty(orderBy))
            {
                return string.Empty;
            }

            string orderResult = string.Empty;
            int orderFlag;
            switch (orderField)
            {
                case "title":
                    orderResult = "'filemeta.title'";
                    break;
                case "author":
                    orderResult = "'filemeta.author'";
                    break;
                case "uploadtime":
                    orderResult = "'uploadDate'";
                    break;
                case "score":
                    orderResult = "'statistics.score'";
                    break;
                case "downloadcount":
                    orderResult = "'statistics.downloadcount'";
                    break;
                case "viewcount":
                    orderResult = "'statistics.viewcount'";
                    break;
                case "size":
                    orderResult = @"'length'";
                    break;
                default:
                    return string.Empty;
            }

            orderFlag = 0;

            switch (orderBy)
            {
                case "asc":
                    orderFlag = 1;
                    break;
                case "desc":
                    orderFlag = -1;
                    break;
                default:
                    orderFlag = -1;
                    break;
            }
            // Sorting by uploadtime already uses uploadDate, so the secondary uploadDate key is
            // added only for the other fields.
            if (orderField == @"uploadtime")
            {
                return string.Format(@"[({0} , {1})]", orderResult, orderFlag);
            }

            return string.Format(@"[({0} , {1}), ('uploadDate' , -1)]", orderResult, orderFlag);
        }

        /// <summary>
        /// 列表转字符串
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="resList"></param>
        private void BuilderTypeList(ref StringBuilder sb, List<ResourceType> resList)
        {
            if (resList == null || resList.Count == 0)
            {
                return;
            }

            foreach (ResourceType res in resList)
            {
                sb.Append(((int)res).ToString());
                sb.Append(',');
            }
            sb.Remove(sb.Length - 1, 1);

        }

        /// <summary>
        /// Only a ResourceTaskItemDownload whose task parameters name NetDrive yields a URL. The
        /// response body of an empty POST to the interface URL is used as the download URL, and ""
        /// comes back on any failure.
        /// </summary>
        private string GetDownloadUrl(object userData)
        {
            string downloadUrl = string.Empty;

            if (userData is ResourceTaskItemDownload)
            {
                ResourceTaskItemDownload dataItem = userData as ResourceTaskItemDownload;
                //提取下载任务路径
                ResourceAccessQueue task = null;
                Hashtable hstpara = null;
                // A new ResourceCategory is the enum's zero value, so without a "ResourceCategory"
                // parameter the category stays at that default and no URL is fetched unless that
                // default is NetDrive.
                ResourceCategory category = new ResourceCategory();
                string getFileDownUrl = string.Empty;
                if (dataItem.Task != null)
                {
                    task = dataItem.Task;
                }
                if (task.UserParas != null)
                {
                    hstpara = task.UserParas;
                }
                if (hstpara != null && hstpara.Contains(@"ResourceCategory"))
                {
                    string temp = hstpara[@"ResourceCategory"].ToString();
                    // The stored parameter is turned into text and parsed back, so it may be held
                    // either as the enum itself or as its name or number in string form.
                    category = (ResourceCategory)Enum.Parse(typeof(ResourceCategory), temp);
                }
                //根据类型走不同的地址

                //网盘
                if (category == ResourceCategory.NetDrive)
                {
                    getFileDownUrl = hstpara[@"GetFileDownloadUrlInterfaceUrl"].ToString();
                    downloadUrl = Post(getFileDownUrl, "", Encoding.UTF8);
                }
            }
            return downloadUrl;
        }

        /// <summary>
        /// Reads the task parameters the same way GetDownloadUrl does, but returns the
        /// ResourceIndex stored under "ResourceIndex" for NetDrive tasks. Every other case gives
        /// null, and any exception is logged and also gives null.
        /// </summary>
        private ResourceIndex GetResourceIndexFromUserData(object userData)
        {
            ResourceIndex retValue = null;
            try
            {
                if (userData is ResourceTaskItemDownload)
                {
                    ResourceTaskItemDownload dataItem = userData as ResourceTaskItemDownload;
                    ResourceAccessQueue task = null;
                    Hashtable hstpara = null;
                    ResourceCategory category = new ResourceCategory();
                    string getFileDownUrl = string.Empty;
                    if (dataItem.Task != null)
                    {
                        task = dataItem.Task;
                    }
                    if (task.UserParas != null)
                    {
                        hstpara = task.UserParas;
                    }
                    if (hstpara != null && hstpara.Contains(@"ResourceCategory"))
                    {
                        string temp = hstpara[@"ResourceCategory"].ToString();
                        category = (ResourceCategory)Enum.Parse(typeof(ResourceCategory), temp);
                    }
                    //根据类型走不同的地址

                    //网盘
                    if (category == ResourceCategory.NetDrive)
                    {
                        if (hstpara.Contains(@"ResourceIndex") && hstpara[@"ResourceIndex"] is ResourceIndex)
                        {
                            retValue = hstpara[@"ResourceIndex"] as ResourceIndex;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(ex.StackTrace, ex);
            }
            return retValue;
        }

        /// <summary>
        /// Sends paramData, encoded with dataEncode, as a form-encoded POST body and reads the
        /// whole response with the same encoding. Any exception, including the WebException that
        /// GetResponse throws for an error status, is logged by message only and gives an empty
        /// string.
        /// </summary>
        private static string Post(string postUrl, string paramData, Encoding dataEncode)
        {
            string ret = string.Empty;
            try
            {
                byte[] byteArray = dataEncode.GetBytes(paramData); //转化
                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(new Uri(postUrl));
                webReq.Method = "POST";
                webReq.ContentType = "application/x-www-form-urlencoded";

                webReq.ContentLength = byteArray.Length;
                Stream newStream = webReq.GetRequestStream();
                newStream.Write(byteArray, 0, byteArray.Length);//写入参数
                newStream.Close();
                HttpWebResponse response = (HttpWebResponse)webReq.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), dataEncode);
                ret = sr.ReadToEnd();
                sr.Close();
                response.Close();
                newStream.Close();

                return ret;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(ex.Message);
            }
            return ret;
        }
        #endregion
    }
}
