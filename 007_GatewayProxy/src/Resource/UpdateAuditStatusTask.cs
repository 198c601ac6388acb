/*
 * Sends an audit-status update and reports the HTTP status code of the reply. The request body is
 * empty, and the post table is the base table plus an optional status value from the constructor
 * table. GetTaskInfos stores the reply's status code once under a per-instance lock and clears the
 * worker's result. It then refreshes task status and error code on each call.
 */
using GatewayProxy.Interface;
using GatewayProxy.PostData;
using System;
using System.Collections;
using System.Linq;
using System.Net;
using Utils;

namespace GatewayProxy.Resource
{
    public class UpdateAuditStatusTask : TransportDataTask
    {
        private object lockObj = new object();

        public UpdateAuditStatusTask(Hashtable table)
            : base(table) {
        }

        public override TaskInfos GetTaskInfos()
        {
            lock (lockObj)
            {
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    if (HttpStatusCode.OK != threadWorker.Result.StatusCode)
                    {
                        LogUtil.Log.Error(string.Format("更新资源审核状态错误,HttpStatusCode:{0}", threadWorker.Result.StatusCode));
                    }
                    // The status code is stored even when it is not OK, so callers must compare it
                    // themselves. Because it is never null, the guard above ignores any later
                    // reply.
                    taskInfos.TaskResult = threadWorker.Result.StatusCode;
                    threadWorker.Result = null;
                }
                taskInfos.TaskStatus = base.TaskStateCode;
                taskInfos.ErrorCode = base.TaskErrorCode;
            }
            return taskInfos;
        }

        public override string GetRequestParameter(Hashtable paras)
        {
            return "";
        }

        public override System.Collections.Hashtable GetPostParamsTable(string str)
        {
            Hashtable temparams = base.GetPostParamsTable(str);
            if (paramsTable.Contains("status"))
            {
                temparams.Add("status", paramsTable["status"].ToString());
            }
            return temparams;
        }
    }
}
