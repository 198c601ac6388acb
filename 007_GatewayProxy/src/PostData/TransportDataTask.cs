/*
 * Serves as the base for tasks that send one HTTP request to the gateway and report the outcome
 * through a status, an error code and a TaskInfos record. The constructor reads the task type,
 * view, resource and optional method from the caller's table, and Init checks them. Start builds
 * the URL and parameter table through the subclass hooks GetRequestParameter and
 * GetPostParamsTable, then launches a TransportDataThread. When that thread finishes,
 * AThreadFinished sets the final status, and subclasses read the worker's reply in their own
 * GetTaskInfos. Status, error code and type are read and written under one lock, and status
 * changes reach subscribers through StateChange.
 */
using GatewayProxy.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Utils;
namespace GatewayProxy.PostData
{
    public abstract partial class TransportDataTask : Task, ITaskControl
    {
        /// <summary>
        /// These are the backing delegates for the four events. The accessors below update them
        /// with compare-and-swap loops instead of a lock.
        /// </summary>
        private TaskCompletedDelegate m_OnTaskCompletedEvent;
        private TaskStatusChanagedDelegate m_OnTaskStatusChanagedEvent;
        private TaskFailedDelegate m_OnTaskFailedEvent;
        private TaskCanceledDelegate m_OnTaskCanceledEvent;

        public abstract string GetRequestParameter(Hashtable paramsTable);

        public override event TaskCompletedDelegate OnTaskCompletedEvent
        {
            // Reads the current list, combines the new handler into it, and swaps the result in
            // only if the field still holds what was read. If another thread changed it meanwhile,
            // CompareExchange returns that newer list and the loop retries with it, so concurrent
            // adds are not lost.
            add
            {
                TaskCompletedDelegate taskCompleted;
                TaskCompletedDelegate taskCompleted2 = this.m_OnTaskCompletedEvent;
                do
                {
                    taskCompleted = taskCompleted2;
                    TaskCompletedDelegate value2 = (TaskCompletedDelegate)Delegate.Combine(taskCompleted, value);
                    taskCompleted2 = Interlocked.CompareExchange<TaskCompletedDelegate>(ref this.m_OnTaskCompletedEvent, value2, taskCompleted);
                }
                while ((object)taskCompleted2 != (object)taskCompleted);
            }
            // Uses the same retry loop with Delegate.Remove. Removing a handler that is not in the
            // list leaves the list unchanged.
            remove
            {
                TaskCompletedDelegate taskCompleted;
                TaskCompletedDelegate taskCompleted2 = this.m_OnTaskCompletedEvent;
                do
                {
                    taskCompleted = taskCompleted2;
                    TaskCompletedDelegate value2 = (TaskCompletedDelegate)Delegate.Remove(taskCompleted, value);
                    taskCompleted2 = Interlocked.CompareExchange<TaskCompletedDelegate>(ref this.m_OnTaskCompletedEvent, value2, taskCompleted);
                }
                while ((object)taskCompleted2 != (object)taskCompleted);
            }
        }

        /// <summary>
        /// Follows the same compare-and-swap pattern as OnTaskCompletedEvent. StateChange raises
        /// this event.
        /// </summary>
        public override event TaskStatusChanagedDelegate OnTaskStatusChanagedEvent
        {
            add
            {
                TaskStatusChanagedDelegate taskStatusChanaged;
                TaskStatusChanagedDelegate taskStatusChanaged2 = this.m_OnTaskStatusChanagedEvent;
                do
                {
                    taskStatusChanaged = taskStatusChanaged2;
                    TaskStatusChanagedDelegate value2 = (TaskStatusChanagedDelegate)Delegate.Combine(taskStatusChanaged, value);
                    taskStatusChanaged2 = Interlocked.CompareExchange<TaskStatusChanagedDelegate>(ref this.m_OnTaskStatusChanagedEvent, value2, taskStatusChanaged);
                }
                while ((object)taskStatusChanaged2 != (object)taskStatusChanaged);
            }
            remove
            {
                TaskStatusChanagedDelegate taskStatusChanaged;
                TaskStatusChanagedDelegate taskStatusChanaged2 = this.m_OnTaskStatusChanagedEvent;
                do
                {
                    taskStatusChanaged = taskStatusChanaged2;
                    TaskStatusChanagedDelegate value2 = (TaskStatusChanagedDelegate)Delegate.Remove(taskStatusChanaged, value);
                    taskStatusChanaged2 = Interlocked.CompareExchange<TaskStatusChanagedDelegate>(ref this.m_OnTaskStatusChanagedEvent, value2, taskStatusChanaged);
                }
                while ((object)taskStatusChanaged2 != (object)taskStatusChanaged);
            }
        }

