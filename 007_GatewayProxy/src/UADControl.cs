/*
 * Acts as a client for a remote resource service. Each public method packs its request into a
 * Hashtable and hands it to a shared TaskPool with a TaskType and a base URI. It then reads the
 * task's TaskInfos and turns ErrorCode, TaskResult or an HTTP status into a return value. The pool
 * is one static instance: the first object built subscribes to it, and its completed, failed,
 * canceled and progress events all lead into ProcessCallBack. Callers who want progress register
 * an ID, a direction and a callback through AddOnProcessCallBackId; ProcessCallBack matches pool
 * reports against these static registrations and drops each one once a final code has been sent.
 * Each instance downloads into its own folder, which its finalizer deletes, while thumbnails go to
 * a folder that all instances share.
 */
using System;
using System.Net;
using System.Collections;
using Model;
using Utils;
using System.Collections.Generic;
using System.IO;
using GatewayProxy.Interface;
using System.Configuration;
using System.Drawing;
using CommonUtils;
using System.Web;
using Newtonsoft.Json;


namespace GatewayProxy
{
    #region UADControlType

    /// <summary>
    /// Most state (timeouts, task limits, the pool and progress registrations) is static, so a
    /// setting or registration made through one instance applies to all of them. Only the two URIs
    /// and the download folder belong to each instance.
    /// </summary>
    public class UADControl
    {

        #region CONST
        public static string Token = "";

        #endregion

        #region Config


        /// <summary>
        /// Milliseconds, as the HttpTimeOut summary says, so 180000 is three minutes. The setter
        /// rejects negative values but accepts zero.
        /// </summary>
        private static int httpTimeOut = 180000;  //HTTP超时
        /// <summary>
        /// Seconds, as the ReadOrWriteFromUriTimeOut summary says, so the default of 30 is half a
        /// minute.
        /// </summary>
        private static int readOrWriteFromUriTimeOut = 30; //读写数据超时

        private static int taskProcessCallBackTime = 1000;
        /// <summary>
        /// Read and written through SingleTaskThreads, whose setter accepts 0 through 10.
        /// </summary>
        private static int singleTaskThreads = 1; // 单个任务开启线程数
        /// <summary>
        /// The MaxActivedTasks setter stores values 0 through 10 here. It passes a new value on to
        /// the pool only when a pool already exists.
        /// </summary>
        private static int maxActivedTasks = 5;//最大活动任务数
        #endregion

        #region progress 

        /// <summary>
        /// Guards the one-time creation of the shared pool and its event subscription in
        /// BindEvents.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// Guards resourceIDList and progressEventDict together. Both AddOnProcessCallBackId and
        /// ProcessCallBack take this lock before touching either collection, so the two are always
        /// changed as a pair.
        /// </summary>
        private static object addProgressLockObj = new object();

        /// <summary>
        /// Key for one progress registration. As a struct with no Equals override, it compares by
        /// all three fields, userData included. A dictionary key therefore can only be rebuilt from
        /// a stored copy, not from an ID and a type alone.
        /// </summary>
        internal struct TaskIdAndType
        {
            internal string id;
            internal TaskType type;
            internal object userData;
            internal TaskIdAndType(string id, TaskType type, object userData)
            {
                this.id = id;
                this.type = type;
                this.userData = userData;
            }
        }
        /// <summary>
        /// Lets ProcessCallBack find the stored key from the ID and type of a report, because the
        /// dictionary key also holds userData. Each entry here has a matching dictionary entry, and
        /// the two are added and removed together.
        /// </summary>
        private static List<TaskIdAndType> resourceIDList = new List<TaskIdAndType>();
        /// <summary>
        /// Maps each registered key to the callback that receives (id, resType, percent, retcode,
        /// userData).
        /// </summary>
        private static Dictionary<TaskIdAndType, OnResourceProgress> progressEventDict = new Dictionary<TaskIdAndType, OnResourceProgress>();
        #endregion

        /// <summary>
        /// Base URI with the resource service path appended. Most requests are sent here; only the
        /// cloud search uses serviceHostUri.
        /// </summary>
        private string serviceUri;

        /// <summary>
        /// 资源接口地址;
        /// </summary>
        public string ServiceUri
        {
            get
            {
                return serviceUri;
            }
            set
            {
                // Example: setting a base of "api/" stores "api/resourceservice/" here and keeps
                // "api/" as the host URI. A null base, such as a missing config key, leaves just
                // "resourceservice/", because C# treats null as empty when concatenating strings.
                serviceUri = value + RESOURCE_SERVICE_PATH;
                serviceHostUri = value;
            }
        }

        /// <summary>
        /// One pool shared by every instance. It is assigned only inside BindEvents and only while
        /// it is still null.
        /// </summary>
        private static TaskPool _pool;

        /// <summary>
        /// 内网访问通道
        /// </summary>
        private string serviceHostUri;

        #region PATH


        /// <summary>
        /// UAD临时文件目录；
        /// </summary>
        private string dir = DirectoryStructure.TempPath + Path.DirectorySeparatorChar + "RemoteTempDir";
        /// <summary>
        ///  UAD临时文件目录；
        /// </summary>
        public string UADDirectory
        {
            get
            {
                return dir;
            }
        }

        /// <summary>
        /// 资源下载目录；
        /// </summary>
        private string dataTempDirectory;

