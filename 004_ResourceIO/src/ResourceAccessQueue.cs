/*
 * Queues resource save and download jobs and runs them one after another, either on the calling
 * thread or on a new thread. It also folds each job's progress into one callback for the whole
 * queue. Each job hands itself to IResourceIO as user data along with the queue's shared static
 * handler, which records the job's progress and forwards it to the owning queue. The queue
 * averages all jobs, keeps the figure from dropping and reports it. Add all jobs before Execute,
 * since the list is walked while running and the average divides by its count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;

namespace ResourceIO
{
    public class ResourceAccessQueue
    {
        /// <summary>
        /// Holds the Hashtable passed to the constructor as user data, or null when something else
        /// was passed.
        /// </summary>
        public System.Collections.Hashtable UserParas { get; set; }
        /// <summary>
        /// Set only from a Hashtable's "ResourceCategory" entry, otherwise null; every progress
        /// callback passes it back as its last argument.
        /// </summary>
        public object UserData { get; set; }
        public string TaskId { get; set; }       
        /// <summary>
        /// Scales the averaged job progress: at 100 a 0–100 average is reported as is, at 50 it is
        /// halved.
        /// </summary>
        public double MaxProgress { get; set; }

        private Model.OnResourceProgress onTaskProgress;
        private List<ResourceTaskItem> tasksList = new List<ResourceTaskItem>();
        /// <summary>
        /// One static handler shared by all jobs; it reaches the job and its queue through the user
        /// data argument, so no per-job delegate is needed.
        /// </summary>
        private Model.OnResourceProgress onItemProgress = new Model.OnResourceProgress(OnItemProgress);
        private object syncObj = new object();
        /// <summary>
        /// Highest progress reported so far; later reports never go below it.
        /// </summary>
        private double lastProgress;
        /// <summary>
        /// Set once a finish status arrives for the queue's own id, so Execute does not send its
        /// own closing status afterwards.
        /// </summary>
        private bool gotFinishEvent;

        public ResourceAccessQueue(string taskId, Model.OnResourceProgress onProgress, Object userData, int maxProgress = 100)
        {
            this.TaskId = taskId;

            // A userData that is not a Hashtable is not kept at all: UserParas and UserData both
            // stay null.
            if (userData is System.Collections.Hashtable)
            {
                System.Collections.Hashtable ht = userData as System.Collections.Hashtable;
                if (ht.Contains("ResourceCategory"))
                {
                    UserData = ht["ResourceCategory"];
                }

                UserParas = ht;
            }
            else
            {
                UserParas = null;
            }
            this.onTaskProgress = onProgress;
            this.MaxProgress = maxProgress;
        }

        public void AddSaveTask(Model.IResourceIO resourceIO, string Id, string isoFileName, Model.ResourceIndex resourceInfo)
        {
            ResourceTaskItem saveTask = new ResourceTaskItemSave(this, resourceIO, isoFileName, resourceInfo, this.onItemProgress);
            saveTask.Id = Id;
            tasksList.Add(saveTask);

            Utils.LogUtil.Log.Info(string.Format("添加新资源保存任务, 位置:{0}, Iso:{1}, Id:{2}, Title:{3}",
                resourceIO.GetType(), isoFileName, resourceInfo.ID, resourceInfo.Title));
        }

        public void AddDownloadTask(Model.IResourceIO resourceIO, string Id, string saveToFile)
        {
            ResourceTaskItem downloadTask = new ResourceTaskItemDownload(this, resourceIO, saveToFile, this.onItemProgress);
            downloadTask.Id = Id;
            tasksList.Add(downloadTask);

            Utils.LogUtil.Log.Info(string.Format("添加新资源下载任务,  位置:{0}, Id:{1}, Saveto:{2}", resourceIO.GetType(), Id, saveToFile));
        }

        /// <summary>
        /// With sync false the call returns at once. The new thread is a foreground thread, so it
        /// keeps the process alive until all jobs finish, and only the progress callback tells the
        /// caller they are done.
        /// </summary>
        public void Execute(bool sync)
        {
            if (sync)
            {
                Execute();
                return;
            }

            Thread thd = new Thread(new ParameterizedThreadStart(TaskExecuteThread));
            thd.Start(this);
        }

        /// <summary>
        /// Returns the Result of the first job with a matching Id, or null when none matches or
        /// that job has not run yet.
        /// </summary>
        public object GetTaskResult(string Id)
        {
            object result = null;
            foreach (ResourceTaskItem item in tasksList)
            {
                if (item.Id == Id)
                {
                    result = item.Result;
                    break;
                }
            }
            return result;
        }

        private void Execute()
        {            
            foreach (ResourceTaskItem task in this.tasksList)
            {
                task.Execute();
            }

            // Sends status 2 with progress 0 only when no finish status for this queue's id
            // reached OnTaskProgress, so a caller with a callback gets one closing event either
            // way.
            if (!this.gotFinishEvent && this.onTaskProgress != null)
            {
                this.onTaskProgress(TaskId, 0, (int)MaxProgress, 2, UserData);               
            }
        }

        private static void TaskExecuteThread(object param)
        {
            ResourceAccessQueue queue = (ResourceAccessQueue)param;
            queue.Execute();
        }
        private static void WaitThread(WaitHandle waitHandle)
        {
            if (System.Threading.Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                WaitHandle.WaitAny(new WaitHandle[] { waitHandle });
            }
            else
            {
                WaitHandle.WaitAll(new WaitHandle[] { waitHandle });
            }            
        }
        
        /// <summary>
        /// Averages CurrentProgress over all jobs and then scales it. Jobs at 40 and 100 with
        /// MaxProgress 100 give 70. With MaxProgress 200 they give 140, which is capped to 100. If
        /// a later average drops to 60, 70 is reported again.
        /// </summary>
        private void OnTaskProgress(string id, int action, int progress, int status)
        {
            if (onTaskProgress == null)
            {
                return;
            }            

            double fProgress = 0;
            foreach (var item in tasksList)
            {
                fProgress += item.CurrentProgress;
            }
            fProgress = fProgress / tasksList.Count * (MaxProgress / 100);
            fProgress = Math.Min(fProgress, 100);

            if (fProgress < lastProgress)
            {
                fProgress = lastProgress;
            }
            else
            {
                lastProgress = fProgress;
            }

            // Only events whose id equals the queue's TaskId pass their status through; events for
            // any other id are reported as status 1 with the merged progress.
            if (this.TaskId == id)
            {
                if (!this.gotFinishEvent && 
                    (status == 0 || status == 2 || status == 3))
                {
                    this.gotFinishEvent = true;
                }
                onTaskProgress(TaskId, action, (int)fProgress, status, UserData);
            }
            else
            {
                onTaskProgress(TaskId, action, (int)fProgress, 1, UserData);
            }
        }
        /// <summary>
        /// Ignores events whose user data is not a ResourceTaskItem. Otherwise it stores the job's
        /// raw progress before the queue recomputes, so the new value is part of the average.
        /// </summary>
        private static void OnItemProgress(string id, int action, int progress, int status, Object userData)
        {
            ResourceTaskItem item = userData as ResourceTaskItem;
            if (item == null)
            {
                return;
            }
            item.CurrentProgress = progress;

            if (item.Task != null)
            {
                item.Task.OnTaskProgress(id, action, progress, status);
            }
        }
    }

    /// <summary>
    /// Base for one queued job: Execute runs the IO call and stores Result, the shared handler
    /// feeds CurrentProgress, and SyncEvent, when assigned, is set after Execute.
    /// </summary>
    abstract class ResourceTaskItem
    {
        public string Id { get; set; }
        public ManualResetEvent SyncEvent { get; set; }
        public ResourceAccessQueue Task { get; set; }
        public int CurrentProgress { get; set; }
        public object Result { get; set; }

        protected Model.IResourceIO resourceIO;        
        protected Model.OnResourceProgress onProgress;

        public ResourceTaskItem()
        {
            CurrentProgress = 0;
        }

        public abstract void Execute();
    }

    class ResourceTaskItemSave : ResourceTaskItem
    {
        private string isoFileName;
        private Model.ResourceIndex resourceInfo;
        public ResourceTaskItemSave(ResourceAccessQueue task, Model.IResourceIO resourceIO, string isoFileName, Model.ResourceIndex resourceInfo, Model.OnResourceProgress onProgress)
        {
            this.Task = task;
            this.resourceIO = resourceIO;
            this.isoFileName = isoFileName;
            this.resourceInfo = resourceInfo;
            this.onProgress = onProgress;
        }

        /// <summary>
        /// Result is cast to string; a null or empty one counts as a failed save, which is only
        /// logged, not thrown.
        /// </summary>
        public override void Execute()
        {
            Result = resourceIO.SaveResource(isoFileName, resourceInfo, onProgress, this);
            if (string.IsNullOrEmpty((string)Result))
            {
                Utils.LogUtil.Log.Info(string.Format("保存资源失败, 位置:{0}, id:{1}, 标题:{2}", resourceIO.GetType(), resourceInfo.ID, resourceInfo.Title));
            }
            else
            {
                Utils.LogUtil.Log.Info(string.Format("保存资源成功, 位置:{0}, id:{1}, 标题:{2}", resourceIO.GetType(), resourceInfo.ID, resourceInfo.Title));
            }            
            if (SyncEvent != null)
            {
                SyncEvent.Set();
            }
        }
    }

    class ResourceTaskItemDownload : ResourceTaskItem
    {
        private string saveToFile;

        public ResourceTaskItemDownload(ResourceAccessQueue task, Model.IResourceIO resourceIO, string saveToFile, Model.OnResourceProgress onProgress)
        {
            this.Task = task;

            this.resourceIO = resourceIO;
            this.saveToFile = saveToFile;
            this.onProgress = onProgress;
        }

        /// <summary>
        /// A download counts as successful only when the returned path is non-empty and a file
        /// exists there; either way Result keeps what the call returned.
        /// </summary>
        public override void Execute()
        {
            Result = resourceIO.GetResourceFile(this.Id, saveToFile, onProgress, this);
            if (!string.IsNullOrEmpty((string)Result) && File.Exists((string)Result))
            {
                Utils.LogUtil.Log.Info(string.Format("下载资源成功, 位置:{0}, id:{1}", resourceIO.GetType(), Id));
            }
            else
            {
                Utils.LogUtil.Log.Info(string.Format("下载资源失败, 位置:{0}, id:{1}", resourceIO.GetType(), Id));
            }
            if (SyncEvent != null)
            {
                SyncEvent.Set();
            }
        }

    }
}
