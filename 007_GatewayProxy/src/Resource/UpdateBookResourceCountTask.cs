/*
 * Sends a request to update a book's resource count and reports the reply's HTTP status code.
 * Neither the empty request body nor the post table adds anything beyond the base; GetTaskInfos
 * converts a reply once under a per-instance lock.
 */
using GatewayProxy.Interface;
using GatewayProxy.PostData;
using System.Collections;
using System.Net;
using Utils;

namespace GatewayProxy.Resource
{
    public class UpdateBookResourceCountTask : TransportDataTask
    {
        private object lockObj = new object();

        public UpdateBookResourceCountTask(Hashtable table)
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
                        LogUtil.Log.Error(string.Format("更新课本下资源计数错误,HttpStatusCode:{0}", threadWorker.Result.StatusCode));
                    }
                    // Non-OK codes are only logged; the code becomes TaskResult either way, and
                    // since it is non-null, later polls do not overwrite it.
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
            return temparams;
        }
    }
}
