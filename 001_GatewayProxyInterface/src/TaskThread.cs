/*
 * An abstract base for a worker thread: subclasses implement start, suspend and cancel, and report
 * through IsStarting, ThreadStateCode and Result. The first two are read and written under
 * lockObj, and their setters are protected, so only subclasses change them.
 */
namespace GatewayProxy.Interface
{
    /// <summary>
    /// 任务线程抽象类
    /// </summary>
    public abstract class TaskThread
    {
        private TaskResult _taskResult;

        /// <summary>
        /// 线程异步任务是否正在启动
        /// 如果正在启动，表示任务程序没有准备好，还在初始化
        /// 初始化完毕后设置为false 
        /// </summary>
        private volatile bool isStarting = true;
        public bool IsStarting
        {
            get 
            { 
                lock(lockObj)
                { 
                    return this.isStarting;
                }
            }

            protected set
            {
                lock (lockObj)
                {
                    this.isStarting = value;
                }
            }
        }

        /// <summary>
        /// Guards both locked properties; it is protected so subclasses can take the same lock
        /// around related updates.
        /// </summary>
        protected object lockObj = new object();
        private TaskErrorCode stateCode; 

        public TaskErrorCode ThreadStateCode
        {
            get
            {
                lock (lockObj)
                {
                    return this.stateCode;
                }
            }

            protected set
            {
                lock (lockObj)
                {
                    this.stateCode = value;
                }
            }
        }

        public TaskResult Result
        {
            get { return this._taskResult; }
            set 
            {
                // When a result is replaced with null, the old result's string is emptied first,
                // which forces a collection through TaskResult's setter; a non-null replacement
                // leaves the old object as it is.
                if (value == null && this._taskResult != null)
                    this._taskResult.ResultStr = string.Empty;

                this._taskResult = value;
            }
        }

        public abstract void ThreadStart();
        public abstract void ThreadSuspend();
        public abstract void ThreadCancel();
    }
}
