/*
 * Uploads one local file as a multipart/form-data HTTP request and tracks the upload as a task
 * with a state, an error code and events. The constructor reads a Hashtable of parameters into the
 * target URI, HTTP method, header entries, ID, metadata and task type. Init then derives the file
 * name, size, boundary and the multipart header and trailer bytes. Start opens the file and the
 * request stream and hands them to an UploadThread, which reports back through AThreadFinished;
 * that method maps the report onto the task state and raises events via StateChange. lockObject
 * guards the state, error code and type, and GetTaskInfos copies them, with progress, into one
 * shared UploadTaskInfos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using GatewayProxy.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Utils;


namespace GatewayProxy.Upload
{
    /// <summary>
    /// Subclasses only forward their table, so the TaskType entry, not the subclass, selects the
    /// multipart layout in GetHttpContentHeader and the default Method name.
    /// </summary>
    public abstract class UploadTask : Task, ITaskControl
    {
        /// <summary>
        /// Guards taskStatus, errorCode and taskType behind their properties and the bodies of
        /// RetryClear, Start, Cancel, Suspend and Resume; lock is reentrant, so those bodies can
        /// still use the locked properties.
        /// </summary>
        private object lockObject = new object();
        /// <summary>
        /// Used only by AThreadFinished, so finish reports are handled one at a time without
        /// holding lockObject for the whole switch.
        /// </summary>
        private object threadLockObj = new object();

        // 以下为公共字段
        public long FileSize { get; private set; }
        public Uri UriTo { get; private set; }
        public String ID { get; private set; }
        public String DirectoryPath { get; private set; }
        public String FileName { get; private set; }
        /// <summary>
        /// TimeSpan.Seconds is the seconds component, 0 to 59, not the total: 75 seconds since
        /// Start, less suspended time, reads as 15.
        /// </summary>
        public int UploadedTime { get { return new TimeSpan(DateTime.Now.Ticks - taskStartTime - taskSuspendLastTime).Seconds; } }
        /// <summary>
        /// Reads 0 before Start and after RetryClear drops the thread.
        /// </summary>
        public long UploadedSize { get { return uploadThread == null ? 0 : uploadThread.UploadedSize; } }
        /// <summary>
        /// Percentage with two decimals: 512 of 2048 bytes gives "25.00%" and 5 of 100 gives
        /// "05.00%". The division is done in double, so a FileSize of 0 gives NaN or infinity text
        /// rather than an exception.
        /// </summary>
        public String UploadedProgress { get { return new StringBuilder((UploadedSize * 100D / FileSize).ToString("00.00")).Append("%").ToString(); } }
        public String Boundary { get; private set; }
        public String Meta { get; private set; }
        public TaskStatus TaskStateCode
        {
            get { lock (lockObject) { return taskStatus; } }
            private set { lock (lockObject) { taskStatus = value; } }
        }
        public TaskErrorCode TaskErrorCode 
        {
            get { lock (lockObject) { return errorCode; } }
            private set { lock (lockObject) { errorCode = value; } }
        }
        public TaskType TaskTypeCode
        {
            get { lock (lockObject) { return taskType; } }
            private set { lock (lockObject) { taskType = value; } }
        }
        public String Method
        {
            get
            {
                // Falls back to the lower-cased task type name, e.g. TaskType.UploadResourceThumbnail gives
                // "uploadresourcethumbnail".
                if (string.IsNullOrEmpty(method))
                    method = TaskTypeCode.ToString().ToLower();
                return method;
            }
            set
            {
                method = value;
            }
        }
        public HttpMethod HttpMethod { get; private set; }
        public IDType IDType { get; private set; }

        /// <summary>
        /// Completed handlers; AThreadFinished calls them only on a Success report, after the
        /// status-changed event.
        /// </summary>
        private TaskCompletedDelegate taskCompletedHandler;
        //重载抽象类任务完成事件方法
        public override event TaskCompletedDelegate OnTaskCompletedEvent
        {
            add
            {
                TaskCompletedDelegate initHandler = this.taskCompletedHandler;
                TaskCompletedDelegate assumedHandler;
                // Lock-free add: build the combined delegate from the value last seen and store it
                // only if the field still holds that value. If another thread changed it
                // meanwhile, CompareExchange returns the newer value and the loop retries with it.
                // The remove accessors and the three events below use the same loop.
                do
                {
                    assumedHandler = initHandler;
                    TaskCompletedDelegate newHandler = (TaskCompletedDelegate)Delegate.Combine(assumedHandler, value);
                    initHandler = System.Threading.Interlocked.CompareExchange(ref this.taskCompletedHandler, newHandler, assumedHandler);
                } while (initHandler != assumedHandler);
            }
            remove
            {
                TaskCompletedDelegate initHandler = this.taskCompletedHandler;
                TaskCompletedDelegate assumedHandler;
                do
                {
                    assumedHandler = initHandler;
                    TaskCompletedDelegate newHandler = (TaskCompletedDelegate)Delegate.Remove(assumedHandler, value);
                    initHandler = System.Threading.Interlocked.CompareExchange(ref this.taskCompletedHandler, newHandler, assumedHandler);
                } while (initHandler != assumedHandler);
            }
        }
        /// <summary>
        /// Status handlers, invoked by StateChange with the task and its new state on every change
        /// that goes through StateChange.
        /// </summary>
        private TaskStatusChanagedDelegate taskStatusChangedHandler;
        //重载抽象类转态改变事件方法
        public override event TaskStatusChanagedDelegate OnTaskStatusChanagedEvent
        {
            add
            {
                TaskStatusChanagedDelegate initHandler = this.taskStatusChangedHandler;
                TaskStatusChanagedDelegate assumedHandler;
                do
                {
                    assumedHandler = initHandler;
                    TaskStatusChanagedDelegate newHandler = (TaskStatusChanagedDelegate)Delegate.Combine(assumedHandler, value);
                    initHandler = System.Threading.Interlocked.CompareExchange(ref this.taskStatusChangedHandler, newHandler, assumedHandler);
                } while (initHandler != assumedHandler);
            }
            remove
            {
                TaskStatusChanagedDelegate initHandler = this.taskStatusChangedHandler;
                TaskStatusChanagedDelegate assumedHandler;
                do
                {
                    assumedHandler = initHandler;
                    TaskStatusChanagedDelegate newHandler = (TaskStatusChanagedDelegate)Delegate.Remove(assumedHandler, value);
                    initHandler = System.Threading.Interlocked.CompareExchange(ref this.taskStatusChangedHandler, newHandler, assumedHandler);
                } while (initHandler != assumedHandler);
            }
        }
        /// <summary>
        /// Failed handlers, called by StateChange after the status event when the new state is
        /// Failed.
        /// </summary>
        private TaskFailedDelegate taskFailedHandler;
        //重载抽象类任务失败事件方法
        public override event TaskFailedDelegate OnTaskFailedEvent
        {
            add
            {
                TaskFailedDelegate initHandler = this.taskFailedHandler;
                TaskFailedDelegate assumedHandler;
                do
                {
                    assumedHandler = initHandler;
                    TaskFailedDelegate newHandler = (TaskFailedDelegate)Delegate.Combine(assumedHandler, value);
                    initHandler = System.Threading.Interlocked.CompareExchange(ref this.taskFailedHandler, newHandler, assumedHandler);
                } while (initHandler != assumedHandler);
            }
            remove
            {
                TaskFailedDelegate initHandler = this.taskFailedHandler;
                TaskFailedDelegate assumedHandler;
                do
                {
                    assumedHandler = initHandler;
                    TaskFailedDelegate newHandler = (TaskFailedDelegate)Delegate.Remove(assumedHandler, value);
                    initHandler = System.Threading.Interlocked.CompareExchange(ref this.taskFailedHandler, newHandler, assumedHandler);
                } while (initHandler != assumedHandler);
            }
        }
        /// <summary>
        /// Canceled handlers, called by StateChange when the new state is Canceled; a Cancel with a
        /// running thread reaches them only through AThreadFinished.
        /// </summary>
        private TaskCanceledDelegate taskCanceledHandler;
        //重载抽象类终止任务事件方法
        public override event TaskCanceledDelegate OnTaskCanceledEvent
        {
            add
            {
                TaskCanceledDelegate initHandler = this.taskCanceledHandler;
                TaskCanceledDelegate assumedHandler;
                do
                {
                    assumedHandler = initHandler;
                    TaskCanceledDelegate newHandler = (TaskCanceledDelegate)Delegate.Combine(assumedHandler, value);
                    initHandler = System.Threading.Interlocked.CompareExchange(ref this.taskCanceledHandler, newHandler, assumedHandler);
                } while (initHandler != assumedHandler);
            }
            remove
            {
                TaskCanceledDelegate initHandler = this.taskCanceledHandler;
                TaskCanceledDelegate assumedHandler;
                do
                {
                    assumedHandler = initHandler;
                    TaskCanceledDelegate newHandler = (TaskCanceledDelegate)Delegate.Remove(assumedHandler, value);
                    initHandler = System.Threading.Interlocked.CompareExchange(ref this.taskCanceledHandler, newHandler, assumedHandler);
                } while (initHandler != assumedHandler);
            }
        }

        /// <summary>
        /// Field order matters: ID is read before GetUploadUri builds the URI from it. Absent keys
        /// leave their properties at default values, while IDType and TaskType values are unboxed
        /// directly and throw here if they hold another type.
        /// </summary>
        internal UploadTask(Hashtable paramTable)
            : base(paramTable)
        {
            this.MaxFailedTryAgain = 20;
            if (paramTable.ContainsKey("FilePath")) this.filePath = paramTable["FilePath"] as String;
            if (paramTable.ContainsKey("ID")) this.ID = paramTable["ID"] as String;
            if (paramTable.ContainsKey("Metajson")) this.Meta = paramTable["Metajson"] as String;
            if (paramTable.ContainsKey("IDType")) this.IDType = (IDType)paramTable["IDType"];
            if (paramTable.ContainsKey("TaskType")) this.TaskTypeCode = (TaskType)paramTable["TaskType"];
            
            // These entries become HTTP headers on PUT, and on POST for a ResourceId.
            requestParaTable = new Hashtable();
            if (paramTable.Contains("lastmodifytime"))
            {
                requestParaTable.Add("lastmodifytime", paramTable["lastmodifytime"].ToString());
            }
            if (paramTable.Contains("data"))
            {
                requestParaTable.Add("data", paramTable["data"].ToString());
            }
            if (paramTable.Contains("nocache"))
            {
                // Only the key's presence counts; its value is ignored and the header is always
                // "1".
                requestParaTable.Add("nocache", "1");
            }
            // GetUploadUri can assign HttpMethod from the Method key, but the next line assigns it
            // again from GetUploadMethod, which decides the final value.
            this.UriTo = GetUploadUri(paramTable);
            this.HttpMethod = GetUploadMethod(paramTable);
            // Waited is the only state from which Start proceeds.
            this.TaskStateCode = TaskStatus.Waited;
            taskInfos = new UploadTaskInfos();
            taskInfos.ID = ID;
            taskInfos.TaskType = TaskTypeCode;
            taskInfos.IDType = IDType;
        }

        /// <summary>
        /// Must run before Start: contentHeaderBytes and contentEndBytes, which GetWebRequest uses
        /// for ContentLength, are built only here.
        /// </summary>
        public override void Init()
        {
            // A null URI or a NULL method stops setup here, leaving FileName, Boundary and the
            // body bytes unset.
            if (null == this.UriTo || this.HttpMethod == HttpMethod.NULL)
            {
                this.TaskErrorCode = TaskErrorCode.Pretreatment_Params_Error;
                return;
            }

            this.FileName = UADHelper.GetFileNameFromPath(filePath);
            this.DirectoryPath = UADHelper.GetFileDirectoryPathFromPath(filePath);
            this.Boundary = UADHelper.GetBoundary(13);
            // Closing delimiter of the multipart body; for a boundary B it is "\r\n--B--\r\n",
            // eight bytes plus the UTF-8 length of B.
            this.contentEndBytes = Encoding.UTF8.GetBytes("\r\n--" + Boundary + "--\r\n");
            // The code from Pretreatment is recorded but does not stop the lines below, and the
            // state stays Waited either way, so callers must check TaskErrorCode after Init.
            this.TaskErrorCode = Pretreatment();

            taskInfos.FileName = FileName;
            taskInfos.DirectoryPath = DirectoryPath;
            taskInfos.FileSize = FileSize;
            taskInfos.AbsoluteUri = UriTo.AbsoluteUri;
            taskInfos.TrueUri = new StringBuilder(UriTo.Scheme).Append("://").Append(UriTo.Host).Append(UriTo.LocalPath).ToString();
        }

        /// <summary>
        /// Only a Failed task can be reset; it returns to Waited with Pretreatment_Ok and no
        /// thread, and true tells the caller Start may run again. Any other state returns false and
        /// is left unchanged.
        /// </summary>
        public override bool RetryClear()
        {
            lock (lockObject)
            {
                if (TaskStateCode == TaskStatus.Failed)
                {
                    TaskStateCode = TaskStatus.Waited;
                    TaskErrorCode = TaskErrorCode.Pretreatment_Ok;
                    uploadThread = null;
                    return true;
                }
                return false;
            }
        }

        public void Start()
        {
            lock (lockObject)
            {
                // Every other state is ignored, so a repeated Start while the upload runs does
                // nothing.
                if (TaskStateCode != TaskStatus.Waited) return ;
                // StateChange runs here with lockObject held, so handlers execute on the caller's
                // thread inside that lock.
                StateChange(TaskStatus.Starting);
                FileStream fs = null;
                // With an empty filePath no file is opened and fs stays null.
                if (!String.IsNullOrEmpty(filePath))
                {
                    try
                    {
                        // The file is only read, so a read-only file, or one another program
                        // holds open for reading, can be uploaded.
                        fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    }
                    catch (Exception e) { LogUtil.Log.Error(e.StackTrace, e);this.TaskErrorCode = TaskErrorCode.IO_Error;StateChange(TaskStatus.Failed);return; }
                }

                // GetWebRequest also rereads FileSize, which the range below and ContentLength
                // both use.
                HttpWebRequest request = GetWebRequest(this.UriTo);

                if (request == null) { this.TaskErrorCode = TaskErrorCode.Net_Error ;StateChange(TaskStatus.Failed);return; }
                // The range always starts at 0, so every Start, including one after RetryClear,
                // sends the whole file.
                Range range = new Range() { from = 0, to = this.FileSize };

                Stream stream = null;
                // An exception from GetRequestStream is logged and handled like a null stream.
                try { stream = request.GetRequestStream(); } catch (Exception e) { LogUtil.Log.Error(e.StackTrace, e); }
                if (stream == null) 
                { 
                    fs.Close();
                    request.Abort();
                    fs = null;
                    request = null;
                    this.TaskErrorCode = TaskErrorCode.Net_Error;StateChange(TaskStatus.Failed);
                }
                else
                {
                    // From here the thread holds the request, stream and file; the task keeps only
                    // uploadThread.
                    this.uploadThread = new UploadThread(request, stream, fs, contentHeaderBytes, contentEndBytes, ref range);
                    // Subscribing before ThreadStart means a finish report raised right away still
                    // reaches AThreadFinished.
                    this.uploadThread.ThreadFinished += AThreadFinished;
                    this.uploadThread.ThreadStart();
                    this.TaskErrorCode = TaskErrorCode.Start_Ok;
                    StateChange(TaskStatus.Started);
                }
            }
            // Set outside the lock after the state has moved; the early returns above skip it, but
            // the null-stream failure path does not.
            taskStartTime = DateTime.Now.Ticks;
        }

        /// <summary>
        /// With a running thread, Cancel only marks the state. The cancel events fire when the
        /// thread reports Cancel. With no thread, they fire at once.
        /// </summary>
        public void Cancel()
        {
            lock (lockObject)
            {
                if (TaskStateCode == TaskStatus.Canceled) return;
                if (this.uploadThread != null)
                {
                    this.TaskStateCode = TaskStatus.Canceled;
                    this.uploadThread.ThreadCancel();
                }
                else
                {
                    this.TaskErrorCode = TaskErrorCode.Cancel;
                    StateChange(TaskStatus.Canceled);
                }
            }
        }

        /// <summary>
        /// The state becomes Suspended only when the thread reports Suspend.
        /// </summary>
        public void Suspend()
        {
            lock (lockObject)
            {
                if (TaskStateCode == TaskStatus.Suspended) return;
                // uploadThread is used without a null check, so Suspend needs a prior successful
                // Start; the thread answers through AThreadFinished with Suspend.
                this.uploadThread.ThreadSuspend();
            }
        }

        public void Resume()
        {
            lock (lockObject)
            {
                // Only adds the paused span to the total that UploadedTime subtracts; it makes no
                // call on the thread and changes no state. Paused at tick T and resumed 50,000,000
                // ticks later, the total grows by 5 seconds.
                taskSuspendLastTime += DateTime.Now.Ticks - taskSuspendStartTime;
            }
        }

        #region ~ 私有层 ~

        private Uri GetUploadUri(Hashtable paramTable)
        {
            try
            {

                if (paramTable.ContainsKey("UriTo")) return new Uri(paramTable["UriTo"] as string);
                // Without a UriTo entry a Method entry is required: unboxing a missing value
                // throws, the catch returns null, and Init then stops with
                // Pretreatment_Params_Error.
                this.HttpMethod = (HttpMethod)paramTable["Method"];
                return new Uri(string.Format("{0}{1}/{2}", ServiceUrl,
                    (string)paramTable["ResourceView"],
                    ID));
                
            }
            catch (Exception)
            {
                LogUtil.Log.Error("生成上传URI错误！");
                return null;
            }
        }

        private HttpMethod GetUploadMethod(Hashtable paramTable)
        {
            try
            {
                // A missing key gives PUT; a value of another type gives NULL.
                if (paramTable.ContainsKey("Method")) return (HttpMethod)paramTable["Method"];
                return HttpMethod.PUT;
            }
            catch (Exception)
            {
                LogUtil.Log.Error("生成上传URI错误！");
                return HttpMethod.NULL;
            }
        }

        /// <summary>
        /// Meta and ID are both required; an empty one, or a Meta that yields no header, gives
        /// Pretreatment_Params_Error. FileSize is set first, whatever the outcome.
        /// </summary>
        private TaskErrorCode Pretreatment()
        {
            this.FileSize = UADHelper.GetFileSizeFromPath(filePath);
            if (string.IsNullOrEmpty(Meta)||string.IsNullOrEmpty(ID))
            {
                return TaskErrorCode.Pretreatment_Params_Error;
            }
            this.contentHeaderBytes = GetHttpContentHeader(this.FileSize);
            if (null == contentHeaderBytes) return TaskErrorCode.Pretreatment_Params_Error;
            return TaskErrorCode.Pretreatment_Ok;
        }

        private HttpWebRequest GetWebRequest(Uri uri)
        {
            HttpWebRequest request = null;
            // FileSize is read again so ContentLength follows the file's size at Start time; the
            // Content-Length line in contentHeaderBytes keeps the size from Init.
            this.FileSize = UADHelper.GetFileSizeFromPath(filePath);
            try { request = WebRequest.Create(uri) as HttpWebRequest; }
            catch (WebException e) { LogUtil.Log.Error(e.StackTrace, e); }
            if (request == null) return null;
            // POST sends the table entries as headers for a ResourceId and a single filemeta
            // header holding Meta otherwise; PUT sends the table entries; any other method adds
            // none of these.
            switch (this.HttpMethod)
            {
                case HttpMethod.POST:
                    {
                        if (IDType == IDType.ResourceId)
                        {
                            if (requestParaTable!=null && requestParaTable.Count > 0)
                                UADHelper.AddHttpHeader(request.Headers, requestParaTable);
                        }
                        else
                        {
                            UADHelper.AddHttpHeader(request.Headers, new Hashtable()
                            {
                                {"filemeta", this.Meta}
                            });
                        }
                    }
                    break;
                case HttpMethod.PUT:
                    {
                        if (requestParaTable != null && requestParaTable.Count > 0)
                            UADHelper.AddHttpHeader(request.Headers, requestParaTable);
                    }
                    break;
            }
            // Authorization carries the value GetSecretKey derives from the full absolute URI,
            // query included; APPKEY and NONCE come from HttpWebResponseUtility as they stand.
            String secretKey = HttpWebResponseUtility.GetSecretKey(uri.AbsoluteUri);
            request.Headers.Add("APPKEY", HttpWebResponseUtility.AppKey);
            request.Headers.Add("NONCE", HttpWebResponseUtility.nonce);
            request.Headers.Add("Authorization", secretKey);

            request.Method = this.HttpMethod.ToString();
            request.KeepAlive = true;
            request.ContentType = "multipart/form-data; boundary=" + this.Boundary;
            // ContentLength is the sum of the header bytes, the file size and the closing
            // delimiter: a 180-byte header, a 1,000-byte file and a 30-byte trailer give 1,210.
            request.ContentLength = contentHeaderBytes.Length + this.FileSize + contentEndBytes.Length;
            request.Credentials = CredentialCache.DefaultCredentials;
            // Timeout is in milliseconds, so Int32.MaxValue allows about 24.8 days before the
            // request times out.
            request.Timeout = Int32.MaxValue;
            return request;
        }

        /// <summary>
        /// Returns the multipart bytes that precede the file content, or null when Meta does not
        /// parse as a JSON object.
        /// </summary>
        private byte[] GetHttpContentHeader(long fileSize)
        {
            NameValueCollection collection = new NameValueCollection();
            String jsonObj = null;
            JObject jd = null;
            try
            {
                jd = JObject.Parse(Meta);
                // Re-serializing gives compact JSON, which is the value sent as file_index.
                jsonObj = JsonConvert.SerializeObject(jd);
            }
            catch (Exception e) { LogUtil.Log.Error(e.StackTrace, e); }
            if (jsonObj == null) return null;
            StringBuilder sb = null;
            // Three layouts. UploadBookDirectory sends only the file part. UploadResourceThumbnail
            // sends four fields copied from Meta plus method and file_id. Every other type sends
            // the whole Meta as file_index, plus method and file_id.
            if (TaskTypeCode == TaskType.UploadBookDirectory)
            {
                sb = new StringBuilder();
                sb.Append("\r\n--");
                sb.Append(this.Boundary);
                sb.Append("\r\n");
                sb.Append("Content-Disposition: form-data; name=\"file\"; filename=\"");
                sb.Append(filePath + "\"\r\n");
                sb.Append("Content-Length:");
                sb.Append(fileSize);
                sb.Append("\r\n");
                sb.Append("Content-Type: application/octet-stream");
                sb.Append("\r\n\r\n");
            }
            else if (TaskTypeCode == TaskType.UploadResourceThumbnail)
            {
                // These four keys must exist in Meta: a missing one makes the indexer return null,
                // and ToString then throws outside the try and out of Init.
                collection["without_index"] = jd["without_index"].ToString();
                collection["id"] = jd["id"].ToString();
                collection["size"] = jd["size"].ToString();
                collection["file_type"] = jd["file_type"].ToString();
                collection["method"] = Method;
                collection["file_id"] = ID;
                // Each field becomes one part; with boundary B, method "uploadresource" gives
                // "\r\n--B\r\nContent-Disposition: form-data;
                // name="method";\r\n\r\nuploadresource".
                string filetemplate = "\r\n--" + Boundary +
                                     "\r\nContent-Disposition: form-data; name=\"{0}\";" +
                                     "\r\n\r\n{1}";
                sb = new StringBuilder();
                // NameValueCollection keeps keys in insertion order, so fields go out in the order
                // assigned above.
                foreach (var item in collection.Keys)
                {
                    sb.Append(String.Format(filetemplate, item, collection[(String)item]));
                }

                sb.Append("\r\n--");
                sb.Append(this.Boundary);
                sb.Append("\r\n");
                sb.Append("Content-Disposition: form-data; name=\"file\"; filename=\"");
                // The filename attribute carries the full filePath, directory included, not
                // FileName.
                sb.Append(filePath + "\"\r\n");
                sb.Append("Content-Length:");
                sb.Append(fileSize);
                sb.Append("\r\n");
                sb.Append("Content-Type: application/octet-stream");
                sb.Append("\r\n\r\n");
            }
            else
            {
                collection["file_index"] = jsonObj;
                collection["method"] = Method;
                collection["file_id"] = ID;
                string filetemplate = "\r\n--" + Boundary +
                                     "\r\nContent-Disposition: form-data; name=\"{0}\";" +
                                     "\r\n\r\n{1}";
                sb = new StringBuilder();
                foreach (var item in collection.Keys)
                {
                    sb.Append(String.Format(filetemplate, item, collection[(String)item]));
                }

                sb.Append("\r\n--");
                sb.Append(this.Boundary);
                sb.Append("\r\n");
                sb.Append("Content-Disposition: form-data; name=\"file\"; filename=\"");
                sb.Append(filePath + "\"\r\n");
                sb.Append("Content-Length:");
                sb.Append(fileSize);
                sb.Append("\r\n");
                sb.Append("Content-Type: application/octet-stream");
                sb.Append("\r\n\r\n");
            }
            // UTF-8, so non-ASCII text in Meta or the path takes more than one byte per character.
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        /// <summary>
        /// Sets the state, then raises the status event, then the Failed or Canceled event when the
        /// new state matches. It locks StatusLock, not lockObject, and handlers run synchronously
        /// inside it.
        /// </summary>
        private void StateChange(TaskStatus statu)
        {
            lock (StatusLock)
            {
                TaskStateCode = statu;
                if (taskStatusChangedHandler != null) taskStatusChangedHandler(this, this.TaskStateCode);
                if (statu == TaskStatus.Failed && taskFailedHandler != null) taskFailedHandler(this);
                if (statu == TaskStatus.Canceled && taskCanceledHandler != null) taskCanceledHandler(this);
            }
        }

        /// <summary>
        /// Maps the thread's finish code onto the task: Success completes the task, the three error
        /// codes fail it with the same code, and Cancel and Suspend set their states. Any other
        /// code leaves the task as it is.
        /// </summary>
        private void AThreadFinished(TaskThread thread)
        {
            lock (threadLockObj)
            {
                switch (thread.ThreadStateCode)
                {
                    case (TaskErrorCode.Success):
                        this.TaskErrorCode = TaskErrorCode.Success;
                        StateChange(TaskStatus.Completed);
                        // The completed event fires after the status event for Completed.
                        if (taskCompletedHandler != null) taskCompletedHandler(this);
                        break;
                    case (TaskErrorCode.IO_Error):
                        this.TaskErrorCode = TaskErrorCode.IO_Error;
                        StateChange(TaskStatus.Failed);
                        break;
                    case (TaskErrorCode.Net_Error):
                        this.TaskErrorCode = TaskErrorCode.Net_Error;
                        StateChange(TaskStatus.Failed);
                        break;
                    case (TaskErrorCode.SerializeObject_Error):
                        this.TaskErrorCode = TaskErrorCode.SerializeObject_Error;
                        StateChange(TaskStatus.Failed);
                        break;
                    case (TaskErrorCode.Cancel):
                        this.TaskErrorCode = TaskErrorCode.Cancel;
                        StateChange(TaskStatus.Canceled);
                        break;
                    case (TaskErrorCode.Suspend):
                        // The start tick lets Resume add the paused span to taskSuspendLastTime.
                        this.taskSuspendStartTime = DateTime.Now.Ticks;
                        this.TaskErrorCode = TaskErrorCode.Suspend;
                        StateChange(TaskStatus.Suspended);
                        break;
                }
            }
        }

        /// <summary>
        /// Fills the single UploadTaskInfos created in the constructor and returns that same object
        /// each time, so a caller holding it sees the values of later calls.
        /// </summary>
        public override TaskInfos GetTaskInfos()
        {
            taskInfos.TaskStatus = TaskStateCode;
            taskInfos.ErrorCode = TaskErrorCode;
            taskInfos.ExecTime = UploadedTime;
            taskInfos.UploadedSize = UploadedSize;
            taskInfos.UploadedProgress = UploadedProgress;
            return taskInfos;
        }
        
        #endregion
        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// Cache for Method; filled from TaskTypeCode on first read when not set.
        /// </summary>
        private String method;
        private byte[] contentEndBytes, contentHeaderBytes;
        /// <summary>
        /// Tick counts from DateTime.Now; taskSuspendLastTime totals the paused ticks that
        /// UploadedTime leaves out.
        /// </summary>
        private long taskStartTime = 0, taskSuspendStartTime = 0, taskSuspendLastTime = 0;
        private String filePath;
        /// <summary>
        /// Header entries built in the constructor from lastmodifytime, data and nocache.
        /// </summary>
        private Hashtable requestParaTable;
        private UploadThread uploadThread;
        private UploadTaskInfos taskInfos;
    }
}