        /// <summary>
        /// Follows the same compare-and-swap add and remove as the other events.
        /// </summary>
        public override event TaskFailedDelegate OnTaskFailedEvent
        {
            add
            {
                TaskFailedDelegate taskFailed;
                TaskFailedDelegate taskFailed2 = this.m_OnTaskFailedEvent;
                do
                {
                    taskFailed = taskFailed2;
                    TaskFailedDelegate value2 = (TaskFailedDelegate)Delegate.Combine(taskFailed, value);
                    taskFailed2 = Interlocked.CompareExchange<TaskFailedDelegate>(ref this.m_OnTaskFailedEvent, value2, taskFailed);
                }
                while ((object)taskFailed2 != (object)taskFailed);
            }
            remove
            {
                TaskFailedDelegate taskFailed;
                TaskFailedDelegate taskFailed2 = this.m_OnTaskFailedEvent;
                do
                {
                    taskFailed = taskFailed2;
                    TaskFailedDelegate value2 = (TaskFailedDelegate)Delegate.Remove(taskFailed, value);
                    taskFailed2 = Interlocked.CompareExchange<TaskFailedDelegate>(ref this.m_OnTaskFailedEvent, value2, taskFailed);
                }
                while ((object)taskFailed2 != (object)taskFailed);
            }
        }

        /// <summary>
        /// Follows the same compare-and-swap add and remove as the other events.
        /// </summary>
        public override event TaskCanceledDelegate OnTaskCanceledEvent
        {
            add
            {
                TaskCanceledDelegate taskCanceled;
                TaskCanceledDelegate taskCanceled2 = this.m_OnTaskCanceledEvent;
                do
                {
                    taskCanceled = taskCanceled2;
                    TaskCanceledDelegate value2 = (TaskCanceledDelegate)Delegate.Combine(taskCanceled, value);
                    taskCanceled2 = Interlocked.CompareExchange<TaskCanceledDelegate>(ref this.m_OnTaskCanceledEvent, value2, taskCanceled);
                }
                while ((object)taskCanceled2 != (object)taskCanceled);
            }
            remove
            {
                TaskCanceledDelegate taskCanceled;
                TaskCanceledDelegate taskCanceled2 = this.m_OnTaskCanceledEvent;
                do
                {
                    taskCanceled = taskCanceled2;
                    TaskCanceledDelegate value2 = (TaskCanceledDelegate)Delegate.Remove(taskCanceled, value);
                    taskCanceled2 = Interlocked.CompareExchange<TaskCanceledDelegate>(ref this.m_OnTaskCanceledEvent, value2, taskCanceled);
                }
                while ((object)taskCanceled2 != (object)taskCanceled);
            }
        }

        /// <summary>
        /// NULL means the method is not decided yet. The getter derives it from the task type until
        /// a real value is stored.
        /// </summary>
        private HttpMethod httpMethod = GatewayProxy.Interface.HttpMethod.NULL;
        /// <summary>
        /// Holds the first path segment after ServiceUrl. The constructor sets it once, and
        /// Pretreatment reports an error when it is null or empty.
        /// </summary>
        public string ResourceView
        {
            get;
            private set;
        }

