/*
 * Downloads one file over HTTP into a preallocated local file, splitting it into byte ranges that
 * each DownloadThread writes at its own offset. The constructor reads a parameter Hashtable, and
 * Init resolves the URL (asking the service when none was given), the size and name, and
 * multithreading and range support, then renames the file on collision and runs Pretreatment to
 * create it at full size. Start either splits the file into new ranges (Waited) or reuses saved
 * ones (Suspended), and RunThreads opens one HTTP response per range and launches a thread for
 * each. Threads report back through AThreadFinished, which turns their results into the task
 * status and raises events through StateChange. Suspend and RetryClear save each thread's
 * remaining range, and Resume calls Start again. lockObject guards status, error and type and the
 * public control methods, threadLockObj serializes thread callbacks, and the static range-support
 * flag is shared by every instance once it has been probed.
 */
using GatewayProxy.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;

namespace GatewayProxy.Download
{
    public abstract class DownloadTask : Task, ITaskControl
    {
        /// <summary>
        /// Backing store for the completion event; AThreadFinished invokes it once every thread has
        /// reported Success, after the status is already Completed.
        /// </summary>
        private TaskCompletedDelegate taskCompltedDelegate;
        /// <summary>
        /// 任务成功完成进入已完成状态时触发事件
        /// </summary>
        public override event TaskCompletedDelegate OnTaskCompletedEvent
        {
            add { taskCompltedDelegate += value; }
            remove { taskCompltedDelegate -= value; }
        }
        /// <summary>
        /// Invoked by StateChange for every status change, after the new status has been stored, so
        /// handlers reading TaskStateCode see the new value.
        /// </summary>
        private TaskStatusChanagedDelegate taskStatusChaneged;
        /// <summary>
        /// 任务状态变化时触发
        /// </summary>
        public override event TaskStatusChanagedDelegate OnTaskStatusChanagedEvent
        {
            add { taskStatusChaneged += value; }
            remove { taskStatusChaneged -= value; }
        }
        /// <summary>
        /// Invoked by StateChange each time the status becomes Failed, whether from a thread error,
        /// a failed connection or a file-open failure in RunThreads.
        /// </summary>
        private TaskFailedDelegate taskFailedDelegate;
        /// <summary>
        /// 任务失败且超过允许失败(重复)次数时进入下载失败状态调用
        /// </summary>
        public override event TaskFailedDelegate OnTaskFailedEvent
        {
            add { taskFailedDelegate += value; }
            remove { taskFailedDelegate -= value; }
        }
        /// <summary>
        /// Invoked by StateChange when the status becomes Canceled, either directly from Cancel
        /// when no thread is running or from a thread reporting Cancel.
        /// </summary>
        private TaskCanceledDelegate taskCanceledDelegate;
        /// <summary>
        /// 任务取消时触发
        /// </summary>
        public override event TaskCanceledDelegate OnTaskCanceledEvent
        {
            add { taskCanceledDelegate += value; }
            remove { taskCanceledDelegate -= value; }
        }
        //指定线程数
        private int threadSize = 0;
        /// <summary>
        /// 指定线程数
        /// </summary>
        public int ThreadSize
        {
            // Starts as UADControl.SingleTaskThreads, is lowered to 1 when the server does not
            // support multithreading, and is set to the number of unfinished ranges in RetryClear.
            // GetSingleThreadSize divides by it, so zero there throws DivideByZeroException, and
            // RetryClear returns false for zero.
            get { return threadSize; }
            set { threadSize = value; }
        }
        //记录下载开始的时间
        private long taskStartTime;
        //记录下载暂停开始的时间
        private long taskSuspendStartTime = 0;
        //记录下载暂停开始后经过的时间
        private long taskSuspendLastTime = 0;
        /// <summary>
        /// Bytes written by threads that Suspend has already removed from threadList;
        /// DownloadedSize adds this back so progress does not drop after a pause.
        /// </summary>
        private long taskSuspendDownloadSize = 0;
        /// <summary>
        /// Zero means the size is not known yet. It can come from the "Length" parameter, from the
        /// URI, from the general.length property, or from the range probe in Init, and Pretreatment
        /// rejects a size of zero.
        /// </summary>
        private long fileSize = 0;
        /// <summary>
        /// 文件的大小
        /// </summary>
        public long FileSize
        {
            get { return fileSize; }
            private set { fileSize = value; }
        }
        private string fileName;
        private string fileTo;
        private string method;
        private string thumbnailSize;
        /// <summary>
        /// One Range per thread. GetSingleThreadSize fills it for a fresh start, Suspend and
        /// RetryClear refill it with each thread's remaining range, and RunThreads passes elements
        /// by reference to the threads.
        /// </summary>
        private Range[] ranges;
        /// <summary>
        /// Threads of the current run only; Suspend, Cancel and RetryClear clear it, so anything
        /// that sums over it must account for removed threads separately.
        /// </summary>
        private List<DownloadThread> threadList;
        /// <summary>
        /// Single snapshot object: the constructor fills its identity, Init its file data, and
        /// GetTaskInfos its live values.
        /// </summary>
        private DownloadTaskInfos taskInfos;
        /// <summary>
        /// 文件下载时间
        /// </summary>
        public long DownloadedTime
        {
            // Ticks are 100-nanosecond units, so dividing by 10,000,000 gives whole seconds. For
            // example, a start 90 seconds ago with 30 seconds of accumulated pauses yields 60.
            get { return (DateTime.Now.Ticks - taskStartTime - taskSuspendLastTime) / 10000000; }
        }
        /// <summary>
        /// 文件下载大小
        /// </summary>
        public long DownloadedSize
        {
            get
            {
                long downloadedSize = 0;
                // Sums the current threads' bytes, then adds the bytes saved at earlier
                // suspensions.
                foreach (DownloadThread downloadThread in threadList)
                {
                    downloadedSize += downloadThread.DownloadedSize;
                }
                return downloadedSize + taskSuspendDownloadSize;
            }
        }
        /// <summary>
        /// 文件下载进度
        /// </summary>
        public string DownloadedProgress
        {
            // The division is done in double, so a FileSize of zero raises no exception. With the
            // "00.00" format, 512 of 2048 bytes gives "25.00%" and 5.5 gives "05.50%".
            get { return new StringBuilder((DownloadedSize * 100.0 / FileSize).ToString("00.00")).Append("%").ToString(); }
        }
        /// <summary>
        /// 指定的资源地址是否支持多线程断点续传
        /// </summary>
        public bool IsSuppotMultithreading { get; private set; }
        /// <summary>
        /// Null until the first Init probes the server. Being static, the first result is kept for
        /// every later task, whatever its URL.
        /// </summary>
        private static bool? _IsSuppotRange = null;
        /// <summary>
        /// Guards the one-time probe so that concurrent Init calls send only one range request.
        /// </summary>
        private static object _ISSuppotRangeLockObj = new object();
        /// <summary>
        /// 指定的资源地址是否支持断点续传 若文件大小只有1byte 无法确定，这种情况不视为支持断点续传
        /// </summary>
        public static bool? IsSuppotRange
        {
            get { return DownloadTask._IsSuppotRange; }
            private set { DownloadTask._IsSuppotRange = value; }
        }
        /// <summary>
        /// 文件下载后保存目录
        /// </summary>
        public string FileTo
        {
            get { return fileTo; }
            private set
            {
                // Normalizes FileTo to end with a separator, because paths are built as FileTo +
                // FileName. For example "dl/Image" becomes "dl/Image/" on a platform where the
                // separator is '/'. Null or empty stays empty, which Pretreatment rejects.
                if (string.IsNullOrEmpty(value))
                {
                    fileTo = string.Empty;
                }
                else if (value[value.Length - 1] != Path.DirectorySeparatorChar)
                {
                    fileTo = value + Path.DirectorySeparatorChar;
                }
                else
                {
                    fileTo = value;
                }
            }
        }
        /// <summary>
        /// 文件下载后名称
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            private set { fileName = value; }
        }

