/*
 * Reports the outcome of a resource delete. Each status query takes the HTTP status code from the
 * worker's result the first time one is available and logs it if it is not OK. It then stores that
 * code in the task info and returns the task info with the current state and error code.
 */
using System.Collections;
using GatewayProxy.PostData;
using GatewayProxy.Interface;
using System.Net;
using System.Threading;

using Utils;
namespace GatewayProxy
{
    /// <summary>
    /// 资源删除
    /// </summary>
    public class DeleteResourceTask : TransportDataTask
    {
          /// <summary>
          /// Lock for this instance only, so two status queries at the same time cannot both take
          /// the same worker result.
          /// </summary>
          private readonly object lockObj = new object();

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="table">参数集合</param>
        public DeleteResourceTask(Hashtable table)
            : base(table)
        { }
        /// <summary>
        /// 得到参数
        /// </summary>
        /// <param name="paras">参数集合</param>
        /// <returns></returns>
        public override string GetRequestParameter(Hashtable paras)
        {
            // The delete request sends no parameters, so an empty string is returned whatever
            // table is passed.
            return string.Empty;
        }
        /// <summary>
        /// 获取任务的封装对象
        /// </summary>
        /// <returns>任务的封装对象</returns>
        public override TaskInfos GetTaskInfos()
        {
            bool lockTaken = false;
            try
            {
                // The ref flag is set to true only once the lock is really held, which is what the
                // finally block checks before calling Exit.
                System.Threading.Monitor.Enter(lockObj, ref lockTaken);
                // Only the first query after a result arrives copies it. Once TaskResult is set,
                // later queries skip this block. For example, a 404 result is logged once and
                // TaskResult becomes 404.
                if (null != threadWorker && null == taskInfos.TaskResult && null != threadWorker.Result)
                {
                    if (HttpStatusCode.OK != threadWorker.Result.StatusCode)
                    {
                        LogUtil.Log.Error(string.Format("删除资源错误,HttpStatusCode:{0}", threadWorker.Result.StatusCode));
                    }
                    taskInfos.TaskResult = threadWorker.Result.StatusCode;
                    // Clearing the result marks it as used up, so the same response is never read
                    // again.
                    threadWorker.Result = null;
                }
                taskInfos.TaskStatus = this.TaskStateCode;
                taskInfos.ErrorCode = this.TaskErrorCode;


            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObj);
                }

            }
            return taskInfos;
        }
       
    }
}
