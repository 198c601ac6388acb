/*
 * Fetches a resource audit record through TransportDataTask, with an empty request parameter and
 * the base post parameters unchanged. GetTaskInfos runs under a per-instance lock. It stores the
 * raw response body on HTTP 200 and null for other statuses, clearing the worker result after
 * handling it.
 */
using System.Collections;
using System.Net;
using GatewayProxy.Interface;
using GatewayProxy.PostData;
using Utils;
using Model;
using Newtonsoft.Json.Linq;

namespace GatewayProxy.ResourceAuditLog
{
    public class GetResourceAuditLogByIDTask : TransportDataTask
    {
        public GetResourceAuditLogByIDTask(System.Collections.Hashtable table)
            : base(table) { }
     
        private object lockObj = new object();
        public override TaskInfos GetTaskInfos()
        {
            try
            {
                System.Threading.Monitor.Enter(lockObj);
                // A failure leaves TaskResult null, so a later worker result still passes this
                // check and is handled. Once a body is stored, later results are not processed.
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    if (HttpStatusCode.OK != threadWorker.Result.StatusCode)
                    {
                        Utils.LogUtil.Log.Error(string.Format("获取资源审核信息错误,HttpStatusCode:{0}", threadWorker.Result.StatusCode));
                        taskInfos.TaskResult = null;
                    }
                    else
                    {
                        taskInfos.TaskResult =  threadWorker.Result.ResultStr;
                    }
                    threadWorker.Result = null;
                }
                taskInfos.TaskStatus = TaskStateCode;
                taskInfos.ErrorCode = TaskErrorCode;
            }
            finally
            {
                System.Threading.Monitor.Exit(lockObj);
            }
            return taskInfos;
        } 

        public override string GetRequestParameter(System.Collections.Hashtable paras)
        {
            return "";
        }

        public override Hashtable GetPostParamsTable(string str)
        {
            Hashtable postParamsTable = base.GetPostParamsTable(str);
            return postParamsTable;
        }
    }
}
