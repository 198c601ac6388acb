/*
 * Deletes a book record. It adds no parameters of its own, so the request URL is built from the
 * view and resource alone. GetTaskInfos moves the reply's status code into taskInfos once, under
 * this class's lock. Any status is stored, and codes other than 200 OK are logged.
 */
using System.Threading;
using GatewayProxy.PostData;
using System.Collections;
using Utils;
using GatewayProxy.Interface;
using System.Net;
namespace GatewayProxy.BookIndexManager
{
    /// <summary>
    /// 删除课本信息任务
    /// </summary>
    public class DeleteBookInfoTask : TransportDataTask
    {
        /// <summary>
        /// Serializes GetTaskInfos. It is separate from the base class's status lock.
        /// </summary>
        private object lockObj = new object();

        public DeleteBookInfoTask(Hashtable table)
            : base(table)
        {

        }

        public override TaskInfos GetTaskInfos()
        {
            {
                object thisLock = null;
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(thisLock = this.lockObj, ref lockWasTaken);
                    // The reply is taken once. Afterwards Result is null and TaskResult is set, so
                    // later calls only refresh status and error code.
                    if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                    {
                        if (HttpStatusCode.OK != threadWorker.Result.StatusCode)
                        {
                            Utils.LogUtil.Log.Error(string.Format("删除课本信息错误,HttpStatusCode:{0}", threadWorker.Result.StatusCode));
                        }

                        taskInfos.TaskResult = threadWorker.Result.StatusCode;
                        threadWorker.Result = null;
                    }
                    taskInfos.TaskStatus = TaskStateCode;
                    taskInfos.ErrorCode = TaskErrorCode;
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(thisLock);
                    }
                }
                return taskInfos;
            }
        }

        public override string GetRequestParameter(Hashtable paras)
        {
            return "";
        }

        public override Hashtable GetPostParamsTable(string str)
        {
            // An empty table gives a URL with no query string. The base class then ends it with a
            // trailing slash.
            Hashtable requestParams = base.GetPostParamsTable(str);
            return requestParams;
        }
    }
}
