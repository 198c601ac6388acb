/*
 * Posts a user audit record and reduces the reply to a boolean task result. GetPostParamsTable
 * copies the "Data" entry of the inherited parameter table into the post field "data", and
 * GetRequestParameter supplies no query text. GetTaskInfos, under a per-instance lock, turns the
 * reply once into true for HTTP 201 Created and false for any other status, logging the failure.
 */
using GatewayProxy.PostData;
using System.Collections;
using GatewayProxy.Interface;
using Utils;
using System.Net;
using Newtonsoft.Json;


namespace GatewayProxy.Security
{
    public class AddUserAuditTask : TransportDataTask
    {
        private object lockObj = new object();

        public AddUserAuditTask(Hashtable table)
            : base(table)
        {
        }

        public override TaskInfos GetTaskInfos()
        {
            lock (lockObj)
            {
                if (null != threadWorker && taskInfos.TaskResult == null && null != threadWorker.Result)
                {
                    if (HttpStatusCode.Created != threadWorker.Result.StatusCode)//记录失败
                    {
                        LogUtil.Log.Error("记录用户行为错误");                        
                        taskInfos.TaskResult = false;
                        threadWorker.Result = null;
                    }
                    else
                    {
                        taskInfos.TaskResult = true;
                        threadWorker.Result = null;
                    }
                }
                taskInfos.TaskStatus = TaskStateCode;//设置当前的任务状态
                taskInfos.ErrorCode = TaskErrorCode;//设置当前的任务的错误码
            }
            return taskInfos;
        }

        /// <summary>
        /// 获取关键字字段
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        public override string GetRequestParameter(Hashtable paras)
        {
            return "";
        }

        public override Hashtable GetPostParamsTable(string str)
        {
            Hashtable table = base.GetPostParamsTable(str);
            // The source key is "Data" and the posted key is "data". A missing entry gives null
            // and ToString then throws, so the task cannot post without it.
            table.Add("data", paramsTable["Data"].ToString());
            return table;
        }

    }
}
