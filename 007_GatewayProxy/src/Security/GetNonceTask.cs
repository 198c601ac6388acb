/*
 * Asks the server for a nonce and returns it as a string. The request body is empty, the post
 * table is the base table unchanged, and the constructor sets base.PingTimeOut to 1000 for this
 * task. Under a per-instance lock, GetTaskInfos converts a waiting reply. A non-OK status, an
 * empty body or unparsable JSON leaves TaskResult null; otherwise it holds the text of the nonce
 * value.
 */
using GatewayProxy.PostData;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using Utils;
using System.Linq;

namespace GatewayProxy.Security
{
    public class GetNonceTask : TransportDataTask
    {
        private object lockObj = new object();

        public GetNonceTask(Hashtable table)
            : base(table)
        {
            base.PingTimeOut = 1000;
        }

        public override Interface.TaskInfos GetTaskInfos()
        {
            lock (lockObj)
            {
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    //成功取回数据后，做json解析
                    if (HttpStatusCode.OK != threadWorker.Result.StatusCode)
                    {
                        LogUtil.Log.Error("获取服务端随机数错误");
                        // TaskResult stays null after a failure, so the guard converts the next
                        // reply the worker receives.
                        taskInfos.TaskResult = null;
                        threadWorker.Result = null;
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(threadWorker.Result.ResultStr))
                        {
                            taskInfos.TaskResult = null;
                            threadWorker.Result = null;
                        }
                        else
                        {
                            // A body that is not a JSON object, or that lacks "nonce", is treated
                            // like an empty body.
                            try
                            {
                                JObject rsStr = JObject.Parse(threadWorker.Result.ResultStr);
                                taskInfos.TaskResult = rsStr["nonce"].ToString();
                            }
                            catch (Exception)
                            {
                                LogUtil.Log.Error("获取服务端随机数错误");
                                taskInfos.TaskResult = null;
                            }
                            // The reply is cleared whether parsing succeeded or not.
                            threadWorker.Result = null;
                        }
                    }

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


        /// <summary>
        /// Throws ArgumentException naming the missing keys. With paras null the message lists all
        /// of them joined by colons, such as ":UserName:Password". Otherwise it names the first key
        /// that is absent or maps to null. checkParas itself must not be null.
        /// </summary>
        private void CheckParameter(Hashtable paras, List<string> checkParas)
        {
            if (checkParas != null && paras == null)
            {
                string checkParaGroup = "";
                foreach (string param in checkParas)
                {
                    checkParaGroup = checkParaGroup + ":" + param;
                }
                throw new ArgumentException("验证参数错误,没有指定参数" + checkParaGroup);
            }
            foreach (string param in checkParas)
            {
                if (!paras.Contains(param) || (paras[param] == null))
                {
                    throw new ArgumentException(string.Format("验证参数错误,没有指定参数 {0},或者参数对应值为空", param));
                }
            }
        }
    }
}
