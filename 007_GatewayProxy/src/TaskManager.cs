/*
 * Queues tasks and starts them, limiting concurrent download and upload tasks, and reports
 * progress to subscribers. AddTask runs Init, queues the task, and calls ExecTask when a slot is
 * free; ExecTask records the task as active and, for download or upload types, adds it to the
 * progress list that drives a timer. A background daemon thread counts how many passes each active
 * task stays Starting and removes tasks through RemoveTask, which also starts the next waiting
 * task. The task lists and idle counts are shared between callers, the daemon and the timer, and
 * are guarded by static lock objects.
 */
using System;
using System.Collections.Generic;
using CommonUtils;
using System.Threading;
using GatewayProxy.Interface;
using Utils;
using Model;
using System.Linq;
namespace GatewayProxy
{
    /// <summary>
    /// Singleton that queues tasks, caps how many download and upload tasks run at once, reports
    /// their progress on a timer, and drops tasks idle too long. Lock order is lockObj, then
    /// addActivedLockObj, then daemonDictLockObj.
    /// </summary>
    class TaskManager:ITaskManager
    {
        /// <summary>
        /// Pause in milliseconds between daemon passes; each pass adds one to a Starting task's
        /// idle count.
        /// </summary>
        private int daemonThreadSleepTime = 7000;
        /// <summary>
        /// A task seen Starting on this many consecutive daemon passes is removed. With 7000 ms
        /// passes that is about 28 s from the first such pass to removal.
        /// </summary>
        private int daemonThreadClearIdleTaskTime = 5;
        /// <summary>
        /// The limit applies only to download and upload tasks in AddTask and GetIdleTask.
        /// </summary>
        private int maxExecTasks = UADControl.MaxActivedTasks;
        public int MaxExecTasks
        {
            get { return this.maxExecTasks; }
            set {
                // Raising the limit starts waiting tasks immediately. For example, going from 2 to
                // 4 with 2 active tasks and A Waited, B Started, C Suspended, D Waited starts A
                // and C, then stops because j reaches 4. Lowering the limit stops nothing. Here j
                // counts every entry of the active list, whatever its type. ExecTask takes
                // addActivedLockObj while lockObj is held, which keeps the lock order.
                lock (lockObj)
                {
                    this.maxExecTasks = value;
                    int index = 0;
                    int j = this.activeTasksList.Count;
                    while (j < maxExecTasks && index < taskList.Count)
                    {
                        TaskStatus linqObj = taskList[index].taskStatus;
                        if (linqObj == TaskStatus.Waited || linqObj == TaskStatus.Suspended)
                        {
                            ExecTask(taskList[index]);
                            j++;
                        }
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Set true when a task is added to an empty queue, and false when GetIdleTask finds the
        /// queue empty.
        /// </summary>
        public static bool NeedDoEvent
        {
            get { return needDoEvent; }
            private set { needDoEvent = value; }
        }
        
       
        /// <summary>
        /// Adds and removes handlers without a lock. The loop retries Delegate.Combine or
        /// Delegate.Remove until CompareExchange finds the field unchanged since it was read, so
        /// concurrent subscribers do not overwrite each other.
        /// </summary>
        public event TaskProcessChanagedDelegate onProcessChanagedEvent
        {
            add
            {
                TaskProcessChanagedDelegate current = this.processChanagedHandler;
                TaskProcessChanagedDelegate previous;
                do
                {
                    previous = current;
                    TaskProcessChanagedDelegate combined = (TaskProcessChanagedDelegate)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange<TaskProcessChanagedDelegate>(ref this.processChanagedHandler, combined, previous);
                }
                while (current != previous);
                
            }
            remove
            {
                TaskProcessChanagedDelegate current = this.processChanagedHandler;
                TaskProcessChanagedDelegate previous;
                do
                {
                    previous = current;
                    TaskProcessChanagedDelegate combined = (TaskProcessChanagedDelegate)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange<TaskProcessChanagedDelegate>(ref this.processChanagedHandler, combined, previous);
                }
                while (current != previous);
            }
        } 
       
        /// <summary>
        /// Forwards an add only when no handler is set yet, so a later add is ignored while any
        /// handler exists. Removal is always forwarded.
        /// </summary>
        public event TaskProcessChanagedDelegate OnResourceProgressEvent
        {
            add
            {
                if(this.processChanagedHandler == null)
                {
                    this.onProcessChanagedEvent+=value;
                }
            }
            remove
            {
                this.onProcessChanagedEvent-=value;
            }
        }
        /// <summary>
        /// Tasks that went through ExecTask and have not been removed, of every type.
        /// </summary>
        private List<GatewayProxy.Interface.Task> activeTasksList;
        /// <summary>
        /// The active download and upload tasks whose GetTaskInfos feeds each timer report.
        /// </summary>
        private List<GatewayProxy.Interface.Task> _callBackProcessTaskList;
        /// <summary>
        /// Every queued task, in insertion order; GetIdleTask picks from it front to back.
        /// </summary>
        private List<GatewayProxy.Interface.Task> taskList;
        
        private Timer processTimer;
        private Thread taskDaemonThread;
        private TaskProcessChanagedDelegate processChanagedHandler;
        /// <summary>
        /// For each active task currently Starting, the number of consecutive daemon passes it has
        /// been seen in that state.
        /// </summary>
        private Dictionary<Task, int> deamonDict;
        private static TaskManager taskManager;
        
        private TaskManager()
        {
            taskList = new List<GatewayProxy.Interface.Task>();
            // The capacity is only an initial size, so the list grows past MaxExecTasks when
            // needed.
            this.activeTasksList = new List<GatewayProxy.Interface.Task>(MaxExecTasks);
            this._callBackProcessTaskList = new List<GatewayProxy.Interface.Task>();
            deamonDict = new Dictionary<Task, int>();
            taskDaemonThread = new Thread(new ThreadStart(this.TaskDaemon));
            taskDaemonThread.Priority = ThreadPriority.Lowest;
            // As a background thread, it does not keep the process alive; it loops while
            // thisObjAlive is true.
            taskDaemonThread.IsBackground = true;
            taskDaemonThread.Start();
        }

        internal static TaskManager GetInstance()
        {
            if (taskManager == null)
            {
                // The second null check under lockObj stops two first callers from each building
                // an instance, and so from starting two daemon threads.
                lock (lockObj)
                {
                    if (taskManager == null)
                    {
                        taskManager = new TaskManager();
                    }
                }
            }
            return TaskManager.taskManager;
        }

        public void AddTask(Task task)
        {
            int activedIndex = 0;
            // Init runs before queuing; a task whose Init does not leave Pretreatment_Ok is never added.
            task.Init();
            if (task.errorCode != TaskErrorCode.Pretreatment_Ok)
            {
                return;
            }

            lock (lockObj)
            {
                if(taskList.Count == 0)
                {
                    NeedDoEvent = true;
                }
                taskList.Add(task);

                // Counts Started or Starting tasks, skipping any whose taskType is the zero value.
                // The start decision below is made after lockObj is released.
                for (int i = 0, length = taskList.Count; i < length; i++)
                {
                    var task1 = this.taskList[i];
                    TaskStatus taskStatus = task1.taskStatus;
                    if (task1.taskType == (TaskType)0)
                    {
                        continue;
                    }
                    else if (taskStatus == TaskStatus.Started || taskStatus == TaskStatus.Starting)
                    {
                        activedIndex++;
                    }
                }
            }
            // Because && binds tighter than ||, a task starts when the count is under the limit or
            // when it is neither a download nor an upload. With a limit of 3 and 3 active tasks, a
            // new upload stays queued until RemoveTask or MaxExecTasks starts it, while a task of
            // another type starts anyway.
            if (activedIndex < maxExecTasks || task.taskType != TaskType.DownloadResource && task.taskType != TaskType.UploadResource)
            {
                ExecTask(task);
            }
            
            
        }
        public void RemoveTask(Task task)
        {
            Task task2 = null;
            lock (lockObj)
            {
           
                // A task that is not queued is ignored, so a second RemoveTask call for the same
                // task does nothing.
                if (!this.taskList.Contains(task))
                {
                    return;
                }
                lock (addActivedLockObj)
                {
                    this.RemoveActivedTask(task);
                }
                this.taskList.Remove(task);
                // The replacement is chosen under lockObj but started after the lock is released;
                // ExecTask skips it if another thread already activated it.
                task2 = this.GetIdleTask();
            }
            if ((task2 != null))
            {
                ExecTask(task2);
            }   
       }
     
        
        public int GetTaskCount()
        {
            // Read without a lock, so the value may be stale while other threads add or remove
            // tasks.
            return taskList.Count;
        }
        public bool HasTask(Task task)
        {
            return taskList.Contains(task);
        }
        
        /// <summary>
        /// Each task also leaves the active list, the progress list and the idle counts, as in
        /// RemoveTask, so its slot is free again; no waiting task is started.
        /// </summary>
        public void Clear()
        {
            lock (lockObj)
            {
                lock (addActivedLockObj)
                {
                    foreach (Task task in taskList)
                    {
                        this.RemoveActivedTask(task);
                    }
                }
                taskList.Clear();
            }
        }

        /// <summary>
        /// The caller holds lockObj. This returns the first Waited or Suspended task in
        /// insertion order, or null when download and upload tasks already fill the limit.
        /// </summary>
        private Task GetIdleTask()
        {
            if (taskList.Count == 0)
            {
                NeedDoEvent = false;
                return null;
            }
            // Only download and upload tasks count against the limit. With a limit of 2, one
            // download and two other active tasks still allow a pick.
            List<GatewayProxy.Interface.Task> list = this.activeTasksList.FindAll(delegate (GatewayProxy.Interface.Task t) {
                return ((t.taskType == TaskType.DownloadResource) || (t.taskType == TaskType.UploadResource));
            });
            if ((list != null) && (list.Count >= maxExecTasks))
            {
                return null;
            }
            int index = -1;
            for (int i = 0, length = taskList.Count; i < length; i++)
            {
                TaskStatus taskStatus = taskList[i].taskStatus;
                if (taskStatus != TaskStatus.Waited && taskStatus != TaskStatus.Suspended)
                {
                    continue;
                }
                // The break stops at the first match, so index marks the earliest Waited or
                // Suspended task.
                if (index == -1)
                {
                    index = i;
                    break;
                }
            }
            if(index != -1)
            {
                return taskList[index];
            }
            return null;
        }
        
        private void ExecTask(Task task)
        {
            // Objects that do not implement ITaskControl return here without being recorded as
            // active.
            ITaskControl taskControl =  task as ITaskControl;
            if (taskControl == null)
            {
                return;
            }

            // The task is registered as active before Start, so the daemon and the progress timer
            // already see it. A task another thread has already registered is not started again.
            lock (addActivedLockObj)
            {
                if (this.activeTasksList.Contains(task))
                {
                    return;
                }
                this.AddActivedTask(task);
            }
            taskControl.Start();
        }

        private void SuspendTask(Task task)
        {
            if (task == null)
            {
                return;
            }
            // The task leaves the active and progress lists before Suspend is called. It stays in
            // taskList, so GetIdleTask can pick it again, and no replacement is started here.
            lock (lockObj)
            {
                lock (addActivedLockObj)
                {
                    RemoveActivedTask(task);
                }
                ITaskControl taskControl = task as ITaskControl;
                if (taskControl == null)
                {
                    return;
                }
                taskControl.Suspend();
            }
        }

        private TaskInfos[] GetCallBackProcessTasksArray()
        {
            List<TaskInfos> taskInfosList = new List<TaskInfos>();
            for (int i = 0, length = _callBackProcessTaskList.Count; i < length; i++)
            {
                try
                {
                    // When one task's GetTaskInfos throws, the error is logged and that task is
                    // left out, so the array can be shorter than the list.
                    taskInfosList.Add(_callBackProcessTaskList[i].GetTaskInfos());
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error(ex.StackTrace, ex);
                }
            }
            return taskInfosList.ToArray();
        }


        /// <summary>
        /// Callers hold addActivedLockObj, and daemonDictLockObj is taken inside it, matching the
        /// order TaskDaemon uses. The idle count is dropped even if the task was not active.
        /// </summary>
        private void RemoveActivedTask(Task task)
        {
            if (activeTasksList.Contains(task))
            {
                activeTasksList.Remove(task);
                RemoveCallBackProcessTaskIf(task);
            }
            lock (daemonDictLockObj)
            {
                if (deamonDict.ContainsKey(task))
                {
                    deamonDict.Remove(task);
                }
            }
        }

        private void RemoveCallBackProcessTaskIf(Task task)
        {
            if (_callBackProcessTaskList.Contains(task))
            {
                _callBackProcessTaskList.Remove(task);
                // Change(-1, 0) stops further callbacks before Dispose. This happens only when the
                // list empties while a handler is subscribed; otherwise the timer keeps firing and
                // ExecProcessCallBackEvent returns early.
                if (_callBackProcessTaskList.Count == 0)
                {
                    if (processTimer != null)
                    {
                        if(processChanagedHandler != null)
                        {
                            processTimer.Change(-1, 0);
                            processTimer.Dispose();
                            processTimer = null;
                        }
                    }
                }
            }  
        }

        private void AddActivedTask(Task task) 
        {
            this.activeTasksList.Add(task);
            AddCallBackProcessTaskIf(task);
        }

        

        private void AddCallBackProcessTaskIf(Task task) 
        {
            if (!_needCallBackProcessTaskTypeList.Contains(task.taskType))
            {
                return;
            }
            _callBackProcessTaskList.Add(task);
            // The timer is created only when a reporting task becomes active while a handler
            // exists. A handler subscribed later gets no reports until another download or upload
            // task is activated.
            if (processTimer == null)
            {
                if(processChanagedHandler != null)
                {
                    StartCallBackTimer();
                }
            }
           
        }

        private List<TaskType> _needCallBackProcessTaskTypeList = new List<TaskType>(){ 
            TaskType.DownloadResource,
            TaskType.UploadResource
        };

        private void TaskDaemon()
        {
            List<Task> taskList = null;
       
            while (thisObjAlive)
            {
                taskList = null;
                // Takes addActivedLockObj, then daemonDictLockObj, the same order as ExecTask and
                // RemoveActivedTask.
                lock (addActivedLockObj) {
               
                    lock (daemonDictLockObj)
                    {
                        int activedTaskListCount = this.activeTasksList.Count;
                        if (activedTaskListCount != 0)
                        {
                                 
                            for (int j = 0; j < activedTaskListCount; j++)
                            {
                                Task task = this.activeTasksList[j];
                                bool containsKey = this.deamonDict.ContainsKey(task);
                                // A task that leaves Starting loses its count, so only consecutive
                                // Starting passes add up.
                                if (task.taskStatus != TaskStatus.Starting && containsKey)
                                {
                                    this.deamonDict.Remove(task);
                                }
                                if (this.activeTasksList[j].taskStatus == TaskStatus.Starting)
                                {
                                    // Trace: the first Starting pass stores 1, and later passes
                                    // give 2, 3 and 4. On the fifth pass the increment gives 5,
                                    // which is not below 5, so the task is collected for removal.
                                    int idleCount = 1;
                                    if (containsKey)
                                    {
                                        idleCount = ++this.deamonDict[task];
                                    }
                                    if (idleCount < this.daemonThreadClearIdleTaskTime)
                                    {
                                        if (containsKey)
                                        {
                                            this.deamonDict[task] = idleCount;
                                        }
                                        else
                                        {
                                            this.deamonDict.Add(task, idleCount);
                                        }
                                    }
                                    else
                                    {
                                        if (taskList == null)
                                        {
                                            taskList = new List<Task>();
                                        }
                                        taskList.Add(task);
                                    }
                                }
                            }
                        }
                            
                    }
                }
                // RemoveTask takes lockObj first, so it is called only after both daemon locks are
                // released; calling it inside them would reverse the lock order.
                if (taskList != null)
                {
                    for (int i = 0, len = taskList.Count; i < len; i++)
                    {
                        RemoveTask(taskList[i]);
                    }
                }
                Thread.Sleep(daemonThreadSleepTime);
            }
        }

        private void StartCallBackTimer()
        {
            TimerCallback processTimerCallback = new TimerCallback(this.ExecProcessCallBackEvent);
            // A due time of 0 makes the first report fire at once, then every
            // UADControl.TaskProcessCallBackTime milliseconds.
            this.processTimer = new Timer(processTimerCallback, null, 0, UADControl.TaskProcessCallBackTime);
           
        }
        
        private void ExecProcessCallBackEvent(Object target)
        {
            // Serializes reports so that overlapping timer ticks do not call the handler at the
            // same time.
            lock (callBackLockObj)
            {
                TaskProcessChanagedDelegate handler = this.processChanagedHandler;
                if (handler == null)
                {
                    return;
                }
                if (activeTasksList.Count == 0)
                {
                    return;
                }
                handler(GetCallBackProcessTasksArray());
            }

        }
        
        ~TaskManager()
        {
            // Clearing the flag makes TaskDaemon leave its loop after its current sleep.
            this.thisObjAlive = false;
        }
        // Fields
        private static volatile bool needDoEvent = false;
        private bool thisObjAlive = true;
        /// <summary>
        /// The lock objects are static, so they are shared by every TaskManager instance.
        /// </summary>
        private static object lockObj = new object();
        private static object addActivedLockObj = new object();
        private static object callBackLockObj = new object();
        private static object daemonDictLockObj = new object();
    }
}