        /// <summary>
        ///  资源下载目录；
        /// </summary>
        public string DataTempDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(dataTempDirectory))
                {
                    // The GUID is created on the first read and kept, so every later read returns
                    // the same folder, such as <dir>/RemoteTempData/<guid>. Each instance
                    // therefore downloads into a folder of its own, and the finalizer removes that
                    // folder.
                    dataTempDirectory = Path.Combine(dir, "RemoteTempData", Guid.NewGuid().ToString());
                }
                return dataTempDirectory;
            }
        }

        /// <summary>
        /// 缩略图下载目录
        /// </summary>
        public string ThumbnailsTempDirectory
        {
            get
            {
                // Shared by all instances and rebuilt on every read. The finalizer does not remove
                // it, unlike the data folder.
                return Path.Combine(dir, "RemoteTempThumbnails");
            }
        }

        /// <summary>
        /// 资源描述下载目录
        /// </summary>
        public string ResourceDescriptorTempDirectory
        {
            get
            {
                // Unlike the data and thumbnail folders, the constructor does not create this one.
                return Path.Combine(dir, "RemoteResourceDescriptors");
            }
        }

        /// <summary>
        /// Appended by the ServiceUri setter, so once that setter has run, ServiceUri always ends
        /// with '/'.
        /// </summary>
        const string RESOURCE_SERVICE_PATH = "resourceservice/";

        #endregion
        

        public UADControl()
        {
            // The first read of DataTempDirectory here fixes this instance's GUID folder and
            // creates it on disk before any download can use it.
            if (!Directory.Exists(DataTempDirectory))
            {
                Directory.CreateDirectory(DataTempDirectory);
            
            }
            if (!Directory.Exists(ThumbnailsTempDirectory))
            {
                Directory.CreateDirectory(ThumbnailsTempDirectory);
            }

            try
            {
                // A missing key gives null rather than an exception, so the catch only handles
                // failures to read the configuration itself. In either case the object is still
                // built.
                ServiceUri = ConfigurationManager.AppSettings["ClientSettingsProvider.ServiceUri"];
            }
            catch (Exception e)
            {
                LogUtil.Log.Error(string.Format("ex.StackTrace:{0}, 读取AppSetting错误，没有ClientSettingsProvider.ServiceUri配置项", e.StackTrace), e);
            }

            // Runs last and outside the try, so the pool subscription happens even when the
            // configuration read has failed.
            BindEvents();
        }

        /// <summary>
        /// 超时时间(毫秒)
        /// </summary>
        public static int HttpTimeOut
        {
            get { return httpTimeOut; }
            set
            {
                // Zero is accepted; only negative values throw.
                if (value < 0)
                {
                    throw new ConfigException("超时时间不能小于0");
                }
                httpTimeOut = value;
            }
        }

        /// <summary>
        /// 读写数据超时(秒)
        /// </summary>
        public static int ReadOrWriteFromUriTimeOut
        {
            get { return readOrWriteFromUriTimeOut; }
            set
            {
                if (value < 0)
                {
                    new ConfigException("超时时间不能小于0");
                    return;
                }
                readOrWriteFromUriTimeOut = value;
            }
        }

        /// <summary>
        /// No range check; any value is stored as given.
        /// </summary>
        public static int TaskProcessCallBackTime
        {
            get { return taskProcessCallBackTime; }
            set { taskProcessCallBackTime = value; }
        }

        public static int MaxActivedTasks
        {
            get
            {
                return maxActivedTasks;
            }
            set
            {
                // Values 0 through 10 pass this check. The new value is stored and then given to
                // an existing pool, so a running pool takes up the new limit.
                if (value > 10 || value < 0)
                {
                    throw new ConfigException("最大活动任务数只能为1-10之间");
                }
                maxActivedTasks = value;
                if (_pool != null)
                {
                    _pool.setMaxActivedTasks(maxActivedTasks);
                }
            }
        }

        /// <summary>
        /// Same 0 to 10 range as MaxActivedTasks, but this setter only stores the value and does
        /// not pass it to the pool.
        /// </summary>
        internal static int SingleTaskThreads
        {
            get
            {
                return singleTaskThreads;
            }
            set
            {
                if (value > 10 || value < 0)
                {
                    throw new ConfigException("单任务最大线程只能为1-10之间");
                }
                singleTaskThreads = value;
            }
        }
       
        #region private
        private void BindEvents()
        {
            lock (lockObj)
            {
                // Only the first instance subscribes, so its handlers serve every instance. This
                // works because ProcessCallBack reads only static registrations. The lock stops
                // two constructors on different threads from subscribing twice.
                if (_pool == null)
                {
                    _pool = TaskPool.GetInstance();
                    _pool.OnTaskCompletedEvent += OnTaskCompleted;
                    _pool.OnTaskFailedEvent += OnTaskFailed;
                    _pool.OnTaskCanceledEvent += OnTaskCanceled;      
                    _pool.OnTaskProcessChanagedEvent += OnTaskProcess;
                }
            }
        }



        private void ProcessCallBack(TaskInfos infos)
        {
            // Null reports are ignored.
            if (null == infos)
            {
                return;
            }

            // The switch below sets this flag for every final status. A TaskInfos object that is
            // reported again after that, for example through both the progress and the failed
            // events, gets no second callback.
            if (infos.TaskFinished)
            {
                return;
            }
            lock (addProgressLockObj)
            {

                TaskIdAndType propressIDAndType = new TaskIdAndType();
                // Linear search for a registration with the same ID and type. The stored entry is
                // taken so that its userData becomes part of the key used below.
                for (int i = 0, len = resourceIDList.Count; i < len; i++)
                {
                    if (infos.ID == resourceIDList[i].id && infos.TaskType == resourceIDList[i].type)
                    {
                        propressIDAndType = resourceIDList[i];
                        break;
                    }

                }
                // A default struct has a null id, so this check catches a search that found
                // nothing. Reports for tasks that were never registered, or that arrive before
                // registration, are dropped here.
                if (string.IsNullOrEmpty(propressIDAndType.id) || !progressEventDict.ContainsKey(propressIDAndType))
                {
                    return;
                }
                string resourceID = infos.ID;
                // resType reports 1 for uploads and 2 for downloads. Any other task type would
                // keep 0 and a percent of 0, but registration only creates these two types.
                int resType = 0;
                // Starts at -1, but the switch below sets it in every branch.
                int retcode = -1;
                int percent = 0;
                // Return codes, as 004 and 029 read them: 0 failed, 1 still running, 2 completed,
                // 3 canceled. Only code 1 leaves the task open for more reports.
                switch (infos.TaskStatus)
                {
                    case TaskStatus.Completed:
                        {
                            infos.TaskFinished = true;
                            retcode = 2;
                        }
                        break;
                    case TaskStatus.Canceled:
                        {
                            infos.TaskFinished = true;
                            retcode = 3;
                        }

                        break;
                    case TaskStatus.Failed:
                        {
                            infos.TaskFinished = true;
                            retcode = 0;
                        }
                        break;
                    default:
                        {
                            retcode = 1;
                        }
                        break;
                }
                // The infos object is cast to the subtype that matches its TaskType so the byte
                // counters can be read.
                switch (infos.TaskType)
                {
                    case TaskType.DownloadResource:
                        {


                            DownloadTaskInfos downloadInfo = (DownloadTaskInfos)infos;
                            resType = 2;
                            // A size of zero would divide by zero, so it reports 0%. Otherwise,
                            // for example, 1500 of 4000 bytes gives 150000 / 4000, which is 37
                            // once the fraction is dropped.
                            if (downloadInfo.FileSize == 0)
                            {
                                percent = 0;
                            }
                            else
                            {
                                percent = (int)(downloadInfo.DownloadedSize * 100 / downloadInfo.FileSize);
                            }

                        }

                        break;
                    case TaskType.UploadResource:
                        {

                            UploadTaskInfos uploadInfo = (UploadTaskInfos)infos;
                            resType = 1;
                            // Same guard and rounding down as the download branch. For example,
                            // 999 of 1000 bytes reports 99, so 100 appears only when every byte
                            // has been counted.
                            if (uploadInfo.FileSize == 0)
                            {
                                percent = 0;
                            }
                            else
                            {
                                percent = (int)(uploadInfo.UploadedSize * 100 / uploadInfo.FileSize);
                            }
                            break;
                        }

                }

                // The callback runs while addProgressLockObj is held. Every other progress report
                // waits until it returns, so it should not block or call back into this lock.
                progressEventDict[propressIDAndType](resourceID, resType, percent, retcode, propressIDAndType.userData);
                // Both entries are removed after the callback. A new task with the same ID and
                // type must call AddOnProcessCallBackId again to get reports.
                if (retcode != 1)
                {
                    resourceIDList.Remove(propressIDAndType);
                    progressEventDict.Remove(propressIDAndType);

                }


            }
        }

        #endregion


        #region Events

        /// <summary>
        /// 任务进度回调
        /// </summary>
        /// <param name="infos"></param>
        private void OnTaskProcess(TaskInfos[] infos)
        {
            // Progress batches skip Completed and Canceled entries, which leaves those states to
            // OnTaskCompleted and OnTaskCanceled. Failed and running entries pass through to
            // ProcessCallBack.
            foreach (TaskInfos info in infos)
            {
                if (info.TaskStatus != TaskStatus.Canceled && info.TaskStatus != TaskStatus.Completed)
                {
                    ProcessCallBack(info);
                }
               
            }
        }
        /// <summary>
        /// 任务完成回调
        /// </summary>
        /// <param name="task"></param>
        private void OnTaskCompleted(Task task)
        {
            // The completed, failed and canceled handlers all do the same thing. The status inside
            // TaskInfos, not which event fired, decides the return code.
            TaskInfos infos = task.GetTaskInfos();
            ProcessCallBack(infos);
        }
        /// <summary>
        /// 任务失败回调
        /// </summary>
        /// <param name="task"></param>
        private void OnTaskFailed(Task task)
        {
            TaskInfos infos = task.GetTaskInfos();
            
            ProcessCallBack(infos);
        }
        /// <summary>
        /// 任务取消回调
        /// </summary>
        /// <param name="task"></param>
        private void OnTaskCanceled(Task task)
        {
            TaskInfos infos = task.GetTaskInfos();
            ProcessCallBack(infos);
        }
        #endregion

        #region method

        public bool CancelTaskById(string id, int taskType)
        {
            // The int task type is passed to the pool unchanged, and the pool's answer is returned
            // as it is.
            return _pool.CancelTaskById(id, taskType);
        }

        /// <summary>
        /// 获取随机数以验证接口是否可用
        /// </summary>
        /// <returns></returns>
        public string GetNonce()
        {
            // Asks the resource service for a security code. Login and IsGatewayProxyAvailable
            // both treat an empty reply as failure.
            return HttpWebResponseUtility.GetSecurityCode(ServiceUri);
        }

        public bool IsGatewayProxyAvailable()
        {
            // Any non-empty nonce counts as available; the value itself is not used.
            string nonce = GetNonce();  
            if (!string.IsNullOrEmpty(nonce))
            {                
                return true;
            }
            return false;
        }

        /// <summary>
        /// 下载资源
        /// </summary>
        /// <param name="resourceID"> 资源ID </param>
        public string DownloadResource(string resourceID, string url = "")
        {

            // Downloads go into this instance's GUID folder. The optional url is sent as UriTo
            // only when it is non-empty.
            Hashtable objParam = new Hashtable();
            objParam.Add("FilePath", DataTempDirectory);
            objParam.Add("ID", resourceID);
            objParam.Add("IDType", IDType.ResourceId);
            objParam.Add("DownloadType", ResultType.Resource);
            if (!string.IsNullOrEmpty(url))
            {
                objParam.Add("UriTo", url);
            }
            // The outcome is read right after StartNewTask returns, from the task's infos. A null
            // task means nothing was started, and the method returns an empty string.
            Task downloadTask = _pool.StartNewTask(objParam, TaskType.DownloadResource, ServiceUri);
            if (null == downloadTask)
            {
                return string.Empty;
            }
            DownloadTaskInfos taskInfo = (DownloadTaskInfos)downloadTask.GetTaskInfos();
            // Folder and file name are joined by plain concatenation, not Path.Combine, so the
            // result is a valid path only when FileTo ends with a separator.
            string filePath = taskInfo.FileTo + taskInfo.FileName;
            if (taskInfo.ErrorCode == TaskErrorCode.Success)
            {
                return filePath;
            }
            else
            {
                // On any code other than Success, a partial file at that path is deleted and the
                // caller gets an empty string.
                if (File.Exists(filePath))
                {
                    UADHelper.DeleteFileOrDir(new FileInfo(filePath));
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 下载资源缩略图
        /// </summary>
        /// <param name="resourceID"> 资源ID </param>
        /// <param name="width">缩略图宽</param>
        /// <param name="height">缩略图高</param>
        public string DownloadResourceThumbnail(string resourceID, int width, int height)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("FilePath", ThumbnailsTempDirectory);
            objParam.Add("ID", resourceID);
            objParam.Add("IDType", IDType.ResourceId);
            objParam.Add("DownloadType", ResultType.Thumbnail);
            objParam.Add("get_type", "thumbnail");
            // The size is sent as width_height; for example, 120 by 90 becomes "120_90".
            objParam.Add("size", string.Format("{0}_{1}", width, height));
            objParam.Add("ResourceView", ResourceView.RESOURCE_DOWNLOAD_RESOURCEVIEW);
            // Same flow as DownloadResource, but the file goes to the shared thumbnails folder,
            // and get_type and the download type request the thumbnail form.
            Task thumbNailsTask = _pool.StartNewTask(objParam, TaskType.DownloadResourceThumbnail, ServiceUri);
            if (null == thumbNailsTask)
            {
                return string.Empty;
            }
            DownloadTaskInfos taskInfo = (DownloadTaskInfos)thumbNailsTask.GetTaskInfos();
            string filePath = taskInfo.FileTo + taskInfo.FileName;
            if (taskInfo.ErrorCode == TaskErrorCode.Success)
            {
                return filePath;
            }
            else
            {
                if (File.Exists(filePath))
                {
                    UADHelper.DeleteFileOrDir(new FileInfo(filePath));
                }
            }
            return string.Empty;
        }

        public string GetResDownloadUrl(string id, ResultType resultType)
        {
            string resourceView = string.Empty;
            Hashtable objParam = new Hashtable();
            // Resource and Thumbnail each pick a view and a get_type. Any other ResultType leaves
            // the view empty and adds no get_type.
            switch (resultType)
            {
                case ResultType.Resource:
                    resourceView = ResourceView.RESOURCE_DOWNLOAD_RESOURCEVIEW;
                    objParam.Add("get_type", "file");
                    break;
                case ResultType.Thumbnail:
                    resourceView = ResourceView.RESOURCE_THUMBNAIL_RESOURCEVIEW;
                    objParam.Add("get_type", "thumbnail");
                    break;
            }
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", resourceView);
            objParam.Add("Resource", id);
            Task task = _pool.StartNewTask(objParam, TaskType.GetDownloadUrl, ServiceUri);
            TaskInfos taskInfos = task.GetTaskInfos();
            // A URL is returned only when the task succeeded with a non-null result, which
            // ToString turns into the URL. Every other outcome gives an empty string.
            if (null != taskInfos)
            {
                if (taskInfos.TaskResult != null)
                {
                    if (taskInfos.ErrorCode == TaskErrorCode.Success)
                    {
                        string resultUrl = (task == null) ? string.Empty : task.GetTaskInfos().TaskResult.ToString();
                        return resultUrl;
                    }
                }
            }
            return string.Empty;
        }

        public bool AddPublisher(string name, string alias, string code)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.POST);
            objParam.Add("ResourceView", ResourceView.PUBLISHER_RESOURCEVIEW);
            objParam.Add("Resource", code);
            objParam.Add("name", name);
            objParam.Add("alias", alias);
            Task task = _pool.StartNewTask(objParam, TaskType.AddPublisher, ServiceUri);
            if (null == task)
            {
                return false;
            }
            TaskInfos taskInfos = task.GetTaskInfos();
            // Only a boxed HttpStatusCode.Created counts as success. Equals on a boxed enum does
            // not match a plain int 201, and a null task or result also gives false.
            if (null == taskInfos.TaskResult || taskInfos.TaskResult.Equals(HttpStatusCode.Created) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 上传资源
        /// </summary>
        /// <param name="path">资源路径</param>
        /// <param name="timestamp">修改时间</param>
        /// <param name="resourceDir">资源目录</param>
        /// <returns></returns>
        public bool UploadBookDirectory(string path, string timestamp, string resourceDir)
        {
            // A missing file is logged and rejected before any request is built.
            if (!File.Exists(path))
            {
                LogUtil.Log.Warn(string.Format("资源路径不存在，资源路径为：{0}", path));
                return false;
            }
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.POST);
            objParam.Add("ResourceView", ResourceView.RESOURCE_DIRECTORY_RESOURCEVIEW);
            objParam.Add("FilePath", path);
            objParam.Add("lastmodifytime", timestamp);
            objParam.Add("data", "");
            objParam.Add("Metajson", resourceDir);
            // A fixed ID with IDType.BookDirectory, so every call targets the same book-structure
            // record.
            objParam.Add("ID", "bbt20_bookstructure");
            objParam.Add("IDType", IDType.BookDirectory);
            // Joins ServiceUri and the view with exactly one slash. Because the ServiceUri setter
            // always appends a path ending in '/', the first branch is taken once the setter has
            // run.
            string uriTo = ServiceUri.EndsWith("/") ? string.Format("{0}{1}", ServiceUri, ResourceView.RESOURCE_DIRECTORY_RESOURCEVIEW) : string.Format("{0}/{1}", ServiceUri, ResourceView.RESOURCE_DIRECTORY_RESOURCEVIEW);
            objParam.Add("UriTo", uriTo);
            TaskInfos info = null;
            Task task = _pool.StartNewTask(objParam, TaskType.UploadBookDirectory, ServiceUri);
            info = task.GetTaskInfos();
            // Only TaskErrorCode.Success counts; the task result itself is not examined.
            bool uploadResult = (info.ErrorCode == TaskErrorCode.Success);

            return uploadResult;
        }

        /// <summary>
        ///  上传资源
        /// </summary>
        /// <param name="resourceIndex">资源索引表信息</param>
        /// <param name="path">资源路径</param>
        /// <returns></returns>
        public bool UploadResource(ResourceIndex resourceIndex, string path)
        {
            if (!File.Exists(path))
            {
                LogUtil.Log.Warn(string.Format("资源路径不存在，资源路径为：{0}", path));
                return false;
            }
            string resourceID = resourceIndex.ID;
            Hashtable objParam = new Hashtable();
            objParam.Add("ResourceView", ResourceView.REGIONPRESET_ITEMS_RESOURCEVIEW);
            objParam.Add("Method", HttpMethod.POST);
            objParam.Add("FilePath", path);
            // The index is converted to metadata, and UADHelper.GetLowerMetaJson turns that
            // metadata into the JSON sent as Metajson.
            ResourceMetaData metaData = ResourceConverter.ResourceIndexToResourceMetaData(resourceIndex);
            objParam.Add("Metajson", UADHelper.GetLowerMetaJson(metaData));
            objParam.Add("ID", resourceID);
            objParam.Add("IDType", IDType.ResourceId);
            Task task = _pool.StartNewTask(objParam, TaskType.UploadResource, ServiceUri);
            if (null == task)
            {
                return false;
            }
            if (task.GetTaskInfos().ErrorCode != TaskErrorCode.Success)
            {
                return false;
            }
            // The thumbnail upload runs only after the main upload succeeds, and its result is
            // ignored. The method returns true even when the thumbnail path is missing or its
            // upload fails.
            UploadResourceThumbnail(resourceID, resourceIndex.Thumbnail);
            return true;
        }

        /// <summary>
        /// 上传资源时的图片
        /// </summary>
        /// <param name="resourceID"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public string UploadResourceThumbnail(string resourceID, string path)
        {
            if (!File.Exists(path))
            {
                LogUtil.Log.Warn(string.Format("缩略图路径不存在，缩略图路径为：{0}", path));
                return string.Empty;
            }
            // The image is opened only to read its size for the "size" field; for example, 320 by
            // 240 gives "320_240".
            Image thumb = Image.FromFile(path);
            Hashtable previewHashtable = new Hashtable();
            previewHashtable.Add("id", resourceID);
            previewHashtable.Add("without_index", "");
            previewHashtable.Add("file_type", "thumbnail");
            previewHashtable.Add("size", string.Format("{0}_{1}", thumb.Width, thumb.Height));
            // Disposed before the upload because Image.FromFile keeps the file locked until the
            // image is disposed, and the same path is sent as FilePath below.
            thumb.Dispose();

            Hashtable objParam = new Hashtable();
            objParam.Add("ResourceView", ResourceView.RESOURCE_THUMBNAIL_RESOURCEVIEW);
            objParam.Add("Method", HttpMethod.POST);
            objParam.Add("FilePath", path);
            // The preview table, holding the resource ID, the thumbnail file type and the size, is
            // sent as JSON in Metajson.
            objParam.Add("Metajson", JsonConvert.SerializeObject(previewHashtable));
            objParam.Add("ID", resourceID);
            objParam.Add("IDType", IDType.ResourceId);
            Task task = _pool.StartNewTask(objParam, TaskType.UploadResourceThumbnail, ServiceUri);
            if (null == task)
            {
                return string.Empty;
            }
            if (task.GetTaskInfos().ErrorCode == TaskErrorCode.Success)
            {
                // Returns the resource ID on success and an empty string otherwise, so callers
                // test for an empty result.
                return resourceID;
            }
            return string.Empty;
        }

        /// <summary>
        /// 得到下载资源的meta信息
        /// </summary>
        /// <param name="resourceID"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public Hashtable GetMetaFields(string resourceID, params string[] fields)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.PRESET_ITEMS_RESOURCEVIEW);
            objParam.Add("Resource", resourceID);
            // Each non-empty field name maps to 1 in the Qualification table, and null or empty
            // names are skipped. A name listed twice makes Hashtable.Add throw. With no fields, no
            // Qualification entry is sent.
            if (fields != null && fields.Length > 0)
            {
                Hashtable table = new Hashtable();
                foreach (string field in fields)
                {
                    if (!string.IsNullOrEmpty(field))
                        table.Add(field, 1);
                }
                objParam.Add("Qualification", table);
            }
            Task task = _pool.StartNewTask(objParam, TaskType.GetMetaFields, ServiceUri);
            if (null == task)
            {
                return new Hashtable();
            }
            TaskInfos info = task.GetTaskInfos();
            // Any failure gives an empty Hashtable rather than null. A successful result that is
            // not a Hashtable comes back as null from the as-cast.
            if (null == info || null == info.TaskResult || info.ErrorCode != TaskErrorCode.Success)
            {
                return new Hashtable();
            }
            Hashtable retHashtable = info.TaskResult as Hashtable;
            return retHashtable;
        }

        /// <summary>
        /// 得到查询结果
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="pageNo">>=0</param>
        /// <param name="pageSize">==0时，返回所有</param>
        /// <param name="totalCount">总数</param>
        /// <param name="qualification"></param>
        /// <returns></returns>
        public List<ResourceIndex> SearchByPage(ResourceQueryParams queryParams, int pageNo, int pageSize, out int totalCount, out int resultCount, Hashtable qualification = null)
        {
            totalCount = 0;
            // The count helper runs only for queries without a keyword. With a keyword, totalCount
            // starts at 0 and depends only on the server's reply.
            if (string.IsNullOrEmpty(queryParams.Keyword))
            {
                totalCount = UADHelper.SearchResourceCount(queryParams, serviceUri);
            }

            Hashtable objParam = new Hashtable();
            objParam.Add("ResultType", ResultType.Resource);
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.REGIONPRESET_ITEMS_RESOURCEVIEW);
            objParam.Add("pageno", pageNo);
            objParam.Add("pagesize", pageSize);
            objParam.Add("queryparams", queryParams);
            if (qualification != null)
            {
                objParam.Add("qualification", qualification);
            }
            Task searchTask = _pool.StartNewTask(objParam, TaskType.SearchByPage, ServiceUri);

            resultCount = 0;
            if (null == searchTask)
            {
                return new List<ResourceIndex>();
            }
            TaskInfos info = searchTask.GetTaskInfos();
            if (info == null || null == info.TaskResult || info.ErrorCode != TaskErrorCode.Success)
            {
                return new List<ResourceIndex>();
            }

            // The result is read as a three-slot list: [0] is the page of metadata, [1] the total
            // and [2] the number returned. A positive server total replaces the helper's count;
            // for example, a helper count of 40 with a server total of 0 keeps 40, while a server
            // total of 37 gives 37.
            ArrayList rawResult = info.TaskResult as ArrayList;
            if (int.Parse(rawResult[1].ToString()) > 0)
            {
                totalCount = int.Parse(rawResult[1].ToString());
            }
            resultCount = int.Parse(rawResult[2].ToString());
            List<ResourceIndex> result = new List<ResourceIndex>();

            // Each metadata entry is converted to a ResourceIndex, and the server's order is kept.
            foreach (var item in rawResult[0] as List<ResourceMetaData>)
            {
                ResourceIndex resourceIndex = ResourceConverter.ResourceMetaDataToResourceIndex(item);
                result.Add(resourceIndex);
            }
            return result;
        }

        public List<ResourceMetaData> SearchByPageFromMivetro(ResourceQueryParams queryParams, int pageNo, int pageSize, out int totalCount, out int resultCount, Hashtable qualification = null)
        {
            totalCount = 0;
            if (string.IsNullOrEmpty(queryParams.Keyword))
            {
                totalCount = UADHelper.SearchResourceCount(queryParams, serviceUri);
            }

            Hashtable objParam = new Hashtable();
            objParam.Add("ResultType", ResultType.Resource);
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.REGIONPRESET_ITEMS_RESOURCEVIEW);
            objParam.Add("pageno", pageNo);
            objParam.Add("pagesize", pageSize);
            objParam.Add("queryparams", queryParams);
            // Same request as SearchByPage with with_url added. The raw metadata list is returned
            // without conversion.
            objParam.Add("with_url", "True");
            if (qualification != null)
            {
                objParam.Add("qualification", qualification);
            }
            Task searchTask = _pool.StartNewTask(objParam, TaskType.SearchByPage, ServiceUri);

            resultCount = 0;
            if (null == searchTask)
            {
                return new List<ResourceMetaData>();
            }
            TaskInfos info = searchTask.GetTaskInfos();
            if (info == null || null == info.TaskResult || info.ErrorCode != TaskErrorCode.Success)
            {
                return new List<ResourceMetaData>();
            }

            ArrayList rawResult = info.TaskResult as ArrayList;
            if (int.Parse(rawResult[1].ToString()) > 0)
            {
                totalCount = int.Parse(rawResult[1].ToString());
            }
            resultCount = int.Parse(rawResult[2].ToString());
            // Returned as it is, so the caller gets null if slot 0 is not a
            // List<ResourceMetaData>.
            List<ResourceMetaData> result = rawResult[0] as List<ResourceMetaData>;

            return result;
        }

        public List<ResourceIndex> SearchByPageFromYun(ResourceQueryParams queryParams, int pageNo, int pageSize, out int totalCount, out int resultCount, Hashtable qualification = null)
        {
            totalCount = 0;

            Hashtable objParam = new Hashtable();
            objParam.Add("ResultType", ResultType.Resource);
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.RESOURCE_YUN);
            objParam.Add("pageno", pageNo);
            objParam.Add("pagesize", pageSize);
            objParam.Add("queryparams", queryParams);
            if (qualification != null)
            {
                objParam.Add("qualification", qualification);
            }
            // Sent to serviceHostUri, the base without the resource service path, under a
            // different view and task type. There is no keyword-free count call, so totalCount
            // comes only from the reply.
            Task searchTask = _pool.StartNewTask(objParam, TaskType.YunSearchByPage, serviceHostUri);

            resultCount = 0;
            if (null == searchTask)
            {
                return new List<ResourceIndex>();
            }
            TaskInfos info = searchTask.GetTaskInfos();
            if (info == null || null == info.TaskResult || info.ErrorCode != TaskErrorCode.Success)
            {
                return new List<ResourceIndex>();
            }

            ArrayList rawResult = info.TaskResult as ArrayList;
            if (int.Parse(rawResult[1].ToString()) > 0)
            {
                totalCount = int.Parse(rawResult[1].ToString());
            }
            resultCount = int.Parse(rawResult[2].ToString());
            List<ResourceIndex> result = new List<ResourceIndex>();

            foreach (var item in rawResult[0] as List<ResourceMetaData>)
            {
                ResourceIndex resourceIndex = ResourceConverter.ResourceMetaDataToResourceIndex(item);
                result.Add(resourceIndex);
            }
            return result;
        }

        public List<ResourceIndex> SearchByPage(ResourceQueryParams queryParams, int pageNo, int pageSize, out int totalCount, out int resultCount, string locationId, Hashtable qualification = null)
        {
            totalCount = 0;
            if (string.IsNullOrEmpty(queryParams.Keyword))
            {
                totalCount = UADHelper.SearchResourceCount(queryParams, serviceUri);
            }
            Hashtable objParam = new Hashtable();
            objParam.Add("ResultType", ResultType.Resource);
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.REGIONPRESET_ITEMS_RESOURCEVIEW);
            objParam.Add("pageno", pageNo);
            objParam.Add("pagesize", pageSize);
            objParam.Add("queryparams", queryParams);
            // The only difference from the first SearchByPage is this locationid entry in the
            // request.
            objParam.Add("locationid", locationId);
            if (qualification != null)
            {
                objParam.Add("qualification", qualification);
            }
            Task searchTask = _pool.StartNewTask(objParam, TaskType.SearchByPage, ServiceUri);

            resultCount = 0;
            if (null == searchTask)
            {
                return new List<ResourceIndex>();
            }
            TaskInfos info = searchTask.GetTaskInfos();
            if (info == null || null == info.TaskResult || info.ErrorCode != TaskErrorCode.Success)
            {
                return new List<ResourceIndex>();
            }

            ArrayList rawResult = info.TaskResult as ArrayList;
            if (int.Parse(rawResult[1].ToString()) > 0)
            {
                totalCount = int.Parse(rawResult[1].ToString());
            }
            resultCount = int.Parse(rawResult[2].ToString());
            List<ResourceIndex> result = new List<ResourceIndex>();

            foreach (var item in rawResult[0] as List<ResourceMetaData>)
            {
                ResourceIndex resourceIndex = ResourceConverter.ResourceMetaDataToResourceIndex(item);
                result.Add(resourceIndex);
            }
            return result;
        }


        /// <summary>
        /// 搜索资源内容更新
        /// </summary>
        /// <param name="resList"></param>
        /// <returns></returns>
        public string SearchResourceUpdate(List<ResourceIndex> resList)
        {
            List<ResourceUpdateInfo> updateInfoList = new List<ResourceUpdateInfo>();
            foreach (ResourceIndex ri in resList)
            {
                // Entries with no BookCode, or with a type other than Undefined, are checked. An
                // entry that has a book code and Undefined is skipped.
                if (string.IsNullOrEmpty(ri.BookCode) || ri.ResourceType != ResourceType.Undefined)
                {
                    ResourceQueryParams qp = new ResourceQueryParams();
                    qp.Book = ri.BookCode;
                    qp.ResourceType = new List<ResourceType>();
                    qp.ResourceType.Add(ri.ResourceType);
                    int totalCount = 0;
                    int resultCount = 0;
                    // Page 0 with page size 0 asks for every match of this entry's book and type,
                    // and returns the metadata without conversion.
                    List<ResourceMetaData> searchResults = SearchByPageFromMivetro(qp, 0, 0, out totalCount, out resultCount);
                    // An update is reported only when the server holds exactly one match and that
                    // match's ID differs from the local ID. Zero or several matches report
                    // nothing.
                    if (totalCount == 1 && resultCount == 1 && !ri.ID.Equals(searchResults[0].General.ID))
                    {
                        updateInfoList.Add(UADHelper.GetResourceUpdateInfo(searchResults[0]));
                    }
                }
            }
            // The reply is built by hand; for example, one update gives {"total":1,"data":[...]},
            // so total always equals the number of entries in data.
            return string.Format("{{\"total\":{0},\"data\":{1}}}", updateInfoList.Count, SerializeUtil.SerializeToJSON(updateInfoList));
        }

        /// <summary>
        /// 删除资源;
        /// </summary>
        /// <param name="id">资源ID</param>
        /// <returns></returns>
        public bool DeleteResource(string id)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.DELETE);
            objParam.Add("ResourceView", ResourceView.REGIONPRESET_ITEMS_RESOURCEVIEW);
            objParam.Add("Resource", id);
            Task task = _pool.StartNewTask(objParam, TaskType.DeleteResource, ServiceUri);
            if (null == task)
            {
                return false;
            }
            TaskInfos info = task.GetTaskInfos();
            // Success means the result is a boxed HttpStatusCode.OK. A missing task, missing infos
            // or any other status gives false.
            if (null == info || null == info.TaskResult || info.TaskResult.Equals(HttpStatusCode.OK) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 更新资源标签信息;
        /// </summary>
        /// <param name="resourceIndex">资源索引表信息</param>
        /// <returns></returns>
        public bool UpdateResourceDescriptor(ResourceIndex resourceIndex)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("lastmodifytime", "");
            objParam.Add("resourceid", resourceIndex.ID);
            string metaJson = UADHelper.GetLowerMetaJson(resourceIndex);
            // Parsing and serialising again with default settings rewrites the JSON in compact
            // form before it is sent.
            metaJson = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(metaJson));
            // Every '+' becomes %2b, the percent-encoded plus, because a bare '+' reads as a space
            // when form or query data is decoded.
            metaJson = metaJson.Replace("+", "%2b");
            objParam.Add("filemeta", metaJson);
            objParam.Add("ResourceView", ResourceView.PRESET_ITEMS_RESOURCEVIEW);
            objParam.Add("Resource", resourceIndex.ID);

            Task task = _pool.StartNewTask(objParam, TaskType.UpdateResourceDescriptor, ServiceUri);
            if (null == task)
            {
                return false;
            }
            TaskInfos info = task.GetTaskInfos();
            if ((info == null) || (info.TaskResult == null) || (info.ErrorCode != TaskErrorCode.Success))
            {
                LogUtil.Log.Error("更新资源meta信息错误");
                return false;
            }

            // The thumbnail is uploaded again only when a path is set, and its outcome does not
            // change the true result.
            if (!string.IsNullOrEmpty(resourceIndex.Thumbnail))
            {
                UploadResourceThumbnail(resourceIndex.ID, resourceIndex.Thumbnail);
            }
            return true;
        }

        /// <summary>
        /// 得到资源描述
        /// </summary>
        /// <param name="resourceID">资源ID</param>
        /// <returns></returns>
        public ResourceIndexDescriptor GetResourceDescriptor(string resourceID)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.PRESET_ITEMS_RESOURCEVIEW);
            objParam.Add("Resource", resourceID);
            // get_type "index" asks for the index form. A result that is not a
            // ResourceIndexDescriptor comes back as null.
            objParam.Add("get_type", "index");
            Task task = _pool.StartNewTask(objParam, TaskType.GetResourceDescriptor, ServiceUri);
            if (null == task)
            {
                return null;
            }
            TaskInfos info = task.GetTaskInfos();
            if ((info == null) || (info.TaskResult == null) || (info.ErrorCode != TaskErrorCode.Success))
            {
                LogUtil.Log.Error("查询资源meta信息错误");
                return null;
            }
            ResourceIndexDescriptor retmeta = info.TaskResult as ResourceIndexDescriptor;

            return retmeta;
        }

        /// <summary>
        /// 获取全部课本
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllBookList()
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.BOOKINFO_RESOURCEVIEW);
            // StartNewTask's result is used directly, so a null task raises NullReferenceException
            // here instead of returning an empty list. The later book and user methods chain the
            // call the same way.
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.GetAllBookList, ServiceUri).GetTaskInfos();
            if ((info == null) || (info.TaskResult == null))
            {
                LogUtil.Log.Error("查询所有课本列表错误");
                return new List<string>();
            }
            // A direct cast, so a result of another type throws InvalidCastException instead of
            // returning an empty list.
            List<string> allBookList = (List<string>)info.TaskResult;

            return allBookList;
        }

        /// <summary>
        /// 添加课本信息
        /// </summary>
        /// <returns></returns>
        public bool AddBookInfo(string bookCode, string bookInfo)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.POST);
            objParam.Add("ResourceView", ResourceView.BOOKINFO_RESOURCEVIEW);
            objParam.Add("Resource", bookCode);
            objParam.Add("indexinfo", bookInfo);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.AddBookInfo, ServiceUri).GetTaskInfos();
            // Success requires a boxed HttpStatusCode.Created; the error code is not checked.
            if ((info.TaskResult == null) || (!info.TaskResult.Equals(HttpStatusCode.Created)))
            {
                LogUtil.Log.Error("添加课本信息错误");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除课本信息
        /// </summary>
        /// <param name="bookCode">课本ID</param>
        /// <returns></returns>
        public bool DeleteBookInfo(string bookCode)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.DELETE);
            objParam.Add("ResourceView", ResourceView.BOOKINFO_RESOURCEVIEW);
            objParam.Add("Resource", bookCode);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.DeleteBookInfo, ServiceUri).GetTaskInfos();
            // A deletion counts as successful only on HttpStatusCode.OK.
            if ((info.TaskResult == null) || (!info.TaskResult.Equals(HttpStatusCode.OK)))
            {
                LogUtil.Log.Error(string.Format("删除课本信息错误,BookCode:{0}", bookCode));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 更新课本内结构信息
        /// </summary>
        /// <param name="bookCode"></param>
        /// <param name="bookIndex"></param>
        /// <returns></returns>
        public bool UpdateBookInfo(string bookCode, string bookIndex)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.POST);
            objParam.Add("ResourceView", ResourceView.BOOKINFO_RESOURCEVIEW);
            objParam.Add("Resource", bookCode);
            objParam.Add("indexinfo", bookIndex);
            // Same request shape as AddBookInfo under a different task type, and likewise
            // successful only on Created.
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.UpdateBookInfo, ServiceUri).GetTaskInfos();
            if ((info.TaskResult == null) || (!info.TaskResult.Equals(HttpStatusCode.Created)))
            {
                LogUtil.Log.Error(string.Format("更新课本内结构信息错误,BookCode:{0}", bookCode));
                return false;
            }
            return true;
        }

        public Book GetBookInfo(string bookCode, bool noCache = false)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.BOOKINFO_RESOURCEVIEW);
            objParam.Add("bookcode", bookCode);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.GetBookInfo, ServiceUri).GetTaskInfos();
            if ((info == null) || (info.TaskResult == null))
            {
                LogUtil.Log.Error(string.Format("获得课本结构信息错误,BookCode:{0}", bookCode));
                return null;
            }
            // The book from the first call supplies the returned object. Its IndexInfo is then
            // replaced by one built from the library's e-book resource.
            Book retinfo = info.TaskResult as Book;

            #region 资源中重新加载课本目录
            ResourceQueryParams qparams = new ResourceQueryParams();
            qparams.Book = retinfo.IndexInfo.Code;
            qparams.ResourceType = new List<ResourceType>();
            qparams.ResourceType.Add(ResourceType.EBook);

            qparams.Book = bookCode;

            int totalCount = 0;
            int resultCount = 0;
            // Searches every EBook resource of bookCode. Exactly one match is converted by
            // BookIndex30to20 into the returned IndexInfo; zero or several matches return null
            // even though the book itself was fetched.
            List<ResourceMetaData> indexRess = SearchByPageFromMivetro(qparams, 0, 0, out totalCount, out resultCount);
            if (indexRess.Count == 1)
            {
                retinfo.IndexInfo = UADHelper.BookIndex30to20(indexRess[0]);
                return retinfo;
            }
            return null;
            #endregion
        }

        /// <summary>
        /// 批量获取课本目录结构
        /// </summary>
        /// <param name="bookIds"></param>
        /// <returns>string-课本所属区域</returns>
        public Tuple<Dictionary<string, Book>, string> GetBookInfosBatch(List<string> bookIds)
        {
            // An empty list returns at once with area "0". Without this return, the Substring
            // below would be given a length of -1.
            if(bookIds == null || bookIds.Count == 0)
            {
                return Tuple.Create<Dictionary<string, Book>, string>(new Dictionary<string, Book>(), "0");
            }

            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.BOOKINFO_RESOURCEVIEW);
            string codes = "";
            foreach (string book in bookIds)
            {
                // For ids a and b the loop builds "a","b", with a trailing comma. The next line
                // drops that comma and wraps the text as ["a","b"].
                codes += string.Format("\"{0}\",", book);
            }
            codes = "[" + codes.Substring(0, codes.Length - 1) + "]";
            objParam.Add("bookids", codes);

            TaskInfos info = _pool.StartNewTask(objParam, TaskType.GetBookInfosBatch, ServiceUri).GetTaskInfos();
            if ((info == null) || (info.TaskResult == null))
            {
                LogUtil.Log.Error(string.Format("批量获取课本目录结构错误"));
                return null;
            }
            // A result of another type gives null, the same as an error.
            return info.TaskResult as Tuple<Dictionary<string, Book>, string>;
        }


        /// <summary>
        /// 获取所有课本的信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Book> GetAllBookInfoList()
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.BOOKINFO_RESOURCEVIEW);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.GetAllBookInfoList, ServiceUri).GetTaskInfos();
            if ((info == null) || (info.TaskResult == null))
            {
                LogUtil.Log.Error(string.Format("添获取所有课程结构列表错误"));
                return null;
            }
            // Returns the dictionary the pool produced; a result of another type gives null.
            return info.TaskResult as Dictionary<string, Book>;
        }

        /// <summary>
        /// 更改资源状态
        /// </summary>
        /// <returns></returns>
        public bool UpdateResourceAuditStatus(string resourceID, string status)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.POST);
            objParam.Add("ResourceView", ResourceView.RESOURCE_AUDIT_RESOURCEVIEW);
            objParam.Add("Resource", resourceID);
            objParam.Add("status", status);
            Task task = _pool.StartNewTask(objParam, TaskType.UpdateAuditStatus, ServiceUri);
            if (null == task)
            {
                return false;
            }
            TaskInfos info = task.GetTaskInfos();
            // A status change succeeds only on HttpStatusCode.OK. The status string is sent as
            // given.
            if ((info.TaskResult == null) || (!info.TaskResult.Equals(HttpStatusCode.OK)))
            {
                LogUtil.Log.Error(string.Format("更改资源{0}审核状态错误", resourceID));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 更新课本资源数量
        /// </summary>
        /// <param name="bookCode"></param>
        /// <returns></returns>
        public bool UpdateBookResourceCount(string bookCode)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.POST);
            objParam.Add("ResourceView", ResourceView.BOOK_RESOURCE_COUNT_VIEW);
            objParam.Add("Resource", bookCode);
            Task task = _pool.StartNewTask(objParam, TaskType.UpdateBookResourceCount, ServiceUri);
            if (null == task)
            {
                return false;
            }
            TaskInfos info = task.GetTaskInfos();
            // Unlike the book-info methods, a null task returns false instead of throwing, and
            // success needs HttpStatusCode.OK.
            if (info.TaskResult == null || info.TaskResult.Equals(HttpStatusCode.OK) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 得到课本资源统计信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, int> GetBooksResourceStatistics()
        {
            return UADHelper.GetBooksResourceStatistics(ServiceUri);
        }

        /// <summary>
        /// 得到课本目录资源统计信息
        /// </summary>
        /// <param name="bookcode"></param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, int>> GetBookDirectoryResourceStatistics(string bookcode)
        {
            Dictionary<string, Dictionary<string, int>> retDict = new Dictionary<string, Dictionary<string, int>>();
            Dictionary<string, int> data = new Dictionary<string, int>();
            // GetBookInfo can return null. Each unit code is then mapped to 1 rather than to a
            // real count; for example, units U1 and U2 give {bookcode: {U1:1, U2:1}}. A null book
            // leaves the inner map empty, and a repeated unit code makes Add throw.
            Book curbook = GetBookInfo(bookcode);
            if (curbook != null)
            foreach(Unit unit in curbook.Units)
            {
                data.Add(unit.Code, 1);
            }
            retDict.Add(bookcode, data);
            return retDict;
        }

        /// <summary>
        /// 获取资源类型
        /// </summary>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        public string GetResourceDirectory(string timestamp, bool noCache = false)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.RESOURCE_DIRECTORY_RESOURCEVIEW);
            // Fixed tree and product names select the book library tree.
            objParam.Add("treename", "booklibrary");
            objParam.Add("productid", "bbt");
            TaskInfos info = null;
            info = _pool.StartNewTask(objParam, TaskType.GetResourceDirectory, ServiceUri).GetTaskInfos();
            // The raw reply is read as a string and converted by ResourceDirectory30to20 before it
            // is returned.
            string resDir = UADHelper.ResourceDirectory30to20(info.TaskResult as string, ServiceUri);

            if (string.IsNullOrEmpty(resDir))
            {
                // An empty result is only logged; callers get the empty or null string and must
                // check it themselves.
                LogUtil.Log.Error("获取资源目录失败");
            }

            return resDir;
        }

        /// <summary>
        /// 获取资源类型
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public string GetResourceCategory(string category)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.RESOURCE_CATEGORY_RESOURCEVIEW);
            objParam.Add("enabbr", category);
            TaskInfos info = null;
            // Runs under the GetResourceDirectory task type with the category view. enabbr carries
            // the category, and the reply is returned as a string without conversion.
            info = _pool.StartNewTask(objParam, TaskType.GetResourceDirectory, ServiceUri).GetTaskInfos();
            string resDir = info.TaskResult as string;

            if (string.IsNullOrEmpty(resDir))
            {
                LogUtil.Log.Error("获取资源目录失败");
            }

            return resDir;
        }

        /// <summary>
        /// 更改资源分类
        /// </summary>
        /// <param name="timestamp"></param>
        /// <param name="resourceDir"></param>
        /// <returns></returns>
        public string UpdateResourceDirectory(string timestamp, string resourceDir, bool noCache = false)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.PUT);
            objParam.Add("ResourceView", ResourceView.RESOURCE_DIRECTORY_RESOURCEVIEW);
            objParam.Add("productid", "bbt");
            objParam.Add("lastmodifytime", timestamp);
            objParam.Add("filemeta", resourceDir);
            TaskInfos info = null;
            // The PUT method and the filemeta entry, not the task type, make this an update. The
            // server's string reply is returned, and an empty reply is logged with the same
            // message as a read.
            info = _pool.StartNewTask(objParam, TaskType.GetResourceDirectory, ServiceUri).GetTaskInfos();
            string resDir = info.TaskResult as string;

            if (string.IsNullOrEmpty(resDir))
            {
                LogUtil.Log.Error("获取资源目录失败");
            }

            return resDir;
        }

        /// <summary>
        /// 保存修改的资源描述
        /// </summary>
        /// <param name="id"></param>
        /// <param name="descriptorContent"></param>
        /// <returns></returns>
        public bool SaveResourceDescriptor(string id, string descriptorContent)
        {
            return true;
        }

        /// <summary>
        /// 显示进度回调
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="progressEvent"></param>
        public void AddOnProcessCallBackId(string ID, int type, OnResourceProgress progressEvent, object userData)
        {
            // Type 1 means upload and every other value means download, so 0 and 2 both register a
            // download.
            TaskType taskType = (1 == type) ? TaskType.UploadResource : TaskType.DownloadResource;
            lock (addProgressLockObj)
            {
                // An ID already registered for this direction is left alone: the first callback
                // and userData stay, and this call does nothing.
                foreach (TaskIdAndType item in resourceIDList)
                {
                    if (ID == item.id && taskType == item.type)
                    {
                        return;
                    }
                }
            // Registration must happen before the pool reports on the task, because
            // ProcessCallBack drops reports it cannot match. The list and the dictionary are
            // filled together under the same lock.
            try
            {
                TaskIdAndType taskIdAndType = new TaskIdAndType(ID, taskType, userData);
                resourceIDList.Add(taskIdAndType);
                progressEventDict.Add(taskIdAndType, progressEvent);
            }
            catch (Exception e)
            {
                // The error is logged and not rethrown, so the caller cannot tell whether
                // registration took place.
                LogUtil.Log.Error(e.StackTrace + "\r\ntype=" + type, e);
            }
            }
        }


        /// <summary>
        /// 上传用户行为
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool AddUserAudit(string data)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Data", data);
            objParam.Add("Method", HttpMethod.PUT);
            objParam.Add("ResourceView", ResourceView.USERAUDIT_RESOURCEVIEW);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.AddUserAudit, ServiceUri).GetTaskInfos();
            if ((info == null) || (info.TaskResult == null) || (info.ErrorCode != TaskErrorCode.Success))
            {
                LogUtil.Log.Error("上传用户行为过程中错误");
                return false;
            }
            // Success needs the Success code and a non-null result. That result is cast to bool
            // and returned, so the server's own answer can still be false.
            return (bool)info.TaskResult;
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public Tuple<bool, string> Login(string userName, string password)
        {
            // The timestamp is the constant "1". It is used both as a request parameter and inside
            // the signed string.
            string timestamp = "1";
            // A nonce must come first; without one, login throws instead of returning a failure
            // tuple.
            string nonce = GetNonce();
            if (string.IsNullOrEmpty(nonce))
            {
                throw new Exception("登录失败，服务器错误");
            }
            // The password goes through GetSign first, so the raw password is neither sent nor put
            // into the signed string.
            password = UADHelper.GetSign(password);
            Hashtable objParam = new Hashtable();
            objParam.Add("lastmodifytime", "");
            objParam.Add("UserName", userName);
            objParam.Add("Password", password);
            objParam.Add("TimeStamp", timestamp);
            objParam.Add("Nonce", nonce);
            // The signed text has the fixed order password, nonce, timestamp, such as
            // password=<P>&nonce=<N>&timestamp=1, where P is the already signed password.
            string totalStr = string.Format("password={0}&nonce={1}&timestamp={2}",
                password,
                nonce,
                timestamp);
            string sign = UADHelper.GetSign(totalStr);

            objParam.Add("Sign", sign);
            objParam.Add("Method", HttpMethod.POST);
            objParam.Add("ResourceView", ResourceView.USER_LOGIN_RESOURCEVIEW);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.Login, ServiceUri).GetTaskInfos();
            if (info == null || info.TaskResult == null || info.ErrorCode != TaskErrorCode.Success)
            {
                LogUtil.Log.Error("登录错误");
                return new Tuple<bool, string>(false, "-1");
            }
            // A direct cast, so a result of another type throws here.
            Tuple<bool, string> retUpdate = (Tuple<bool, string>)info.TaskResult;
            // On success Item2 is stored as the token in TokenStorage. A failed login leaves the
            // stored token unchanged.
            if (retUpdate.Item1)
            {
                TokenStorage.Storage.Token = retUpdate.Item2;
            }
            return retUpdate;
        }

        /// <summary>
        /// 修改用户信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public Tuple<bool, string> UpdateUserProfile(string userName, string userInfo)
        {
            // This request carries no Method entry; the UpdateUserProfile task type alone tells
            // the pool what to do.
            Hashtable objParam = new Hashtable();
            objParam.Add("lastmodifytime", "");
            objParam.Add("UserName", userName);
            objParam.Add("UserInfo", userInfo);
            objParam.Add("ResourceView", ResourceView.USER_RESOURCEVIEW);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.UpdateUserProfile, ServiceUri).GetTaskInfos();
            if ((info == null) || (info.TaskResult == null) || (info.ErrorCode != TaskErrorCode.Success))
            {
                LogUtil.Log.Error("更新用户信息错误");
                // Any failure, including a missing reply, returns (false, "-1").
                return new Tuple<bool, string>(false, "-1");
            }
            return (Tuple<bool, string>)info.TaskResult;
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public Tuple<string, string> GetUserProfile(string userName)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("lastmodifytime", "");
            objParam.Add("UserName", userName);
            objParam.Add("ResourceView", ResourceView.USER_RESOURCEVIEW);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.GetUserProfile, ServiceUri).GetTaskInfos();
            if ((info == null) || (info.TaskResult == null) || (info.ErrorCode != TaskErrorCode.Success))
            {
                LogUtil.Log.Error("获取用户信息错误");
                return new Tuple<string, string>("", "-1");
            }
            // On success Item2 is empty; on failure Item1 is empty and Item2 is the server's
            // error code, or "-1" when no reply came.
            return info.TaskResult as Tuple<string, string> ?? Tuple.Create(info.TaskResult as string, "");
        }


        /// <summary>
        /// 创建用户重置密码
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        public Tuple<bool, string> ResetUserProfile(string userName, string email)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("lastmodifytime", "");
            objParam.Add("UserName", userName);
            objParam.Add("Email", email);
            objParam.Add("Method", HttpMethod.POST);
            objParam.Add("ResourceView", ResourceView.USER_PASSWORD_RESOURCEVIEW);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.ResetUserPassword, ServiceUri).GetTaskInfos();
            if ((info == null) || (info.TaskResult == null) || (info.ErrorCode != TaskErrorCode.Success))
            {
                LogUtil.Log.Error("请求重置用户密码错误");
                return new Tuple<bool, string>(false, "-1");
            }
            // A result of another type comes back as null, not as the failure tuple.
            return info.TaskResult as Tuple<bool, string>;
        }

        /// <summary>
        /// 使用户修改密码
        /// </summary>
        /// <param name="username"></param>
        /// <param name="oldpassword"></param>
        /// <param name="newpassword"></param>
        /// <returns></returns>
        public Tuple<bool, string> ChangeUserPassword(string username, string oldpassword, string newpassword)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("lastmodifytime", "");
            objParam.Add("UserName", username);
            // Both passwords go through GetSign, as in Login and RegisterUser, so neither is sent
            // in raw form.
            objParam.Add("OldPassword", UADHelper.GetSign(oldpassword));
            objParam.Add("NewPassword", UADHelper.GetSign(newpassword));
            objParam.Add("Method", HttpMethod.PUT);
            objParam.Add("ResourceView", ResourceView.USER_PASSWORD_RESOURCEVIEW);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.ChangeUserPassword, ServiceUri).GetTaskInfos();
            if ((info == null) || (info.TaskResult == null) || (info.ErrorCode != TaskErrorCode.Success))
            {
                LogUtil.Log.Error("修改密码错误");
                return new Tuple<bool, string>(false, "-1");
            }
            return (Tuple<bool, string>)info.TaskResult;
        }

        /// <summary>
        /// 用户注册
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="userData"></param>
        /// <returns></returns>
        public Tuple<bool, string> RegisterUser(string userName, string password, string userData)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("lastmodifytime", "");
            objParam.Add("UserName", userName);
            // The password is signed the same way as in Login and ChangeUserPassword before it is
            // sent.
            objParam.Add("Password", UADHelper.GetSign(password));
            objParam.Add("UserInfo", userData);
            objParam.Add("Method", HttpMethod.POST);
            objParam.Add("ResourceView", ResourceView.USER_RESOURCEVIEW);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.RegisterUser, ServiceUri).GetTaskInfos();
            if ((info == null) || (info.TaskResult == null) || (info.ErrorCode != TaskErrorCode.Success))
            {
                LogUtil.Log.Error("注册用户错误");
                return new Tuple<bool, string>(false, "-1");
            }
            return (Tuple<bool, string>)info.TaskResult;
        }

        /// <summary>
        /// 查询用户是否存在
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public Tuple<bool, string> CheckUserExist(string userName)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("lastmodifytime", "");
            objParam.Add("UserName", userName);
            objParam.Add("Method", HttpMethod.GET);
            // Uses the same existence view as CheckEMailExist; only the UserName key and the task
            // type differ.
            objParam.Add("ResourceView", ResourceView.USER_EXIST_RESOURCEVIEW);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.CheckUserExist, ServiceUri).GetTaskInfos();
            if ((info == null) || (info.TaskResult == null) || (info.ErrorCode != TaskErrorCode.Success))
            {
                LogUtil.Log.Error("查询用户是否存在错误");
                return new Tuple<bool, string>(false, "-1");
            }
            // A result that is not a Tuple<bool, string> comes back as null, not as the failure
            // tuple.
            return info.TaskResult as Tuple<bool, string>;
        }

        /// <summary>
        /// 查询邮箱是否存在
        /// </summary>
        /// <returns></returns>
        public Tuple<bool, string> CheckEMailExist(string email)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("lastmodifytime", "");
            objParam.Add("EMail", email);
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.USER_EXIST_RESOURCEVIEW);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.CheckEMailExist, ServiceUri).GetTaskInfos();
            if (info == null || info.TaskResult == null || info.ErrorCode != TaskErrorCode.Success)
            {
                LogUtil.Log.Error("查询邮件地址是否存在错误");
                return new Tuple<bool, string>(false, "-1");
            }
            return info.TaskResult as Tuple<bool, string>;
        }

        /// <summary>
        /// 添加资源审核记录
        /// </summary>
        /// <returns></returns>
        public bool AddResourceAuditLog(string data)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.POST);
            objParam.Add("ResourceView", ResourceView.RESOURCE_AUDIT_LOG_RESOURCEVIEW);
            objParam.Add("Data", data);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.AddResourceAuditLog, ServiceUri).GetTaskInfos();
            // Success needs HttpStatusCode.Created. A null task would throw on the chained call
            // above instead of returning false.
            if ((info.TaskResult == null) || (!info.TaskResult.Equals(HttpStatusCode.Created)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取资源审核记录
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public string GetResourceAuditLog(string resourceId)
        {
            Hashtable objParam = new Hashtable();
            objParam.Add("Method", HttpMethod.GET);
            objParam.Add("ResourceView", ResourceView.RESOURCE_AUDIT_LOG_RESOURCEVIEW);
            objParam.Add("Resource", resourceId);
            TaskInfos info = _pool.StartNewTask(objParam, TaskType.GetResourceAuditLogByID, ServiceUri).GetTaskInfos();
            if ((info == null) || (info.TaskResult == null) || (info.ErrorCode != TaskErrorCode.Success))
            {
                LogUtil.Log.Error("获取资源审核日志错误");
                return string.Empty;
            }
            // A non-string result comes back as null, while errors give an empty string.
            return info.TaskResult as string;
        }

        

        #endregion

        #region 垃圾回收

        ~UADControl()
        {
            try
            {
                // Removes only this instance's GUID download folder and keeps the shared thumbnail
                // folder. Errors are logged and not rethrown, because an exception that escapes a
                // finalizer ends the process.
                UADHelper.DeleteFileOrDir(new DirectoryInfo(DataTempDirectory));
            }
            catch (Exception e)
            {
                LogUtil.Log.Error(string.Format("ex.StackTrace:{0}", e.StackTrace), e);
            }
        }
        #endregion

    }




    #endregion
}
