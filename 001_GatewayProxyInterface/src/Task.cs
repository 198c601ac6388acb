namespace GatewayProxy.Interface
{
    using System.Collections;
    using System.Threading;

    /// <summary>
    /// 任务类(异步请求)
    /// </summary>
    public abstract class Task
    {
        #region 字段和属性
        /// <summary>
        /// 上下文,需要在线程中使用的数据
        /// </summary>
        public virtual Hashtable Context { get; set; }

        /// <summary>
        /// 同步状态修改时的锁对象
        /// 如果在其他地方对该Task的任何属性修改,最好先锁定该对象,
        /// 否则可能会导致数据不正确
        /// </summary>
        private object _StatusLock = new object();
        /// <summary>
        /// Callers that change several fields together, such as taskStatus, errorCode and
        /// FailedCount, should lock this object. It is created once and cannot be replaced, so
        /// every caller locks the same instance.
        /// </summary>
        public object StatusLock
        {
            get { return this._StatusLock; }
        }

        /// <summary>
        /// 当任务状态被设置成完成时,异步等待
        /// </summary>
        private AutoResetEvent _TaskCompletedSingal = new AutoResetEvent(false);
        /// <summary>
        /// The event starts unsignalled and releases one waiter per Set. If it is replaced, a
        /// thread already waiting on the old instance stays blocked until that instance is set.
        /// </summary>
        public AutoResetEvent TaskCompletedSingal
        {
            get { return this._TaskCompletedSingal; }
            set { this._TaskCompletedSingal = value; }
        }

        /// <summary>
        /// 失败计数器
        /// 在其他地方(TaskManager)添加一个Task时,将计数器清零
        /// </summary>
        public int FailedCount;

        /// <summary>
        /// 最大失败重试次数(大于0有效)
        /// 0-永远不重试
        /// -1-无限次重试
        /// > 0 - 为任务允许的最大失败次数.
        /// </summary>
        private int _MaxFailedTryAgain;
        /// <summary>
        /// The setter has no range check, so values below -1 are stored as given. Whatever reads
        /// this property decides what they mean.
        /// </summary>
        public virtual int MaxFailedTryAgain
        {
            get { return this._MaxFailedTryAgain; }
            set { this._MaxFailedTryAgain = value; }
        }

        /// <summary>
        /// 数据交互的Http请求类型
        /// </summary>
        public TaskType taskType;

        /// <summary>
        /// 当前Task的状态
        /// </summary>
        public TaskStatus taskStatus;

        /// <summary>
        /// 获取或设置响应的服务器地址
        /// </summary>
        protected string ServiceUrl { get; set; }

        /// <summary>
        /// 获取或设置连接超时时间(与PingManager配置,用户检测网络状态,用于故障转移)
        /// </summary>
        public int PingTimeOut { get; set; }

        /// <summary>
        /// 获取或设置响应结束的错误码
        /// </summary>
        public TaskErrorCode errorCode;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造方法
        /// </summary>
        public Task(Hashtable table)
        {
            // table must not be null, or ContainsKey throws. If the key is missing, or its value
            // is not a string, ServiceUrl stays null.
            if (table.ContainsKey("ServiceUrl"))
                this.ServiceUrl = table["ServiceUrl"] as string;
        }
        #endregion

        #region 事件
        /// <summary>
        /// 任务完成事件
        /// </summary>
        public abstract event TaskCompletedDelegate OnTaskCompletedEvent;
        /// <summary>
        /// 任务状态改变事件
        /// </summary>
        public abstract event TaskStatusChanagedDelegate OnTaskStatusChanagedEvent;
        /// <summary>
        /// 任务失败事件 
        /// </summary>
        public abstract event TaskFailedDelegate OnTaskFailedEvent;
        /// <summary>
        /// 任务被取消事件
        /// </summary>
        public abstract event TaskCanceledDelegate OnTaskCanceledEvent;
        #endregion

        #region 方法
        /// <summary>
        /// 获取任务的详细信息
        /// </summary>
        /// <returns></returns>
        public abstract TaskInfos GetTaskInfos();

        /// <summary>
        /// 重置任务的标志和参数
        /// </summary>
        public virtual bool RetryClear()
        {
            // This returns false by default, so a task that doesn't override it reports that
            // nothing was reset.
            return false;
        }

        /// <summary>
        /// 初始化准备
        /// </summary>
        public abstract void Init();
        #endregion
    }
}
