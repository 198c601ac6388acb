/*
 * A single shared pool that runs tasks synchronously for the caller. StartNewTask builds a task by
 * type name, attaches the pool's event handlers and hands the task to TaskManager. Upload and
 * download tasks are also recorded under their ID so they can be cancelled. The calling thread
 * then blocks until the task is released. Status changes drive a retry policy: failed tasks are
 * restarted while the network is up and retries remain. Otherwise ReleaseTask removes the task and
 * signals the waiter, which then drops the cache entry.
 */
using GatewayProxy.Interface;
using GatewayProxy.Upload;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using GatewayProxy.Download;
using Utils;
using GatewayProxy.Security;
using System.Windows.Forms;

namespace GatewayProxy
{
    internal class TaskPool
    {
        private static object lockObj = new object();
        private static object doEventsLockObj = new object();
        /// <summary>
        /// The singleton instance, created lazily by GetInstance.
        /// </summary>
        private static TaskPool _downloadThreadPool = null;
        private static CanableTaskCacheManager sTaskCache = null;
        public event TaskCompletedDelegate OnTaskCompletedEvent;
        public event TaskProcessChanagedDelegate OnTaskProcessChanagedEvent;
        public event TaskFailedDelegate OnTaskFailedEvent;
        public event TaskCanceledDelegate OnTaskCanceledEvent;
        /// <summary>
        /// Static, and filled by the private constructor, so it is set once when the singleton is
        /// first built.
        /// </summary>
        private static TaskManager taskManager;

        private TaskPool()
        {
            taskManager = TaskManager.GetInstance();
            sTaskCache = CanableTaskCacheManager.GetInstance();
        }

        /// <summary>
        /// Double-checked locking: the unlocked test avoids taking the lock after creation, and the
        /// locked test stops two threads from both constructing.
        /// </summary>
        internal static TaskPool GetInstance()
        {
            if (null == _downloadThreadPool)
            {
                lock (lockObj)
                {
                    if (null == _downloadThreadPool)
                    {
                        _downloadThreadPool = new TaskPool();
                    }
                }
            }
            return _downloadThreadPool;
        }

        /// <summary>
        /// taskType 1 means upload and 2 means download. Other values return false.
        /// </summary>
        internal bool CancelTaskById(string id, int taskType)
        {
            return sTaskCache.CancelTask(id, taskType);
        }

        internal Task StartNewTask(Hashtable paramTable, TaskType taskType, string url)
        {
            Task task = null;
            try
            {
                // Build failures, such as an unregistered task name or a duplicate key in the
                // reused table, are logged, and the method returns null.
                task = TaskFactory.BuildTask(paramTable, taskType, url);
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(String.Format("StartNewTask Error\r\nTaskType:{0} ex.StackTrace:{1}", taskType, ex.StackTrace), ex);
            }

            if (null == task)
            {
                return null;
            }
            // Only handlers subscribed to the pool at this moment are copied onto the task.
            // Handlers added to the pool later do not reach tasks already started.
            if (null != OnTaskCompletedEvent)
            {
                task.OnTaskCompletedEvent += OnTaskCompletedEvent;
            }
            if (null != OnTaskFailedEvent)
            {
                task.OnTaskFailedEvent += OnTaskFailedEvent;
            }
            if (null != OnTaskCanceledEvent)
            {
                task.OnTaskCanceledEvent += OnTaskCanceledEvent;
            }
            // The pool always listens for status changes, because that handler drives retries and
            // releases the waiter.
            task.OnTaskStatusChanagedEvent += new TaskStatusChanagedDelegate(TaskStatusChanaged);

            lock (lockObj)
            {
                taskManager.OnResourceProgressEvent += OnTaskProcessChanagedEvent;
            }
            taskManager.AddTask(task);

            // Only uploads and downloads are cancellable by ID. paramTable["ID"] must be a string,
            // or the cast throws.
            if (taskType == TaskType.DownloadResource || taskType == TaskType.UploadResource)
            {
                sTaskCache.AddCacheTask((String)paramTable["ID"], task);
            } 

            // Blocks this thread until the task is released, so StartNewTask returns only after
            // the task finishes, fails or is cancelled.
            WaitingTask(task);

            return task;
        }

        internal void setMaxActivedTasks(int tasksCount)
        {
            taskManager.MaxExecTasks = tasksCount;
        }

        /// <summary>
        /// Pretreatment_Ok and Start_Ok are intermediate states and are ignored. Success, Cancel
        /// and Suspend are released at once, as is any failure while the network is down.
        /// </summary>
        private void TaskStatusChanaged(Task task, TaskStatus status)
        {
            if (task.errorCode != TaskErrorCode.Pretreatment_Ok && task.errorCode != TaskErrorCode.Start_Ok)
            {
                if (task.errorCode != TaskErrorCode.Success && task.errorCode != TaskErrorCode.Cancel && task.errorCode != TaskErrorCode.Suspend && UADHelper.IsNetWorkAlive().Item1)
                {
                    // For example, with MaxFailedTryAgain 2, the first failure raises FailedCount
                    // to 1 and retries, and the second raises it to 2 and retries. The third fails
                    // the test and the task is released. A value of 0 disables retries.
                    if (task.MaxFailedTryAgain > 0 && task.FailedCount < task.MaxFailedTryAgain)
                    {
                        task.FailedCount++;
                        LogUtil.Log.Error(String.Format("执行任务失败，将第{0}次重新执行任务，最大重试次数为：{1}", task.FailedCount, task.MaxFailedTryAgain));                        
                        var result = task.RetryClear();
                        if (result)
                        {
                            LogUtil.Log.Error("任务重试成功");                            
                            ((ITaskControl)task).Start();
                        }
                        else
                        {
                            LogUtil.Log.Error("任务重试失败，移除任务");                            
                            ReleaseTask(task);
                        }
                        // Returns without releasing, so the waiter stays blocked while the
                        // restarted task runs.
                        return;
                    }
                    
                }
                ReleaseTask(task);
            }
        }

