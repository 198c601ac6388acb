namespace GatewayProxy.Interface
{
    /// <summary>
    /// Progress is reported as an array, so one call can carry several tasks.
    /// </summary>
    public delegate void TaskProcessChanagedDelegate(TaskInfos[] taskInfos);

    public interface ITaskManager
    {
        /// <summary> 
        /// 任务进度改变后
        /// </summary>
        event TaskProcessChanagedDelegate onProcessChanagedEvent;

        /// <summary>
        /// 设置最大同时执行的任务数
        /// 仅在初始化配置文件或新建任务管理器该,设置才有效
        /// 任务执行过程中设置无效
        /// </summary>
        int MaxExecTasks { get; set; }

        #region 添加或移除任务
        /// <summary>
        /// 添加一个任务
        /// </summary>
        /// <param name="task"></param>
        void AddTask(Task task);

        /// <summary>
        /// 移除一个任务
        /// </summary>
        /// <param name="task"></param>
        void RemoveTask(Task task);
        #endregion

        #region 查询当前任务管理器的任务状态
        /// <summary>
        /// The answers reflect the moment of the call. Tasks run on other threads, so the count or
        /// presence can change before the caller acts on it.
        /// </summary>
        int GetTaskCount();

        bool HasTask(Task task);
        #endregion


        /// <summary>
        /// 清空任务
        /// </summary>
        void Clear();
    }
}