        /// <summary>
        /// 需要下载的文件的id
        /// </summary>
        public string ID { get; private set; }

        /// <summary>
        /// 下载文件目标统一资源标志符
        /// </summary>
        public Uri UriTo { get; protected set; }
        /// <summary>
        /// 当前线程状态
        /// </summary>
        public TaskStatus TaskStateCode
        {
            get
            {
                // Every read and write of status, error code and type takes lockObject. Monitor is
                // reentrant, so methods already holding lockObject, such as Start, can still use
                // these properties.
                lock (lockObject)
                {
                    return taskStatus;
                }
            }
            private set
            {
                lock (lockObject)
                {
                    taskStatus = value;
                }
            }
        }
        /// <summary>
        /// 错误码
        /// </summary>
        public TaskErrorCode TaskErrorCode
        {
            get
            {
                lock (lockObject)
                {
                    return errorCode;
                }
            }
            private set
            {
                lock (lockObject)
                {
                    errorCode = value;
                }
            }
        }
        /// <summary>
        /// 任务类型 
        /// </summary>
        public TaskType TaskTypeCode
        {
            get
            {
                lock (lockObject)
                {
                    return taskType;
                }
            }
            private set
            {
                lock (lockObject)
                {
                    taskType = value;
                }
            }
        }

        public string Method
        {
            get
            {
                // Defaults lazily to the lowercased TaskTypeCode name and keeps that value
                // afterwards; for example, TaskType.GetDownloadUrl gives "getdownloadurl".
                if (string.IsNullOrEmpty(method))
                {
                    method = TaskTypeCode.ToString().ToLower();
                }
                return method;
            }
            set
            {
                method = value;
            }
        }
        public IDType IDType { get; private set; }
        public ResultType DownloadType { get; private set; }

        /// <summary>
        /// lockObject serializes the control methods and the status fields; threadLockObj
        /// serializes only the callbacks that arrive from download threads.
        /// </summary>
        private object lockObject = new object(), threadLockObj = new object();