        /// <summary>
        /// Starts empty, which LinkUrl treats as having no resource segment. A non-string table
        /// entry stores null, and LinkUrl handles that the same way.
        /// </summary>
        private string _Resource = string.Empty;
        public string Resource
        {
            get { return _Resource; }
            private set { _Resource = value; }
        }
        public HttpMethod HttpMethod
        {
            get
            {
                // The method comes from the enum name of the task type: GetX gives GET, DeleteX
                // gives DELETE, UpdateX gives PUT and AddX gives POST. A "Method" entry in the
                // constructor's table is stored first and wins. If no prefix matches, the value
                // stays NULL and is worked out again on every read.
                if (httpMethod == GatewayProxy.Interface.HttpMethod.NULL)
                {
                    string type = this.TaskTypeCode.ToString();
                    if (type.StartsWith("Get"))
                        httpMethod = HttpMethod.GET;
                    else if (type.StartsWith("Delete"))
                        httpMethod = HttpMethod.DELETE;
                    else if (type.StartsWith("Update"))
                        httpMethod = HttpMethod.PUT;
                    else if (type.StartsWith("Add"))
                        httpMethod = HttpMethod.POST;
                }
                return httpMethod;
            }
            private set
            {
                httpMethod = value;
            }
        }
        public string LinkUrl
        {
            get
            {
                // Each read builds a fresh parameter table through the subclass hooks, so the
                // entries added below never collide with those from an earlier read.
                Hashtable requestParams = GetPostParamsTable(GetRequestParameter(paramsTable));
                // YunSearchByPage always carries appkey and a token in the query, whatever the
                // method. Its URL has no slash after ResourceView and leaves Resource out.
                if (this.TaskTypeCode == GatewayProxy.Interface.TaskType.YunSearchByPage)
                {
                    requestParams.Add("appkey", HttpWebResponseUtility.YunAppkey);
                    requestParams.Add("access_token", HttpWebResponseUtility.GetYunToken(this.ServiceUrl));

                    return string.Format("{0}{1}?{2}", this.ServiceUrl, this.ResourceView, this.GetPostData(requestParams));
                }
                // Only GET and DELETE put parameters in the query string, and only when the table
                // is non-empty. Otherwise they fall through to the plain form. For example, with
                // view books, resource 42 and parameters {a=1}, a GET gives ServiceUrl +
                // books/42/?a=1, while a POST gives ServiceUrl + books/42/.
                if (this.HttpMethod == HttpMethod.GET || this.HttpMethod == HttpMethod.DELETE)
                {
                    if (requestParams != null && requestParams.Count > 0)
                        if (string.IsNullOrEmpty(Resource))
                            return string.Format("{0}{1}/?{2}", this.ServiceUrl, this.ResourceView, this.GetPostData(requestParams));
                        else
                        return string.Format("{0}{1}/{2}/?{3}", this.ServiceUrl, this.ResourceView, this.Resource, this.GetPostData(requestParams));
                }
                // Builds the plain form, which always ends in a slash. For other methods, Start
                // passes the parameter table to TransportDataThread separately.
                if (!string.IsNullOrEmpty(this.Resource))
                    return string.Format("{0}{1}/{2}/", this.ServiceUrl,this.ResourceView,this.Resource);
                else
                   return string.Format("{0}{1}/", this.ServiceUrl, this.ResourceView);
            }
        }

        /// <summary>
        /// Joins the table as key=value pairs separated by '&amp;'. Null values are skipped and
        /// keys are not encoded. Pairs follow Hashtable enumeration order, which is not insertion
        /// order. For example, {a=1, b="x y"} gives a=1&amp;b=x+y or b=x+y&amp;a=1.
        /// </summary>
        private string GetPostData(Hashtable paras)
        {
            if (paras == null || paras.Keys.Count == 0)
                return string.Empty;

            string str = string.Empty;

            IDictionaryEnumerator en = paras.GetEnumerator();
            while (en.MoveNext())
            {
                var val = en.Value;
                if (val != null)
                {
                    string tem = val.ToString();
                    // The value is form-encoded, as in the POST body, so '&', '=', '#', '%' and '+'
                    // in it reach the server as part of the value ('+' as %2b, not read as a space).
                    tem = System.Web.HttpUtility.UrlEncode(tem);
                    str += string.Format("&{0}={1}", en.Key.ToString(), tem);
                }
            }
            // Each pair is written with a leading '&', so the first character is dropped. If every
            // value was null, the result is the empty string.
            return str.Length > 0 ? str.Substring(1, str.Length - 1) : str;
        }

