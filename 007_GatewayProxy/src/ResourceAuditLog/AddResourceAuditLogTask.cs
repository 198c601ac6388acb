/*
 * Posts a resource audit log entry through TransportDataTask, sending the parameter table's Data
 * value as the auditdata post field. GetTaskInfos runs under a per-instance lock, stores the HTTP
 * status code itself as the task result once, and then clears the worker result.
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
    public class AddResourceAuditLogTask : TransportDataTask
    {
        public AddResourceAuditLogTask(System.Collections.Hashtable table)
            : base(table) { 
        }

        private object lockObj = new object();
        public override TaskInfos GetTaskInfos()
        {
            try
            {
                System.Threading.Monitor.Enter(lockObj);
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    // 201 Created is the expected reply. Other codes are logged but still stored,
                    // so callers must check the returned status.
                    if (HttpStatusCode.Created != threadWorker.Result.StatusCode)
                    {
                        Utils.LogUtil.Log.Error(string.Format("添加资源审核日志错误\r\nResult:{0}", threadWorker.Result));
                    }
                    taskInfos.TaskResult = threadWorker.Result.StatusCode;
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
            // paramsTable must contain Data: a missing key reads as null, and ToString then
            // throws.
            postParamsTable.Add("auditdata", paramsTable["Data"].ToString());
            return postParamsTable;
        }
    }
}
