/*
 * Fetches the list of book codes. The request asks the server for the code field only, and the
 * JSON array reply becomes a List<string> of codes in the order they arrive. The base class sends
 * the request. GetTaskInfos, called by the owner, reads the finished reply once under this class's
 * lock and stores the list in taskInfos. A non-OK status is logged and leaves the result null. An
 * empty body gives an empty list.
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
using Newtonsoft.Json.Linq;
namespace GatewayProxy.BookIndexManager
{
    /// <summary>
    /// 获取所有课本id列表
    /// </summary>
    public class GetAllBookListTask : TransportDataTask
    {
        /// <summary>
        /// Keeps two callers of GetTaskInfos from parsing the same reply at once.
        /// </summary>
        private object lockObj = new object();

        public GetAllBookListTask(Hashtable table)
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
                    // The reply is handled once. Every branch clears Result, and success also sets
                    // TaskResult, so later calls skip straight to copying status and error code.
                    if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                    {
                        // On failure TaskResult stays null, and with Result gone it remains null
                        // on later calls.
                        if (HttpStatusCode.OK != threadWorker.Result.StatusCode)
                        {
                            Utils.LogUtil.Log.Error("查询所有课本id目录信息错误");
                            taskInfos.TaskResult = null;
                            threadWorker.Result = null;
                        }
                        else
                        {
                            string retStr = threadWorker.Result.ResultStr;
                            // Returning here still releases the lock through finally. Status and
                            // error code are not copied into taskInfos on this call.
                            if (string.IsNullOrEmpty(retStr))
                            {
                                taskInfos.TaskResult = new List<string>();
                                threadWorker.Result = null;
                                return taskInfos;
                            }
                            // A body that is not a JSON array makes JArray.Parse throw. Result is
                            // not cleared in that case, so the next call tries again.
                            JArray jarr = JArray.Parse(retStr);
                            List<string> codeList = new List<string>();
                            if (jarr.Count > 0)
                            {
                                foreach (var token in jarr)
                                {
                                    // Unlike the index-record tasks, elements are not checked for
                                    // a code field before it is read. Each code is added as its
                                    // string form. For example, the reply
                                    // [{"code":"a"},{"code":"b"}] yields ["a","b"].
                                    string code = token["code"].ToString();
                                    codeList.Add(code);
                                }
                            }
                            // Repeated codes are kept, so the list can hold the same code twice.
                            taskInfos.TaskResult = codeList;
                            threadWorker.Result = null;
                        }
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
            // The value is the literal JSON {"code":1}. For a GET it goes into the query string,
            // form-encoded by GetPostData.
            requestParams.Add("fields",@"{""code"":1}");
            return requestParams;
        }

        /// <summary>
        /// Throws ArgumentException naming all required keys when paras is null. Otherwise it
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
