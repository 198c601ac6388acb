/*
 * Caches remote resource query results as tree files and keeps a SQLite table of uploaded resource
 * ids. It also wraps gateway upload and download tasks so that each runs as one blocking call. A
 * query result is stored under an MD5-based name built from the serialized query, page and page
 * size, so a save and a later read with equal arguments meet. NetUploadTask and NetDownloadTask
 * each fill a parameter Hashtable, subscribe to the gateway task's events, start it, and poll
 * progress on a one-second timer. Run then blocks on a ManualResetEvent until a completed, failed
 * or cancelled handler sets it. Progress callbacks pass 1 for upload or 2 for download, then state
 * 1 while running, 2 on success, 0 on failure and 3 on cancel.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using Model;
using Utils;
using GatewayProxy.Interface;
using GatewayProxy.Upload;
using System.Collections;
using GatewayProxy.Download;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ResourceIO
{
    /// <summary>
    /// 远程资源服务缓存访问代理类
    /// 
    /// </summary>
    public class RemoteResourceCache:LocalResourceProxy
    {


        public RemoteResourceCache(ResourceCategory category, string cacheFolder, string dbFile)
        {
            // The category's own folder under the cache root becomes resLocation, a member
            // inherited from LocalResourceProxy because this class does not declare it.
            string folder = Path.Combine(cacheFolder, ResourcePath.GetCategoryName(category));

            this.resLocation = folder;

            //当前用户的网盘缓存文件目录
            TempFolder = Path.Combine(folder,"temp");
            // Directory.CreateDirectory also creates missing parents, so this one call creates
            // both the category folder and its temp subfolder.
            if (!Directory.Exists(TempFolder))
            {
                Directory.CreateDirectory(TempFolder);
            }
            this.category = category;

            //缓存文件存放位置与普通资源在同一个目录下，创建数据库连接时设置为空目录
            dbConnection = ResourceAccess.ResourceConfig.GetDbConnection(dbFile);
        }

        /// <summary>
        /// 网盘缓存临时文件目录
        /// </summary>
        /// <returns></returns>
        /// 
        public string TempFolder
        {
            get;
            set;
        }



        /// <summary>
        /// 查询缓存中是否存在指定的资源集
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        internal List<ResourceIndex> GetResourceListQuery(ResourceQueryParams queryParams, ref int totalCount,
                                                         int page = -1, int pageSize = 20)
        {
            // Kept as a tree file named after the query; a query never saved gives null.
            string json = GetResourceTreeByTreeFile(GetResourceListQueryName(queryParams, page, pageSize));
            // A missing or empty tree means the query was never saved; the caller gets null and
            // totalCount keeps the value it was passed.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // The stored shape matches what SaveResourceListQuery writes: Key holds the totalCount
            // given there and Value holds the page's index list.
            KeyValuePair<int, List<ResourceIndex>> result = SerializeUtil.DeserializeFromJSON<KeyValuePair<int, List<ResourceIndex>>>(json);
            totalCount = result.Key;
            return result.Value;
        }


        /// <summary>
        /// 保存资源集结果
        /// </summary>
        /// <param name="queryParams"></param>
        /// <param name="totalCount"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="resourceIndexs"></param>
        internal void SaveResourceListQuery(ResourceQueryParams queryParams, int totalCount, int page, int pageSize, List<ResourceIndex> resourceIndexs)
        {
            // Uses the same name that GetResourceListQuery reads, so a later read with an equal
            // query, page and pageSize returns this list and count.
            SaveResourceTree(GetResourceListQueryName(queryParams, page, pageSize),
                SerializeUtil.SerializeToJSON(new KeyValuePair<int, List<ResourceIndex>>(totalCount, resourceIndexs)));
        }

        /// <summary>
        /// The same query, page and page size give the same name.
        /// </summary>
        private static string GetResourceListQueryName(ResourceQueryParams queryParams, int page, int pageSize)
        {
            // For example, a query serialized as JSON with page 2 and pageSize 20 hashes
            // "json|2|20". A read using the defaults hashes "|-1|20" and matches only a save made
            // with page -1. Any change to how ResourceQueryParams serializes changes the name and
            // misses entries saved before.
            return "query_" + MD5Helper.Encrypt(string.Format("{0}|{1}|{2}", SerializeUtil.SerializeToJSON(queryParams), page, pageSize));
        }


        #region 资源上传记录

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubling each quote keeps the value inside the SQL string literal, e.g. a'b becomes
            // a''b. Null stays null, and string.Format renders it as empty text between the
            // quotes.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取所有已上传过的资源ID
        /// </summary>
        /// <returns></returns>
        internal List<string> GetUploadedResourceList()
        {
            List<string> retList = new List<string>();
            // Reads every row but keeps only the ResourceId column, one list entry per row, so the
            // list holds whatever duplicates the table holds.
            string sql = string.Format("Select * From ResourceUploadRecord");

            // The using block disposes the reader even if Read or the column lookup throws.
            using (SQLiteDataReader reader = dbConnection.QuerySql(sql))
            {
                while (reader.Read())
                {
                    retList.Add(reader["ResourceId"].ToString());
                }
            }
            return retList;
        }

        /// <summary>
        /// 添加上传资源的记录
        /// </summary>
        /// <param name="id"></param>
        internal void AddResourceUploadRecord(string id)
        {
            // No IsResourceUploaded check is made first, so whether a repeated id adds a second
            // row depends on the table definition. The time is stored as formatted local time
            // text.
            string sql = string.Format(
                "Insert Into ResourceUploadRecord (resourceid,uploadtime) Values('{0}','{1}')",
                EscapeSql(id), DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
            dbConnection.ExecuteSql(sql);
        }

        /// <summary>
        /// 检测该资源是否已经上传
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal bool IsResourceUploaded(string id)
        {
            string sql = string.Format("Select * From ResourceUploadRecord Where resourceid='{0}' ", EscapeSql(id));
            // Reading a single row is enough to answer. Returning from inside the using block
            // still disposes the reader.
            using (SQLiteDataReader reader = dbConnection.QuerySql(sql))
            {
                if (reader.Read())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 去除上传资源记录
        /// </summary>
        /// <param name="id"></param>
        internal void DeleteResourceUploadRecord(string id)
        {
            // The existence check costs one extra query. The delete then removes every row
            // carrying that id.
            if (IsResourceUploaded(id))
            {
                string sql = string.Format("Delete From ResourceUploadRecord Where resourceid = '{0}'", EscapeSql(id));
                dbConnection.ExecuteSql(sql);
            }
        }

        #endregion


        /// <summary>
        /// 清空缓存目录文件
        /// </summary>
        internal void ClearCacheFiles()
        {
            // Only TempFolder is removed; other content under the category folder stays. A failed
            // delete is logged and not rethrown.
            try
            {
                //移除所有
                if (Directory.Exists(TempFolder))
                {
                    CommonFunction.DeleteDir(TempFolder);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(string.Format("ClearCacheFiles {0}目录中文件被占用！", TempFolder),ex);
            }
            finally
            {
                // Runs after both success and failure, so the temp folder exists again when the
                // method returns, ready for the next download.
                if (!Directory.Exists(TempFolder))
                {
                    Directory.CreateDirectory(TempFolder);
                }
            }            
        }

    }

    /// <summary>
    /// 网盘资源上传任务对象
    /// </summary>
    public class NetUploadTask
    {
        /// <summary>
        /// 上传任务
        /// </summary>
        UploadTask _uploadTask;

        /// <summary>
        /// Starts unsignaled. Run waits on it, and the cancel, fail and complete handlers or Run's
        /// exception path set it.
        /// </summary>
        ManualResetEvent uploadFinishEvent = new ManualResetEvent(false);

        private String uploadUrl = "";
        private String localFile = "";

        private String uploadtoPath = "";


        private string id = "";

        /// <summary>
        /// Polls the gateway task once a second for progress. It is created in StartCallBackTimer
        /// and torn down by StopTimer.
        /// </summary>
        System.Threading.Timer processTimer;


        /// <summary>
        /// 进度回调
        /// </summary>
        private OnResourceProgress onProgress;

        /// <summary>
        /// 用户自定义数据
        /// </summary>
        private object userData;


        private ResourceIndex resourceIndex;

        private long fileSize;

        /// <summary>
        /// Highest percentage reported so far, so upload progress callbacks only ever go up.
        /// </summary>
        private int lastProgress = 0;

        bool taskFinished = false;

        /// <summary>
        /// Stays "0" unless the completed handler finds TaskStatus.Completed, which sets it to "1";
        /// GetResult returns it.
        /// </summary>
        private string result = "0";

        /// <summary>
        /// Lock object used by the TaskFinished setter.
        /// </summary>
        private object syncObj = new object();

        /// <summary>
        /// 网盘资源上传任务
        /// </summary>
        /// <param name="id"></param>
        /// <param name="uploadUrl"></param>
        /// <param name="fileName"></param>
        /// <param name="uploadtoPath"></param>
        /// <param name="resourceIndex"></param>
        /// <param name="onProgress"></param>
        public NetUploadTask(string id, String uploadUrl, String fileName, string uploadtoPath,ResourceIndex resourceIndex,
                             OnResourceProgress onProgress, object userData = null)
        {
            this.resourceIndex = resourceIndex;
            this.uploadUrl = uploadUrl;
            this.uploadtoPath = uploadtoPath;
            this.localFile = fileName;
            this.id = id;
            // FileInfo.Length throws for a missing file, so the task cannot be built for an absent
            // file. The size later divides the uploaded byte count to give a percentage.
            fileSize = new FileInfo(fileName).Length;
            taskFinished = false;
            this.onProgress = onProgress;
            this.userData = userData;
        }

        /// <summary>
        /// 网盘资源上传任务执行
        /// </summary>
        public void Run()
        {
            // Clears any earlier signal so WaitForFinish does not return at once from a previous
            // signal.
            uploadFinishEvent.Reset();
            try
            {
                //调用GP1.0接口上传资源
                Hashtable _parmList = new Hashtable();
                _parmList.Add("FilePath", this.localFile);
                _parmList.Add("ID", this.id);
                _parmList.Add("UriTo", this.uploadUrl);
                // The resource index travels to the gateway as JSON metadata alongside the file.
                _parmList.Add("Metajson",Newtonsoft.Json.JsonConvert.SerializeObject(this.resourceIndex));
                _parmList.Add("TaskType", TaskType.UploadResource);
                _uploadTask = new UploadResourceTask(_parmList);
                // Handlers are attached before Start so no event raised during startup goes
                // unhandled.
                _uploadTask.OnTaskCanceledEvent += uploadTask_OnTaskCanceledEvent;
                _uploadTask.OnTaskCompletedEvent += uploadTask_UploadFileCompleted;
                _uploadTask.OnTaskFailedEvent += uploadTask_OnTaskFailedEvent;
                _uploadTask.OnTaskStatusChanagedEvent += uploadTask_OnTaskStatusChanagedEvent;
                _uploadTask.Init();
                _uploadTask.Start();

                // The timer starts only after Start succeeded, so the first poll finds _uploadTask
                // assigned.
                StartCallBackTimer();
            }
            catch (Exception ex)
            {
                // If setup or Start throws, this reports failure (state 0 at 100) and signals the
                // event before rethrowing; WaitForFinish is never reached.
                StopTimer();
                onProgress(id, 1, 100, 0,userData);
                uploadFinishEvent.Set();
                throw ex;
            }
            // Blocks the calling thread until one of the three terminal handlers sets the event.
            WaitForFinish();
            // The handlers normally stopped the timer already; StopTimer checks for null, so
            // calling it again does nothing.
            StopTimer();
        }

        /// <summary>
        /// Before Run has created the gateway task this does nothing. After that, the outcome is
        /// reported through uploadTask_OnTaskCanceledEvent when the task raises its cancel event.
        /// </summary>
        public void Cancel()
        {
            if (_uploadTask != null)
            {
                _uploadTask.Cancel();
            }
        }

        public string GetResult()
        {
            return result;
        }


        /// <summary>
        /// 任务是否已结束
        /// </summary>
        bool TaskFinished
        {
            set
            {
                // Monitor.Enter with the ref flag lets finally release the lock only if it was
                // actually taken.
                bool lockT = false;
                try
                {
                    Monitor.Enter(syncObj, ref lockT);
                    taskFinished = value;
                }
                finally
                {
                    if (lockT)
                        Monitor.Exit(syncObj);
                }
            }
            get
            {
                return taskFinished;
            }
        }

        /// <summary>
        /// 停止定时器
        /// </summary>
        private void StopTimer()
        {
            if (processTimer != null)
            {
                // Change(Infinite) stops further ticks before Dispose, and nulling the field makes
                // later calls no-ops.
                processTimer.Change(Timeout.Infinite, 0);
                processTimer.Dispose();
                processTimer = null;
            }
        }


        /// <summary>
        /// 定时读取任务数据 回调
        /// </summary>
        private void StartCallBackTimer()
        {
            TimerCallback timerDelegate = new TimerCallback(ExecProcessCallBackEvent);

            // Due time 0 and period 1000 ms: the first tick fires at once on a thread-pool thread,
            // then once per second.
            processTimer = new System.Threading.Timer(timerDelegate, null, 0, 1000);
        }

        /// <summary>
        /// 处理定时任务
        /// </summary>
        /// <param name="target"></param>
        private void ExecProcessCallBackEvent(Object target)
        {
            

            // Skips polling once a terminal handler has run, so no running-state report follows
            // the final 100.
            if (TaskFinished)
                return;

            if (onProgress != null)
            {
                UploadTaskInfos _taskinfos = (UploadTaskInfos)_uploadTask.GetTaskInfos();
                // For example, 2,500,000 of 10,000,000 bytes gives 25. The int cast truncates, so
                // 99.9 is reported as 99.
                var progress= (int)(_taskinfos.UploadedSize*100.0 / this.fileSize);
                // Repeated ticks at the same or a lower percentage stay silent.
                if (progress > this.lastProgress)
                {
                    onProgress(id, 1, progress, 1,userData);
                    this.lastProgress = progress;
                }
            }
        }


        /// <summary>
        ///  上传队列状态变化事件回执
        /// </summary>
        /// <param name="task"></param>
        /// <param name="status"></param>
        void uploadTask_OnTaskStatusChanagedEvent(Task task, TaskStatus status)//队列状态变化事件回执
        {
        }

        /// <summary>
        /// 上传任务被取消
        /// </summary>
        /// <param name="task"></param>
        void uploadTask_OnTaskCanceledEvent(Task task)
        {
            // This guard, repeated in each terminal handler, keeps a second terminal event from
            // reporting and signalling again.
            if (TaskFinished)
                return;

            TaskFinished = true;
            StopTimer();
           
            if (onProgress != null)
            {
                // State 3 marks cancellation.
                onProgress(id, 1, 100, 3,userData);
            }
            if (uploadFinishEvent != null)
            {
                uploadFinishEvent.Set();
            }

        }

        /// <summary>
        /// 上传任务失败
        /// </summary>
        /// <param name="task"></param>
        private void uploadTask_OnTaskFailedEvent(Task task)
        {
            if (TaskFinished)
                return;

            TaskFinished = true;
            StopTimer();

            if (onProgress != null)
            {
                // State 0 marks failure, the same code Run sends when setup throws.
                onProgress(id, 1, 100, 0,userData);
            }
            if (uploadFinishEvent != null)
            {
                uploadFinishEvent.Set();
            }
        }


        /// <summary>
        /// 上传任务结束
        /// </summary>
        /// <param name="task"></param>
        void uploadTask_UploadFileCompleted(Task task)
        {
            if (TaskFinished)
                return;

            TaskFinished = true;
            StopTimer();
            
            //获取任务结果
            UploadTaskInfos info = (UploadTaskInfos)_uploadTask.GetTaskInfos();

            // A completed event alone does not mean success: the status in the task infos decides
            // both result and the choice between state 2 and state 0.
            bool success = (info.TaskStatus == TaskStatus.Completed);
            if (success)
            {
                result = "1";
            }
            if (onProgress != null)
            {
                if (success)
                {
                    onProgress(id, 1, 100, 2,userData);
                }
                else
                {
                    onProgress(id, 1, 100, 0,userData);
                }
            }
            if (uploadFinishEvent != null)
            {
                uploadFinishEvent.Set();
            }
        }

        /// <summary>
        /// 同步等待任务结束
        /// </summary>
        private void WaitForFinish()
        {
            // Waits with no timeout.
            uploadFinishEvent.WaitOne();
        }
    }

    /// <summary>
    /// 网盘下载任务对象
    /// </summary>
    public class NetDownloadTask
    {
        /// <summary>
        /// 下载任务
        /// </summary>
        DownloadResourceTask downloadTask;

        /// <summary>
        /// 进度回调
        /// </summary>
        private OnResourceProgress onProgress;

        /// <summary>
        /// 用户自定义数据
        /// </summary>
        private object userData;

        /// <summary>
        /// Same role as the upload event: Run blocks on it until a terminal handler or the
        /// exception path sets it.
        /// </summary>
        private ManualResetEvent downloadFinishEvent = new ManualResetEvent(false);

        private string downloadUrl = "";
        private string saveToFile = "";
        private string id = "";

        System.Threading.Timer processTimer;

        /// <summary>
        /// Supplied by the caller rather than read from disk. It is passed to the gateway as Length
        /// and divides the downloaded byte count for progress.
        /// </summary>
        private long fileSize;

        bool taskFinished = false;

        private object syncObj = new object();

        /// <summary>
        /// 网盘资源下载任务对象
        /// </summary>
        /// <param name="id"></param>
        /// <param name="downloadUrl"></param>
        /// <param name="saveToFile"></param>
        /// <param name="fileSize"></param>
        /// <param name="onProgress"></param>
        public NetDownloadTask(string id, String downloadUrl, string saveToFile, long fileSize, OnResourceProgress onProgress, object userData = null)
        {
            this.downloadUrl = downloadUrl;
            this.saveToFile = saveToFile;
            this.id = id;
            this.fileSize = fileSize;
            this.onProgress = onProgress;
            this.userData = userData;
        }

        public void Run()
        {
            // Clears any earlier signal before this run starts.
            downloadFinishEvent.Reset();
            try
            {
                // 获取任务存放路径和任务名称
                // 调用GP1.0接口方法，下载网盘资源
                Hashtable _parmList = new Hashtable();
                // The gateway takes the target as a separate directory and file name, split here
                // from saveToFile.
                _parmList.Add("FilePath", Path.GetDirectoryName(saveToFile));
                _parmList.Add("FileName", Path.GetFileName(saveToFile));
                _parmList.Add("ID", id);
                _parmList.Add("DownloadType", ResultType.Resource);
                _parmList.Add("Length", fileSize);

                _parmList.Add("UriTo", downloadUrl);
                _parmList.Add("IDType", IDType.ResourceId);
                this.downloadTask = new DownloadResourceTask(_parmList);
                this.downloadTask.OnTaskCanceledEvent += downloadTask_OnTaskCanceledEvent;
                this.downloadTask.OnTaskCompletedEvent += downloadTask_OnTaskCompletedEvent;
                this.downloadTask.OnTaskFailedEvent += downloadTask_OnTaskFailedEvent;
                this.downloadTask.OnTaskStatusChanagedEvent += downloadTask_OnTaskStatusChanagedEvent;
                downloadTask.Init();
                // The handlers above are attached before Start, as in the upload task.
                downloadTask.Start();

                StartCallBackTimer();
            }
            catch (Exception ex)
            {
                StopTimer();
                // The download form of the failure report: type 2, state 0 at 100, then the event
                // is set so nothing stays blocked.
                this.onProgress(id, 2, 100, 0,userData);
                this.downloadFinishEvent.Set();
                throw ex;
            }
            // Blocks until a terminal handler signals, then makes sure the timer is gone.
            WaitForFinish();
            StopTimer();
        }

        /// <summary>
        /// Does nothing before Run; afterwards the cancel handler reports state 3 and releases Run.
        /// </summary>
        public void Cancel()
        {
            if (this.downloadTask != null)
            {
                downloadTask.Cancel();
            }
        }

        /// <summary>
        /// 任务是否已结束
        /// </summary>
        bool TaskFinished
        {
            set
            {
                bool lockT = false;
                try
                {
                    Monitor.Enter(syncObj, ref lockT);
                    taskFinished = value;
                }
                finally
                {
                    if (lockT)
                        Monitor.Exit(syncObj);
                }
            }
            get
            {
                return taskFinished;
            }
        }

        /// <summary>
        /// 停止定时器
        /// </summary>
        private void StopTimer()
        {
            if (processTimer != null)
            {
                processTimer.Change(Timeout.Infinite, 0);
                processTimer.Dispose();
                processTimer = null;
            }
        }


        /// <summary>
        /// 定时读取任务数据 回调
        /// </summary>
        private void StartCallBackTimer()
        {
            TimerCallback timerDelegate = new TimerCallback(ExecProcessCallBackEvent);

            processTimer = new System.Threading.Timer(timerDelegate, null, 0, 1000);
        }

        /// <summary>
        /// 处理定时任务
        /// </summary>
        /// <param name="target"></param>
        private void ExecProcessCallBackEvent(Object target)
        {

            if (TaskFinished)
                return;

            if (onProgress != null)
            {
                DownloadTaskInfos _taskinfos = (DownloadTaskInfos)downloadTask.GetTaskInfos();
                // For example, 512 of 2048 bytes gives 25. There is no last-progress check here,
                // so every tick reports the current value even when it is unchanged.
                var progress = (int)(_taskinfos.DownloadedSize * 100.0 / fileSize);
                onProgress(id, 2, progress, 1,userData);
            }
        }


        void downloadTask_OnTaskStatusChanagedEvent(Task task, TaskStatus status)
        {
        }
        /// <summary>
        /// 任务失败
        /// </summary>
        /// <param name="task"></param>
        private void downloadTask_OnTaskFailedEvent(Task task)
        {
            // Skips the report if another terminal handler already ran.
            if (TaskFinished)
                return;

            TaskFinished = true;
            StopTimer();
            
         
            if (onProgress != null)
            {
                onProgress(id, 2, 100, 0,userData);
              }
            LogUtil.Log.Debug("downloadTask_OnTaskFailedEvent: " + id);
            downloadFinishEvent.Set();
        }


        /// <summary>
        /// 任务结束..
        /// </summary>
        /// <param name="task"></param>
        void downloadTask_OnTaskCompletedEvent(Task task)
        {
            if (TaskFinished)
                return;

            TaskFinished = true;
            StopTimer();

            //获取任务信息
            DownloadTaskInfos _info = (DownloadTaskInfos)downloadTask.GetTaskInfos();
            //任务存放路径
            string _path = _info.FileTo;
            //任务的名称
            string _name = _info.FileName;

            //判断文件是否存在
            string _filePath = _path + _name;

            // _path + _name is plain concatenation, so it names the downloaded file only when
            // FileTo ends with a directory separator. The file is moved to saveToFile only if it
            // is found there.
            if (File.Exists(_filePath))
            {
                //将下载文件移动到目标位置
                File.Move(_filePath, this.saveToFile);
            }
           
            if (onProgress != null)
            {
                // State 2 marks success and is sent whether or not a file was moved.
                onProgress(id, 2, 100, 2,userData);
            }
            LogUtil.Log.Debug("downloadTask_OnTaskCompletedEvent: " + id);
            downloadFinishEvent.Set();
        }

        /// <summary>
        /// 任务被取消
        /// </summary>
        /// <param name="task"></param>
        private void downloadTask_OnTaskCanceledEvent(Task task)
        {
            if (TaskFinished)
                return;

            TaskFinished = true;
            StopTimer();
            
            if (onProgress != null)
            {
                // Cancellation is reported as type 2, state 3, then Run is released.
                onProgress(id, 2, 100, 3,userData);
            }
            LogUtil.Log.Debug("downloadTask_OnTaskCanceledEvent: " + id);
            downloadFinishEvent.Set();
        }

     
        /// <summary>
        /// 同步等待任务结束
        /// </summary>
        private void WaitForFinish()
        {
            // Waits with no timeout for the download to reach a terminal event.
            downloadFinishEvent.WaitOne();
        }
    }
}
