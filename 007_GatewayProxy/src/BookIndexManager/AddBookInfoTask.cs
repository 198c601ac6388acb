/*
 * Adds book records through the gateway by sending the caller's indexinfo entry as the one request
 * parameter. The base class builds the URL and runs the request. The owner then calls
 * GetTaskInfos, which moves the finished reply into taskInfos under this class's own lock. Any
 * status code is stored as the result, and codes other than 201 Created are also logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GatewayProxy.PostData;
using System.Collections;
using Utils;
using GatewayProxy.Interface;
using System.Net;
namespace GatewayProxy.BookIndexManager
{
    /// <summary>
    /// 批量添加图书任务
    /// </summary>
    public class AddBookInfoTask : TransportDataTask
    {
        /// <summary>
        /// Serializes GetTaskInfos so that only one caller at a time moves a reply into taskInfos.
        /// The base class guards its status fields with a different lock, and GetTaskInfos takes
        /// that one inside this one.
        /// </summary>
        private object lockObj = new object();

        public AddBookInfoTask(Hashtable table)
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
                    // The reply is used only once. After its status code is stored, the worker's
                    // Result is cleared and TaskResult is non-null, so later calls only refresh
                    // status and error code. Before Start, threadWorker is null and nothing is
                    // read.
                    if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                    {
                        if (HttpStatusCode.Created != threadWorker.Result.StatusCode)
                        {
                            Utils.LogUtil.Log.Error(string.Format("添加课本信息错误,HttpStatusCode:{0}", threadWorker.Result.StatusCode));
                        }

                        // A failing status is stored just like a success, so callers compare
                        // TaskResult with Created themselves.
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

        /// <summary>
        /// The returned string goes to GetPostParamsTable, which ignores it.
        /// </summary>
        public override string GetRequestParameter(Hashtable paras)
        {
            return "";
        }

        public override Hashtable GetPostParamsTable(string str)
        {
            Hashtable requestParams = base.GetPostParamsTable(str);
            // The value is copied as text under the key indexinfo. A missing entry makes ToString
            // throw.
            requestParams.Add("indexinfo", paramsTable["indexinfo"].ToString());
            return requestParams;
        }

        /// <summary>
        /// Throws ArgumentException naming every required key when paras is null. Otherwise it
        /// throws for the first key that is absent or maps to null.
        /// </summary>
        private void CheckParameter(Hashtable paras, List<string> checkParas)
        {
            if (checkParas != null && paras == null)
            {
                string paraStr = "";
                foreach (var checkPara in checkParas)
                {
                    paraStr += ":" + checkPara;
                }
                throw new ArgumentException("验证参数错误,没有指定参数" + paraStr);
            }
            foreach (var checkPara in checkParas)
            {
                if (!paras.Contains(checkPara) || paras[checkPara] == null)
                {
                    throw new ArgumentException(string.Format("验证参数错误,没有指定参数 {0},或者参数对应值为空", checkPara));
                }
            }
        }


    }
}