        private void ReleaseTask(Task task)
        {
            // Removal must come before the signal. RemoveCacheTask, run by the waiter after it
            // wakes, only drops entries that TaskManager no longer holds.
            taskManager.RemoveTask(task);
            task.TaskCompletedSingal.Set();
        }

        private void WaitingTask(Task task)
        {
            // A task already released before this point is not in TaskManager, so the thread skips
            // waiting on a signal that may already have been set.
            if (taskManager.HasTask(task))
            {
                task.TaskCompletedSingal.WaitOne();
            }
            switch (task.taskType)
            {
                case TaskType.UploadResource:
                    // The numeric codes match CancelTask: 1 for UploadTask IDs and 2 for
                    // DownloadTask IDs.
                    sTaskCache.RemoveCacheTask(((UploadTask)task).ID, 1);
                    break;
                case TaskType.DownloadResource:
                    sTaskCache.RemoveCacheTask(((DownloadTask)task).ID, 2);
                    break;
            }
        }

        /// <summary>
        /// Maps each ID to the upload and download tasks started under it, in start order. It uses
        /// its own locks, separate from the pool's.
        /// </summary>
        private class CanableTaskCacheManager
        {
            private static object sLockObj = new object();
            private static object sCacheLockObj = new object();
            private static CanableTaskCacheManager sTaskCache = null;
            private static Dictionary<string, List<Task>> sCancelableTaskDict = null;

            private CanableTaskCacheManager()
            {
                sCancelableTaskDict = new Dictionary<string, List<Task>>();
            }

            public static CanableTaskCacheManager GetInstance()
            {
                lock (sLockObj)
                {
                    if (null == sTaskCache)
                    {
                        sTaskCache = new CanableTaskCacheManager();
                    }
                    return sTaskCache;
                }
            }

            /// <summary>
            /// One ID can hold several tasks. A repeated ID appends to its list instead of
            /// replacing it.
            /// </summary>
            public void AddCacheTask(String id, Task task)
            {
                lock (sCacheLockObj)
                {
                    List<Task> currTaskList;
                    if (sCancelableTaskDict.ContainsKey(id))
                    {
                        currTaskList = sCancelableTaskDict[id];
                        currTaskList.Add(task);
                    }
                    else
                    {
                        currTaskList = new List<Task>();
                        currTaskList.Add(task);
                        sCancelableTaskDict.Add(id, currTaskList);
                    }
                }
            }

            /// <summary>
            /// Scans from the newest entry and cancels only the first task of the requested type,
            /// returning true. The entry stays in the cache until the waiter removes it after
            /// release.
            /// </summary>
            public bool CancelTask(String id, int taskType)
            {
                lock (sCacheLockObj)
                {
                    if (!sCancelableTaskDict.ContainsKey(id))
                    {
                        return false;
                    }
                    if ((1 != taskType) && (2 != taskType))
                    {
                        return false;
                    }
                    TaskType taskTypeCmp = (1 == taskType) ? TaskType.UploadResource : TaskType.DownloadResource;
                    List<Task> currTaskList = sCancelableTaskDict[id];
                    for (int i = currTaskList.Count - 1; i > -1; i--)
                    {
                        Task currTask = currTaskList[i];
                        if (taskTypeCmp == currTask.taskType)
                        {
                            ((ITaskControl)currTask).Cancel();                            
                            return true;
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// Removes the newest matching entry that TaskManager no longer holds. The key is dropped once its list is empty, so
            /// ContainsKey only reports IDs with live tasks.
            /// </summary>
            public void RemoveCacheTask(String id, int taskType)
            {
                lock (sCacheLockObj)
                {
                    if (!sCancelableTaskDict.ContainsKey(id))
                    {
                        return;
                    }
                    if ((1 != taskType) && (2 != taskType))
                    {
                        return;
                    }
                    TaskType taskTypeCmp = (1 == taskType) ? TaskType.UploadResource : TaskType.DownloadResource;
                    List<Task> currTaskList = sCancelableTaskDict[id];
                    for (int i = currTaskList.Count - 1; i > -1; i--)
                    {
                        Task currTask = currTaskList[i];
                        // Skips tasks of the same type that TaskManager still runs, so a newer
                        // live task under the same ID keeps its entry.
                        if (taskTypeCmp == currTask.taskType && !taskManager.HasTask(currTask))
                        {
                            currTaskList.Remove(currTask);
                            break;
                        }
                    }
                    if (currTaskList.Count == 0)
                    {
                        sCancelableTaskDict.Remove(id);
                    }
                }
            }
        }
    }
}
