/*
 * Adds a publisher by sending the caller's name and alias entries as request parameters. The base
 * class builds the URL and runs the request. GetTaskInfos later moves the reply's status code into
 * taskInfos under this class's lock. Any status code is stored as the result, and codes other than
 * 201 Created are logged together with the whole reply object.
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
    /// 添加出版社任务
    /// </summary>
    public class AddPublisherTask : TransportDataTask
    {
        /// <summary>
        /// Serializes GetTaskInfos calls on this task. It is separate from the base lock that
        /// guards status, error code and type.
        /// </summary>
        private object lockObj = new object();

        public AddPublisherTask(Hashtable table)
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
                    // The reply is read only once. Clearing Result and filling TaskResult make
                    // later calls skip this block and only copy status and error code.
                    // threadWorker stays null until Start.
                    if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                    {
                        if (HttpStatusCode.Created != threadWorker.Result.StatusCode)
                        {
                            // The log line formats the reply object itself, not only its status
                            // code.
                            Utils.LogUtil.Log.Error(string.Format("添加出版社信息错误\r\nResult:{0}", threadWorker.Result));
                        }

                        // The result is the raw status code whether or not it is Created.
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
            Hashtable requestParams = base.GetPostParamsTable(str);
            // Both entries must be present. A missing one makes ToString throw, and nothing is
            // added to the table.
            var name = paramsTable["name"].ToString();
            var alias = paramsTable["alias"].ToString();
            requestParams.Add("name", name);
            requestParams.Add("alias", alias);
            return requestParams;
        }

        /// <summary>
        /// Throws ArgumentException listing all required keys when paras is null. Otherwise it
        /// throws for the first key that is missing or null.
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