        /// <summary>
        /// 下载任务类构造方法
        /// </summary>
        /// <param name="paramTable">待下载文件参数</param>
        internal DownloadTask(System.Collections.Hashtable paramTable)
            : base(paramTable)
        {
            // Every key is optional, and a missing key leaves the member at its default. The later
            // casts are unboxing conversions, so a present value of the wrong type throws
            // InvalidCastException.
            base.MaxFailedTryAgain = 5;
            string fileToo = string.Empty;
            if (paramTable.ContainsKey("FilePath"))
                fileToo = paramTable["FilePath"] as string;
            if (paramTable.ContainsKey("FileName"))
                FileName = paramTable["FileName"] as string;
            if (paramTable.ContainsKey("ID"))
                this.ID = paramTable["ID"] as string;
            if (paramTable.ContainsKey("Method"))
            {
                this.method = paramTable["Method"] as string;
            }
            if (paramTable.ContainsKey("IDType"))
            {
                IDType = (IDType)paramTable["IDType"];
            }
            if (paramTable.ContainsKey("TaskType"))
            {
                TaskTypeCode = (TaskType)paramTable["TaskType"];
            }
            if (paramTable.ContainsKey("DownloadType"))
            {
                DownloadType = (ResultType)paramTable["DownloadType"];
            }
            if (paramTable.ContainsKey("Length"))
            {
                // Must be a boxed long; a boxed int under "Length" throws InvalidCastException
                // when unboxed here.
                this.FileSize = (long)paramTable["Length"];
            }
            //如果在参数Hash内含有指定的指向文件的url,赋值到下载指向的uri.
            if (paramTable.ContainsKey("UriTo"))
            {
                // The Uri constructor throws for a string that is not an absolute URI, and nothing
                // in the constructor catches it.
                this.UriTo = new Uri(paramTable["UriTo"] as string);
            }
            if (paramTable.ContainsKey("size"))
            {
                thumbnailSize = paramTable["size"] as string;
            }
            try
            {
                // Downloads go into a subfolder named after the IDType under FilePath. With IDType
                // Unused, FileTo stays empty and Pretreatment reports Pretreatment_Params_Error.
                if (string.IsNullOrEmpty(FileTo) && IDType != IDType.Unused)
                {
                    FileTo = System.IO.Path.Combine(fileToo, IDType.ToString());
                }
            }
            catch (Exception ex)
            {
                // Only logged: FileTo stays empty, so Pretreatment later returns
                // Pretreatment_Params_Error.
                Utils.LogUtil.Log.Error(string.Format("StackTrace:{0}, fileTo:{1}, resourceId:{2}", ex.StackTrace, fileToo, this.ID), ex);
            }
            // Init may lower this to 1 after probing the server.
            this.ThreadSize = UADControl.SingleTaskThreads;
            // Start treats Waited as the fresh-start state and splits the whole file into new
            // ranges.
            TaskStateCode = TaskStatus.Waited;
            taskInfos = new DownloadTaskInfos();
            // The argument only sets the initial capacity; threads are added by RunThreads.
            threadList = new List<DownloadThread>(UADControl.SingleTaskThreads);

            // The identity fields are copied once here; Init adds the file data and GetTaskInfos
            // adds the live values.
            taskInfos.ID = ID;
            taskInfos.IDType = IDType;
            taskInfos.TaskType = TaskTypeCode;
        }