        /// <summary>
        /// Guards the status, error code and task type fields behind the properties below. It is a
        /// different object from the StatusLock taken in StateChange.
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// Reads and writes happen under lockObject, so another thread always sees a completed
        /// value. The setter raises no event; only StateChange does that.
        /// </summary>
        public GatewayProxy.Interface.TaskStatus TaskStateCode
        {
            get
            {
                object thisLock = null;
                bool lockWasTaken = false;
                GatewayProxy.Interface.TaskStatus result;
                try
                {
                    Monitor.Enter(thisLock = this.lockObject, ref lockWasTaken);
                    result = this.taskStatus;
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(thisLock);
                    }
                }
                return result;
            }
            private set
            {
                object thisLock = null;
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(thisLock = this.lockObject, ref lockWasTaken);
                    this.taskStatus = value;
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(thisLock);
                    }
                }
            }
        }

        /// <summary>
        /// Init, Start and AThreadFinished set this value. GetTaskInfos copies it into taskInfos.
        /// </summary>
        public GatewayProxy.Interface.TaskErrorCode TaskErrorCode
        {
            get
            {
                object thisLock = null;
                bool lockWasTaken = false;
                GatewayProxy.Interface.TaskErrorCode result;
                try
                {
                    Monitor.Enter(thisLock = this.lockObject, ref lockWasTaken);
                    result = this.errorCode;
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(thisLock);
                    }
                }
                return result;
            }
            private set
            {
                object thisLock = null;
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(thisLock = this.lockObject, ref lockWasTaken);
                    this.errorCode = value;
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(thisLock);
                    }
                }
            }
        }

        /// <summary>
        /// The setter is private, so the type is fixed once the constructor ends. The HttpMethod
        /// getter and LinkUrl both branch on it.
        /// </summary>
        public TaskType TaskTypeCode
        {
            get
            {
                object thisLock = null;
                bool lockWasTaken = false;
                TaskType result;
                try
                {
                    Monitor.Enter(thisLock = this.lockObject, ref lockWasTaken);
                    result = this.taskType;
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(thisLock);
                    }
                }
                return result;
            }
            private set
            {
                object thisLock = null;
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(thisLock = this.lockObject, ref lockWasTaken);
                    this.taskType = value;
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(thisLock);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the caller's table by reference. Subclasses read their entries from it each time a
        /// parameter table is built, so later changes to it affect later URLs.
        /// </summary>
        public Hashtable paramsTable;
        /// <summary>
        /// Holds one record per task. GetTaskInfos returns the same object on every call, so all
        /// callers share it.
        /// </summary>
        protected TaskInfos taskInfos;
        /// <summary>
        /// Stays null until Start, and each Start replaces it. Subclasses check it for null before
        /// reading the reply.
        /// </summary>
        protected TransportDataThread threadWorker;

        #region 内部方法
        /// <summary>
        /// paramTable must hold "TaskType", which is unboxed directly, so a missing entry throws
        /// here. A missing or non-string "ResourceView" leaves the view null, and Pretreatment
        /// later reports that as Pretreatment_Params_Error. Status starts at Waited.
        /// </summary>
        internal TransportDataTask(Hashtable paramTable) : base(paramTable)
        {
            paramsTable = paramTable;
            // This is an unboxing cast, so an entry of any other type throws InvalidCastException.
            TaskTypeCode = (GatewayProxy.Interface.TaskType)(paramTable["TaskType"]);
            ResourceView = (paramsTable["ResourceView"] as string);
            if (paramsTable.ContainsKey("Resource"))
                this.Resource = (paramsTable["Resource"] as string);
            // Stores the method through the setter, so the getter never falls back to the
            // name-based choice for this task.
            if (paramsTable.ContainsKey("Method"))
                HttpMethod = (GatewayProxy.Interface.HttpMethod)paramsTable["Method"];
            
            taskInfos = new TaskInfos();
            // Sets the status through the property rather than StateChange, so no status event is
            // raised here.
            TaskStateCode = GatewayProxy.Interface.TaskStatus.Waited;           
            // The type is copied into the record once. Status and error code are copied on each
            // GetTaskInfos call.
            taskInfos.TaskType = TaskTypeCode;
        }

        /// <summary>
        /// Runs a separate TransportDataThread that is neither stored in threadWorker nor linked to
        /// AThreadFinished. This task's status, error code and TaskInfos therefore stay unchanged,
        /// and the caller reads the outcome from the returned TaskResult.
        /// </summary>
        public TaskResult ExecAsync()
        {
            return new TransportDataThread(LinkUrl, HttpMethod, GetPostParamsTable(GetRequestParameter(paramsTable)), PingTimeOut).GetResultStringAsync();
        }

        /// <summary>
        /// Copies the current status and error code into the shared record. The subclasses in this
        /// program override it so that it also takes the worker's reply.
        /// </summary>
        public override TaskInfos GetTaskInfos()
        {
            taskInfos.TaskStatus = TaskStateCode;
            taskInfos.ErrorCode = TaskErrorCode;
            return taskInfos;
        }

        /// <summary>
        /// Records the parameter check in TaskErrorCode and leaves the status at Waited.
        /// </summary>
        public override void Init()
        {
            TaskErrorCode = Pretreatment();
            Utils.LogUtil.Log.Debug("任务初始化完毕" + this.ToString());
        }

        /// <summary>
        /// Status goes to Starting first, then to Started before ThreadStart, so a fast reply's
        /// final state is not overwritten. A failure to start leaves Failed with Start_Error.
        /// </summary>
        public void Start()
        {
            StateChange(GatewayProxy.Interface.TaskStatus.Starting);
            // Builds the URL and parameter table at this point, from what paramsTable holds now.
            threadWorker = new TransportDataThread(LinkUrl, HttpMethod, GetPostParamsTable(GetRequestParameter(paramsTable)), PingTimeOut);
            // Attaches the handler before ThreadStart, so it is in place before any reply can
            // finish the thread.
            threadWorker.ThreadFinished += AThreadFinished;
            // Overwrites whatever Init stored from Pretreatment.
            TaskErrorCode = GatewayProxy.Interface.TaskErrorCode.Start_Ok;
            StateChange(GatewayProxy.Interface.TaskStatus.Started);
            try
            {
                threadWorker.ThreadStart();
            }
            catch (Exception)
            {
                Utils.LogUtil.Log.Error("TransportDataTask ThreadStart Error");
                TaskErrorCode = GatewayProxy.Interface.TaskErrorCode.Start_Error;
                StateChange(GatewayProxy.Interface.TaskStatus.Failed);
                return;
            }
        }

        public void Cancel()
        {
        }

        public void Suspend()
        {
        }

        public void Resume()
        {
        }

        /// <summary>
        /// The check passes when the record exists and ResourceView is non-empty. Resource and
        /// Method are optional.
        /// </summary>
        private TaskErrorCode Pretreatment()
        {
            //参数检测
            if (taskInfos == null || string.IsNullOrEmpty(ResourceView))
                return TaskErrorCode.Pretreatment_Params_Error;
            else
                return TaskErrorCode.Pretreatment_Ok;
        }

        /// <summary>
        /// Maps the worker's outcome onto this task. Success ends in Completed and Net_Error ends
        /// in Failed, each with the same error code. Any other thread code leaves status and error
        /// code as they were, so the task stays Started.
        /// </summary>
        private void AThreadFinished(TaskThread thread)
        {
            switch (thread.ThreadStateCode)
            {
                case TaskErrorCode.Success:
                    TaskErrorCode = TaskErrorCode.Success;
                    StateChange(GatewayProxy.Interface.TaskStatus.Completed);
                    break;
                case TaskErrorCode.Net_Error:
                    TaskErrorCode = TaskErrorCode.Net_Error;
                    StateChange(GatewayProxy.Interface.TaskStatus.Failed);
                    break;
            }
        }

        /// <summary>
        /// Sets the status and raises the event while holding StatusLock, so two StateChange calls
        /// cannot interleave and handlers see changes in order. Handlers run while that lock is
        /// held and receive the status as read back through TaskStateCode.
        /// </summary>
        private void StateChange(GatewayProxy.Interface.TaskStatus statu)
        {
            object thisLock = null;
            bool lockWasTaken = false;
            try
            {
                Monitor.Enter(thisLock = this.StatusLock, ref lockWasTaken);
                TaskStateCode = statu;
                if (m_OnTaskStatusChanagedEvent != null)
                    m_OnTaskStatusChanagedEvent(this, TaskStateCode);
            }
            finally
            {
                if (lockWasTaken)
                {
                    Monitor.Exit(thisLock);
                }
            }
        }

        /// <summary>
        /// Returns a new empty table on every call and ignores str. Subclasses call it first and
        /// add their own entries, so LinkUrl and Start each work on their own table.
        /// </summary>
        public virtual System.Collections.Hashtable GetPostParamsTable(string str)
        {
            Hashtable requestParams = new Hashtable();
            return requestParams;
        }
        #endregion
    }
}
