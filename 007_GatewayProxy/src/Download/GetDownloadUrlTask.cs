/*
 * Requests a resource download address through the TransportDataTask machinery and turns the
 * worker's HTTP reply into a URL. The request parameter is a fixed JSON string asking for get_type
 * file. Optional get_type and size values from the task's parameter table are copied into the post
 * parameters. GetTaskInfos runs under a per-instance lock, converts the worker result once and
 * then clears it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Net;
using GatewayProxy.Interface;
using GatewayProxy.PostData;
using System.Security.Cryptography;
using System.Windows.Forms;
using Utils;

namespace GatewayProxy.Download
{
    public class GetDownloadUrlTask : TransportDataTask
    {
        public GetDownloadUrlTask(System.Collections.Hashtable table)
            : base(table)
        {
            
        }
    
        private object lockObj = new object();
        public override TaskInfos GetTaskInfos()
        {
            try
            {
                System.Threading.Monitor.Enter(lockObj);
                // Conversion happens only while no result is stored yet. Clearing
                // threadWorker.Result afterwards stops the same reply from being parsed on the
                // next call.
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    if (HttpStatusCode.OK!=threadWorker.Result.StatusCode)
                    {
                        Utils.LogUtil.Log.Error(string.Format("获取资源下载URL错误,HttpStatusCode:{0}",threadWorker.Result.StatusCode));
                    }
                    // A non-OK status is only logged; the body is still handed to
                    // UADHelper.GetDownloadUrl.
                    taskInfos.TaskResult = UADHelper.GetDownloadUrl( threadWorker.Result.ResultStr);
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
            return "{\"get_type\":\"file\"}";
        }

        public override System.Collections.Hashtable GetPostParamsTable(string str)
        {
            var postParamsTable = base.GetPostParamsTable(str);
            // Hashtable.Add is used, so a key the base table already holds would throw
            // ArgumentException.
            if (paramsTable.Contains("get_type"))
            {
                postParamsTable.Add("get_type", paramsTable["get_type"].ToString());
            }

            if (paramsTable.Contains("size"))
            {
                postParamsTable.Add("size", paramsTable["size"].ToString());
            }

            return postParamsTable;
        }
    }
}