        /// <summary>
        /// 给下载准备需要的参数,比如说:文件的名字,文件的大小等...
        /// </summary>
        public override void Init()
        {
            //如果创建下载任务时不提供比较url,那么就需要进行一个url的内部请求.
            if (null == UriTo)
            {
                // No URL was given, so it is requested from the service. A null result stops Init
                // with Pretreatment_ServiceNoFile_Error.
                UriTo = this.GetDownloadUri(this.DownloadType);
                if (null == UriTo)
                {
                    TaskErrorCode = TaskErrorCode.Pretreatment_ServiceNoFile_Error;
                    return;
                } 
            }

            // The fields are passed by ref, so the helper writes straight into the backing fields
            // and bypasses the property setters.
            if (fileSize == 0 || string.IsNullOrEmpty(FileName))
            {
                UADHelper.GetFileSizeAndNameFromUri(UriTo, ref fileSize, ref fileName);
            }

            //如果从改uri还是没取到文件大小,那么就需要从config信息里再做一次查找
            if (fileSize <= 0)
            {
                Hashtable propertyValues = UADHelper.GetSpecifiedProperty(ID, ServiceUrl, this.DownloadType, "general.length");
                try
                {
                    // A value that cannot be converted throws, and the catch only logs it, so
                    // fileSize stays as it was and Pretreatment then reports
                    // Pretreatment_ServiceNoFile_Error.
                    if (propertyValues.ContainsKey("general.length"))
                    {
                        //返回的数据类型可能会是为空的类型
                        fileSize = Convert.ToInt64(propertyValues["general.length"].ToString());
                    }
                }
                catch (Exception)
                {
                    Utils.LogUtil.Log.Error(string.Format("Download GetFileSize Error!length:{0}", propertyValues["length"] as string));
                }
            }


            // The saved name becomes the ID plus the extension of whatever name was found; for
            // example, ID "42" with "photo.jpg" gives "42.jpg", and a name without an extension
            // gives just "42".
            FileName = ID + System.IO.Path.GetExtension(this.fileName);

            // The multithreading check runs only when more than one thread is configured. With
            // exactly one thread, IsSuppotMultithreading stays false and ThreadSize is already 1.
            if (UADControl.SingleTaskThreads != 1)
            {
                IsSuppotMultithreading = UADHelper.IsSuppotMultithreading(UriTo);
                if (!IsSuppotMultithreading)
                {
                    ThreadSize = 1;
                }
            }

            // Double-checked locking: the outer check skips the lock once the flag is known, and
            // the inner check stops a second probe by a thread that waited on the lock. The
            // lockTaken flag makes the finally block release only a lock that was actually taken.
            if (null == IsSuppotRange)
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(DownloadTask._ISSuppotRangeLockObj, ref lockTaken);
                    if (null == DownloadTask.IsSuppotRange)
                    {
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(UriTo);
                        request.KeepAlive = true;
                        request.ProtocolVersion = HttpVersion.Version11;
                        request.AllowAutoRedirect = true;
                        request.Timeout = UADControl.HttpTimeOut;
                        // This asks for bytes from offset 1 to the end. A server that honors
                        // ranges replies 206 with ContentLength equal to the size minus 1; for
                        // example, a 1000-byte file yields 999, so the size is 999 + 1 = 1000.
                        request.AddRange(1);
                        request.Headers.Add("APPKEY", HttpWebResponseUtility.AppKey);
                        request.Headers.Add("NONCE", HttpWebResponseUtility.nonce);

                        WebResponse webResponse = null;

                        try
                        {
                            webResponse = request.GetResponse();
                            // Any status other than 206 means the range was ignored. The full-body
                            // length is still used as the size when none is known, and then the
                            // exception jumps to the catch, which records no range support.
                            if (((HttpWebResponse)webResponse).StatusCode != HttpStatusCode.PartialContent)
                            {
                                if (this.FileSize == 0 && webResponse.ContentLength > 0)
                                {
                                    this.FileSize = webResponse.ContentLength;
                                }
                                throw new Exception();
                            }
                            if (this.FileSize == 0)
                            {
                                this.FileSize = webResponse.ContentLength + 1;
                            }
                            // A known size that disagrees with the probe is also treated as no
                            // range support.
                            if (this.FileSize != webResponse.ContentLength + 1)
                            {
                                throw new Exception();
                            }
                            IsSuppotRange = true;
                        }
                        catch (Exception)
                        {
                            IsSuppotRange = false;
                            Utils.LogUtil.Log.Warn("服务端不支持断点续传");
                        }
                        finally
                        {
                            if (webResponse != null)
                            {
                                // Closes the response in every case, so the probe leaves no
                                // connection open.
                                webResponse.Close();
                            }
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                        System.Threading.Monitor.Exit(DownloadTask._ISSuppotRangeLockObj);
                }
            }


            // changeFileName picks a free "(n)" name, so an existing file is not truncated by
            // Pretreatment.
            if (System.IO.File.Exists(FileTo + FileName))
            {
                changeFileName(1, FileName);
            }
            // The pretreatment result is only stored; Init still goes on to fill taskInfos
            // whatever the code is.
            TaskErrorCode = Pretreatment();
            taskInfos.FileName = FileName;
            taskInfos.FileTo = FileTo;
            taskInfos.FileSize = FileSize;
            taskInfos.AbsoluteUri = UriTo.AbsoluteUri;
            taskInfos.TrueUri = new StringBuilder(UriTo.Scheme).Append("://").Append(UriTo.Host).Append(UriTo.LocalPath).ToString();
            taskInfos.IsSuppotMultithreading = IsSuppotMultithreading;
            // The probe block above has set the flag to true or false by now, so Value does not
            // throw here.
            taskInfos.IsSuppotRange = IsSuppotRange.Value;
        }
        /// <summary>
        /// 重试的时候的一个方法
        /// </summary>
        /// <returns>是否可以进入重试队列</returns>
        public override bool RetryClear()
        {
            lock (lockObject)
            {
                // Returns false when no thread count is set or the task is not Failed; only a
                // failed task can be queued for a retry.
                if (ThreadSize == 0) return false;
                if (TaskStateCode != TaskStatus.Failed) return false;
                // With range support, only unfinished ranges (from < to) are kept, and the task
                // becomes suspended so that Start resumes them. Without range support, the state
                // goes back to Waited and the file starts over.
                if (IsSuppotRange.Value)
                {
                    List<Range> temRanges = new List<Range>();
                    for (int i = 0; i < threadList.Count; i++)
                    {
                        // Each thread is suspended before its range is read. A range with from >=
                        // to is finished and is dropped; for example, of [0,500] and [501,1000]
                        // with the first finished, only the second is kept and ThreadSize becomes
                        // 1.
                        threadList[i].ThreadSuspend();
                        Range temRange = threadList[i].getNewRange();
                        if (temRange.from < temRange.to)
                        {
                            temRanges.Add(temRange);
                        }
                    }
                    // Nothing is left to fetch, so the retry is refused and the task stays Failed.
                    if (temRanges.Count == 0) return false;
                    //从新定位新的尝试下载的起始下载位置.
                    ranges = temRanges.ToArray();
                    //因为下载的线程可能会少于传入创建下载任务时指定的线程数,这里需要处理一下.
                    ThreadSize = ranges.Length;
                    TaskStateCode = TaskStatus.Suspended;
                }
                else
                {
                    // Without range support, Waited makes Start split the file again from the
                    // beginning using the current ThreadSize.
                    TaskStateCode = TaskStatus.Waited;
                }
                // The old threads are dropped and the error code is reset, so the next Start
                // launches fresh threads.
                threadList.Clear();
                TaskErrorCode = TaskErrorCode.Pretreatment_Ok;
                return true;
            }
        }
        /// <summary>
        /// 开始任务
        /// </summary>
        public void Start()
        {
            bool lockTaken = false;
            try
            {
                // lockObject is held while all connections are opened and threads launched, so
                // Cancel or Suspend cannot run halfway through. Resume calls this while already
                // holding the same lock, which works because Monitor is reentrant.
                System.Threading.Monitor.Enter(this.lockObject, ref lockTaken);
                switch (TaskStateCode)
                {
                    //说明当前下载的文件可能是1.上次没有下载完成而退出但是文件已经存在;2.有一个新的相同的任务进入下载列表,但是当前具有一样的文件名称存在.
                    case TaskStatus.Waited:
                        ranges = GetSingleThreadSize(ThreadSize, FileSize);
                        RunThreads();
                        //开始记录时间
                        taskStartTime = DateTime.Now.Ticks;
                        break;
                    case TaskStatus.Suspended:
                        // Reuses the ranges saved by Suspend or RetryClear, so only the unfinished
                        // bytes are requested.
                        RunThreads();
                        break;
                    // Failed and every other state, including Started, Completed and Canceled,
                    // leave the task untouched.
                    case TaskStatus.Failed:
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this.lockObject);
            }
        }
        /// <summary>
        /// 取消任务,如果是第一次启动下载并且没有启动任务线程将进入任务取消状态
        /// </summary>
        public void Cancel()
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.lockObject, ref lockTaken);
                // A second Cancel does nothing.
                if (TaskStateCode == TaskStatus.Canceled)
                {
                    return;
                }
                else if (threadList.Count != 0)
                {
                    // The status is set directly, without StateChange, and each thread is told to
                    // cancel; a Cancel result that a thread later reports goes through
                    // AThreadFinished, which raises the canceled event.
                    TaskStateCode = TaskStatus.Canceled;
                    for (int i = 0; i < threadList.Count; i++)
                    {
                        threadList[i].ThreadCancel();
                    }
                    threadList.Clear();
                }
                else
                {
                    // With no threads running there is nothing to stop, so the error code and
                    // Canceled status are set and the events are raised at once.
                    TaskErrorCode = TaskErrorCode.Cancel;
                    StateChange(TaskStatus.Canceled);
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this.lockObject);
            }
        }
        /// <summary>
        /// 挂起任务
        /// </summary>
        public void Suspend()
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.lockObject, ref lockTaken);
                if (TaskStateCode == TaskStatus.Suspended)
                {
                    return;
                }
                else
                {
                    // The status is not changed here; it becomes Suspended when a thread reports
                    // Suspend through AThreadFinished, which also records the pause start. With no
                    // threads, ranges becomes empty.
                    ranges = new Range[threadList.Count];
                    for (int i = 0; i < threadList.Count; i++)
                    {
                        threadList[i].ThreadSuspend();
                        ranges[i] = threadList[i].getNewRange();
                        // Each thread's bytes are added before threadList is cleared, so
                        // DownloadedSize keeps counting them.
                        taskSuspendDownloadSize += threadList[i].DownloadedSize;
                    }
                    threadList.Clear();
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this.lockObject);
            }
        }
        /// <summary>
        /// 恢复任务
        /// </summary>
        public void Resume()
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.lockObject, ref lockTaken);
                if (TaskStateCode == TaskStatus.Suspended || TaskStateCode == TaskStatus.Canceled)
                {
                    // Adds the pause length to the time that DownloadedTime subtracts; for
                    // example, a resume 50,000,000 ticks after the pause excludes 5 seconds.
                    taskSuspendLastTime += DateTime.Now.Ticks - taskSuspendStartTime;
                    Start();
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this.lockObject);
            }
        }
        /// <summary>
        /// 监听单条线程的结果状态
        /// </summary>
        /// <param name="thread"></param>
        private void AThreadFinished(TaskThread thread)
        {
            bool lockTaken = false;
            try
            {
                // Serializes callbacks from threads that finish at the same moment; it does not
                // take lockObject, so it does not wait on Start or Suspend.
                System.Threading.Monitor.Enter(this.threadLockObj, ref lockTaken);
                switch (thread.ThreadStateCode)
                {
                    // The task completes only when every thread reports Success. Earlier finishers
                    // return here without changing state, so the last one to finish raises
                    // completion.
                    case TaskErrorCode.Success:
                        // i counts the threads with Success, and at the last index any shortfall
                        // returns early. For example, with 3 threads of which 2 have succeeded,
                        // the check at j = 2 finds i = 2, not 3, and returns.
                        int i = 0, size = threadList.Count;
                        for (int j = 0; j < size; j++)
                        {
                            if (threadList[j].ThreadStateCode == TaskErrorCode.Success)
                            {
                                i++;
                            }
                            if (i != size && j == size - 1)
                            {
                                return;
                            }
                        }
                        TaskErrorCode = TaskErrorCode.Success;
                        StateChange(TaskStatus.Completed);
                        // Raised after StateChange, so completion handlers already see the
                        // Completed status.
                        if (taskCompltedDelegate != null)
                        {
                            taskCompltedDelegate(this);
                        }
                        break;
                    // An IO, network or abort error from any single thread marks the whole task
                    // Failed; RetryClear can then keep the unfinished ranges.
                    case TaskErrorCode.IO_Error:
                        TaskErrorCode = TaskErrorCode.IO_Error;
                        StateChange(TaskStatus.Failed);
                        break;
                    case TaskErrorCode.Net_Error:
                        TaskErrorCode = TaskErrorCode.Net_Error;
                        StateChange(TaskStatus.Failed);
                        break;
                    case TaskErrorCode.Thread_Abort_Error:
                        TaskErrorCode = TaskErrorCode.Thread_Abort_Error;
                        StateChange(TaskStatus.Failed);
                        break;
                    case TaskErrorCode.Cancel:
                        TaskErrorCode = TaskErrorCode.Cancel;
                        StateChange(TaskStatus.Canceled);
                        break;
                    case TaskErrorCode.Suspend:
                        // Records when the pause began, so that Resume can leave the pause out of
                        // DownloadedTime.
                        taskSuspendStartTime = DateTime.Now.Ticks;
                        TaskErrorCode = TaskErrorCode.Suspend;
                        StateChange(TaskStatus.Suspended);
                        break;
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this.threadLockObj);
            }
            // Logged outside the lock. The taskInfos size, progress and time fields are refreshed
            // only by GetTaskInfos, so they show the values from its last call.
            Utils.LogUtil.Log.Debug(
                new StringBuilder(" ID:").Append(taskInfos.ID).Append(" IDType:").Append(taskInfos.IDType)
                .Append("  DownloadedSize:").Append(taskInfos.DownloadedSize).Append("  DownloadedProgress:").Append(taskInfos.DownloadedProgress)
                .Append("  ExecTime:").Append(taskInfos.ExecTime).Append("  ErrorCode:").Append(taskInfos.ErrorCode)
                .ToString());
        }
        /// <summary>
        /// 状态变化
        /// </summary>
        /// <param name="statu">状态值</param>
        private void StateChange(TaskStatus statu)
        {
            bool lockTaken = false;
            try
            {
                // StatusLock makes the status write and the event calls one step relative to other
                // StateChange calls. Handlers run inside it on the calling thread, which may be a
                // download thread.
                System.Threading.Monitor.Enter(this.StatusLock, ref lockTaken);
                TaskStateCode = statu;
                if (taskStatusChaneged != null) taskStatusChaneged(this, TaskStateCode);
                // Only Canceled and Failed get their own event here; the completion event is
                // raised by AThreadFinished.
                switch (statu)
                {
                    case TaskStatus.Canceled:
                        if (taskCanceledDelegate != null) taskCanceledDelegate(this);
                        break;
                    case TaskStatus.Failed:
                        if (taskFailedDelegate != null) taskFailedDelegate(this);
                        break;
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(StatusLock);
            }
        }

        /// <summary>
        /// 获取乡音路径文件流对
        /// </summary>
        /// <param name="uri">统一资源标志符</param>
        /// <returns>文件流对</returns>
        private Dictionary<HttpWebResponse, Stream> GetDownloadStreamsDirectory(Uri uri, ref Range[] downloadRange)
        {
            // Opens ThreadSize responses, one per range and in range order. downloadRange must
            // hold at least ThreadSize entries, because a shorter array throws inside the try and
            // ends in the general catch. RunThreads pairs the k-th enumerated entry with
            // ranges[k].
            Dictionary<HttpWebResponse, Stream> streams = new Dictionary<HttpWebResponse, Stream>(ThreadSize);
            List<HttpWebRequest> requests = new List<HttpWebRequest>();
            try
            {
                for (int i = 0; i < ThreadSize; i++)
                {
                    HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
                    request.KeepAlive = true;
                    request.Timeout = UADControl.HttpTimeOut;
                    request.AllowAutoRedirect = true;
                    request.ProtocolVersion = HttpVersion.Version11;
                    // Stops requests to this service point from waiting for a 100-Continue reply.
                    request.ServicePoint.Expect100Continue = false;
                    // Only a part or a resume asks for a range; the whole file is requested
                    // without one.
                    if (downloadRange[i].from > 0 || downloadRange[i].to < FileSize)
                        request.AddRange(downloadRange[i].from, downloadRange[i].to);
                    requests.Add(request);
                    // GetResponse blocks until the server answers, and one failed range discards
                    // every connection already opened.
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    //添加一个线程的请求和响应流到字典里
                    streams.Add(response, response.GetResponseStream());
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                Utils.LogUtil.Log.Error(string.Format("ThreadAbortException ID:{0}", ID));
                foreach (KeyValuePair<HttpWebResponse, Stream> item in streams)
                {
                    if (item.Key != null)
                    {
                        item.Key.Close();
                    }
                    if (item.Value != null)
                    {
                        item.Value.Close();
                    }
                }
                // Each request is aborted in reverse order and removed from the list.
                for (int i = requests.Count - 1; i > -1; i--)
                {
                    requests[i].Abort();
                    requests.Remove(requests[i]);
                }
                streams.Clear();
                TaskErrorCode = TaskErrorCode.Thread_Abort_Error;
                StateChange(TaskStatus.Failed);
                // Returns null after the Thread_Abort_Error failure has been reported here.
                return null;
            }
            catch (Exception ex)
            {
                // After logging, every opened response is closed and the dictionary is emptied,
                // which RunThreads reports as Net_Error.
                Utils.LogUtil.Log.Error(string.Format("Download Task Error \r\nuri:{0}, ex.StackTrace:{1}", uri, ex.StackTrace), ex);
                foreach (KeyValuePair<HttpWebResponse, Stream> item in streams)
                {
                    if (item.Key != null)
                    {
                        item.Key.Close();
                    }
                    if (item.Value != null)
                    {
                        item.Value.Close();
                    }
                }
                for (int i = requests.Count - 1; i > -1; i--)
                {
                    requests[i].Abort();
                    requests.Remove(requests[i]);
                }
                streams.Clear();
            }
            return streams;
        }
        /// <summary>
        /// 跟据总文件大小和线程数分解出每条线程下载的开始和结束位置
        /// </summary>
        /// <param name="threadSize">线程数</param>
        /// <param name="totalSize">文件总大小</param>
        /// <returns>线程下载的开始和结束的数组</returns>
        private Range[] GetSingleThreadSize(int threadSize, long totalSize)
        {
            Range[] ranges = new Range[threadSize];

            long start = 0;

            // For example, 1000 bytes over 3 threads gives temp 333 and the ranges [0,333],
            // [334,667] and [668,1000]. The last range always ends at totalSize, which absorbs the
            // remainder, and one thread gives [0,totalSize], which requests the whole file.
            long temp = totalSize / threadSize;
            for (int i = 0; i < threadSize; i++)
            {
                // Elements are written in place in the array, so Range is assigned as a value type
                // here.
                ranges[i].from = start;
                if (i == threadSize - 1)
                {
                    ranges[i].to = totalSize;
                    break;
                }
                ranges[i].to = start + temp;
                start = start + temp + 1;
            }
            return ranges;
        }
        /// <summary>
        /// 如果文件已经存在，递归获取新的文件名称
        /// </summary>
        /// <param name="tempNum">叠加文件后缀</param>
        /// <param name="name">文件名</param>
        private void changeFileName(int tempNum, string name)
        {
            // Each new candidate is built from FileName, not from the previous candidate. The
            // dot-separated parts before the extension are joined without their dots, so "42.jpg"
            // tries "42(1).jpg", then "42(2).jpg", "a.b.jpg" becomes "ab(1).jpg", and "42" becomes
            // "42(1)". The recursion goes one level deeper for each name already taken.
            if (File.Exists(FileTo + name))
            {
                string[] fileNames = null;
                StringBuilder sb = new StringBuilder();
                try
                {
                    fileNames = this.FileName.Split('.');
                }
                catch (Exception ioEx)
                {
                    Utils.LogUtil.Log.Error(ioEx.StackTrace, ioEx);
                }
                if (fileNames.Length == 1)
                {
                    name = sb.Append(this.FileName).Append("(").Append(tempNum).Append(")").ToString();
                }
                else
                {
                    for (int i = 0, size = fileNames.Length - 1; i < size; i++)
                    {
                        sb.Append(fileNames[i]);
                    }
                    name = sb.Append("(").Append(tempNum).Append(").").Append(fileNames[fileNames.Length - 1]).ToString();
                }
                changeFileName(++tempNum, name);
            }
            else
            {
                // FileName changes only once a free name is found.
                FileName = name;
                return;
            }
        }
        /// <summary>
        /// 执行下载文件任务前预检查
        /// </summary>
        /// <returns>任务错误码</returns>
        private TaskErrorCode Pretreatment()
        {
            // The checks run in order, so the first failing one decides the code: missing
            // parameters, then an unknown size or name, then too little free space, then file
            // errors.
            if (string.IsNullOrEmpty(FileTo) || string.IsNullOrEmpty(ID) || null == UriTo)
            {
                return TaskErrorCode.Pretreatment_Params_Error;
            }

            if (FileSize == 0 || string.IsNullOrEmpty(FileName))
            {
                return TaskErrorCode.Pretreatment_ServiceNoFile_Error;
            }
            if (FileSize > UADHelper.GetFreeSpace(FileTo))
            {
                return TaskErrorCode.Pretreatment_No_Space;
            }
            FileStream fileStream = null;
            try
            {
                if (!Directory.Exists(FileTo))
                {
                    Directory.CreateDirectory(FileTo);
                }
                // FileMode.Create creates or truncates the file, and SetLength then grows it to
                // the full size so that each thread can seek to its own offset and write there.
                // For example, a 1000-byte download starts as a 1000-byte file.
                fileStream = File.Open(FileTo + FileName, FileMode.Create);
                fileStream.SetLength(FileSize);
                fileStream.Flush();
            }
            catch (Exception ioEx)
            {
                Utils.LogUtil.Log.Error(ioEx.StackTrace, ioEx);
                return TaskErrorCode.Pretreatment_IO_Error;
            }
            finally
            {
                //关闭文件流
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
            return TaskErrorCode.Pretreatment_Ok;
        }
        /// <summary>
        /// 执行下载任务
        /// </summary>
        private void RunThreads()
        {
            // Marked Starting before the connections are opened, so listeners see Starting even when
            // opening fails.
            StateChange(TaskStatus.Starting);
            Dictionary<HttpWebResponse, Stream> downloadStream = null;
            downloadStream = GetDownloadStreamsDirectory(UriTo, ref ranges);
            // A null or empty result from the connection step becomes a Net_Error failure.
            if (downloadStream == null || downloadStream.Count == 0)
            {
                TaskErrorCode = TaskErrorCode.Net_Error;
                StateChange(TaskStatus.Failed);
                return;
            }
            int k = 0;
            // Responses and streams are copied into arrays in enumeration order, so index i lines
            // up with ranges[i].
            HttpWebResponse[] resList = new HttpWebResponse[downloadStream.Count];
            Stream[] streamList = new Stream[downloadStream.Count];
            foreach (var item in downloadStream)
            {
                resList[k] = item.Key;
                streamList[k] = item.Value;
                k++;
            }
            FileStream fileStream;
            for (int i = 0; i < downloadStream.Count; i++)
            {
                fileStream = null;
                try
                {
                    // Each thread gets its own FileStream on the same file. FileShare.ReadWrite
                    // lets these streams be open at the same time, and each one is positioned at
                    // its range start.
                    fileStream = new FileStream(FileTo + FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                    fileStream.Seek(ranges[i].from, SeekOrigin.Begin);
                    fileStream.SetLength(FileSize);
                }
                catch (Exception ex)
                {
                    Utils.LogUtil.Log.Error(string.Format("DownloadTask FileStream Error\r\nFileTo:{0}, FileName:{1}, ranges[i].from:{2}, ranges[i].to:{3}\r\nex.StackTrace:{4}"
                        , FileTo, FileName, ranges[i].from, ranges[i].to, ex.StackTrace), ex);
                }
                // A missing stream or response stops the launch with IO_Error; threads already
                // started for earlier ranges stay in threadList.
                if (fileStream == null || resList[i] == null || streamList[i] == null)
                {
                    TaskErrorCode = TaskErrorCode.IO_Error;
                    StateChange(TaskStatus.Failed);
                    return;
                }
                // The range element is passed by reference to the thread's constructor, and its
                // remaining range is later read back through getNewRange.
                DownloadThread threadPart = new DownloadThread(resList[i], fileStream, streamList[i], ref ranges[i]);
                threadList.Add(threadPart);
                // The handler is attached before ThreadStart, so a thread that finishes at once
                // still reports to AThreadFinished.
                threadPart.ThreadFinished += AThreadFinished;
                threadPart.ThreadStart();
                TaskErrorCode = TaskErrorCode.Start_Ok;
                // Raised once for each launched thread, so listeners get one Started event per
                // range.
                StateChange(TaskStatus.Started);
            }
        }
        /// <summary>
        /// 获取文件下载路径
        /// </summary>
        /// <param name="resultType"></param>
        /// <returns></returns>
        private Uri GetDownloadUri(ResultType resultType)
        {
            string resourceView = string.Empty;
            Hashtable paramTable = new Hashtable();
            // Resource asks for the file and Thumbnail for a thumbnail, with size added only when
            // one was given. Any other ResultType leaves the view empty and sends no get_type.
            switch (resultType)
            {
                case ResultType.Resource:
                    resourceView = ResourceView.RESOURCE_DOWNLOAD_RESOURCEVIEW;
                    paramTable.Add("get_type", "file");
                    break;
                case ResultType.Thumbnail:
                    resourceView = ResourceView.RESOURCE_THUMBNAIL_RESOURCEVIEW;
                    paramTable.Add("get_type", "thumbnail");
                    if (!string.IsNullOrEmpty(thumbnailSize))
                    {
                        paramTable.Add("size", thumbnailSize);
                    }
                    break;
            }
            paramTable.Add("Method", HttpMethod.POST);
            paramTable.Add("ResourceView", resourceView);
            paramTable.Add("Resource", ID);
            paramTable.Add("TaskType", TaskType.GetDownloadUrl);
            //添加服务器路径属性到参数表中
            paramTable.Add("ServiceUrl", base.ServiceUrl);

            PostData.TransportDataTask postTask = new GetDownloadUrlTask(paramTable);

            // The result is returned from this call and used directly, so Init waits for the URL
            // request to finish.
            TaskResult taskResult = postTask.ExecAsync();

            if (taskResult != null)
            {
                // The parsed string goes to the Uri constructor, which throws for a value that is
                // not an absolute URI, and nothing here catches it.
                string absoultUri = UADHelper.GetDownloadUrl(taskResult.ResultStr);
                // An empty URL maps to null, which Init reports as Pretreatment_ServiceNoFile_Error.
                return absoultUri == string.Empty ? null : new Uri(absoultUri);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 获取任务信息
        /// </summary>
        /// <returns></returns>
        public override TaskInfos GetTaskInfos()
        {
            // Refreshes the live values into the shared taskInfos and returns that same instance
            // each time, so a caller holding it sees later refreshes.
            taskInfos.TaskStatus = TaskStateCode;
            taskInfos.ErrorCode = TaskErrorCode;
            taskInfos.ExecTime = DownloadedTime;
            taskInfos.DownloadedSize = DownloadedSize;
            taskInfos.DownloadedProgress = DownloadedProgress;
            taskInfos.ThreadSize = ThreadSize;
            return taskInfos;
        }

        /// <summary>
        /// Reads UriTo's members, so UriTo must be set, either from the constructor's "UriTo"
        /// parameter or by Init.
        /// </summary>
        public override string ToString()
        {
            StringBuilder infoStr = new StringBuilder();
            infoStr.Append("TaskTypeCode:").Append(TaskTypeCode);
            infoStr.Append("||。FileName:").Append(this.FileName);
            infoStr.Append("||。FileTo:").Append(this.FileTo);
            infoStr.Append("||。FileSize:").Append(this.FileSize);
            infoStr.Append("||。ResourceId").Append(this.ID);
            infoStr.Append("||。AbsoluteUri:").Append(this.UriTo.AbsoluteUri);
            infoStr.Append("||。TrueUri:").Append(this.UriTo.Scheme).Append("://").Append(this.UriTo.Host).Append(this.UriTo.LocalPath);
            infoStr.Append("||。DownloadedSize:").Append(this.DownloadedSize);
            infoStr.Append("||。DownloadedProgress:").Append(this.DownloadedProgress);
            infoStr.Append("||。DownloadTime:").Append(this.DownloadedTime);
            infoStr.Append("||。TreadStateCode:").Append(TaskStateCode);
            infoStr.Append("||。TaskErrorCode:").Append(TaskErrorCode);
            infoStr.Append("||。suppotMultithreading:").Append(this.IsSuppotMultithreading);
            infoStr.Append("||。threadSize:").Append(this.ThreadSize);
            return infoStr.ToString();
        }
    }

}
