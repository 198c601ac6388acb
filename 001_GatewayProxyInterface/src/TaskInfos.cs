/*
 * The status snapshot common to all tasks: an ID and how to read it, task type, status, error
 * code, result object and a finished flag.
 */
namespace GatewayProxy.Interface
{
    /// <summary>
    /// Unused is zero, so it is what IDType holds until it is set.
    /// </summary>
    public enum IDType
    {
        Unused,
        ResourceId,
        BookCode,
        BookDirectory
    }

    /// <summary>
    /// Task任务信息相关
    /// </summary>
    public class TaskInfos
    {
        public TaskInfos()
        {
            // Sets false explicitly, which is also the default for a bool.
            this.TaskFinished = false;
        }
        //Resouce ID
        public string ID { get; set; }
        
        //ID Type
        public IDType IDType { get; set; }

        public long ExecTime { get; set; }

        //请求任务类型
        public TaskType TaskType { get; set; }

        //请求任务状态
        public TaskStatus TaskStatus { get; set; }

        //返回错误码
        public TaskErrorCode ErrorCode { get; set; }

        //请求返回结果
        public object TaskResult { get; set; }

        //任务是否完成
        public bool TaskFinished { get; set; }
    }
}
