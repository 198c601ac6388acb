/*
 * Submits a login and reports the outcome as a Tuple<bool, string>. GetPostParamsTable copies the
 * username, password, timestamp, nonce and sign from the constructor table into the base post
 * table, and the request body is empty. Under a per-instance lock, GetTaskInfos wraps the reply
 * body in a ProtocolObject and judges success by its IsInvokeMethodSuccess flag, not by the HTTP
 * status.
 */
using GatewayProxy.PostData;
using System;
using System.Collections;
using System.Collections.Generic;
using Utils;
using System.Linq;

namespace GatewayProxy.Security
{
    public class LoginTask : TransportDataTask
    {
        private object lockObj = new object();

        public LoginTask(Hashtable table)
            : base(table)
        {
        }

        public override Interface.TaskInfos GetTaskInfos()
        {
            lock (lockObj)
            {
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    ProtocolObject wp = new ProtocolObject(threadWorker.Result.ResultStr);

                    //成功取回登录用户验证数据后，做json解析
                    if (!wp.IsInvokeMethodSuccess)
                    {
                        LogUtil.Log.Error("用户登录错误");
                        // Failure yields (false, error code text) and success yields (true, Data).
                        // The tuple is never null, so a stored outcome is not replaced by a later
                        // reply.
                        Tuple<bool, string> result = Tuple.Create<bool, string>(false, wp.ErrorCode.ToString());
                        taskInfos.TaskResult = result;
                        threadWorker.Result = null;
                    }
                    else
                    {
                        Tuple<bool, string> result = Tuple.Create<bool, string>(true, wp.Data);
                        taskInfos.TaskResult = result;
                        threadWorker.Result = null;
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
            // All five keys must be present; a missing one makes the indexer return null, and
            // ToString then throws.
            string UserName = paramsTable["UserName"].ToString();
            string Password = paramsTable["Password"].ToString();
            string timeStamp = paramsTable["TimeStamp"].ToString();
            string nonce = paramsTable["Nonce"].ToString();
            string sign = paramsTable["Sign"].ToString();
            // Add throws if the base table already has username or password. Timestamp, nonce and
            // sign are written through the indexer and overwrite any base values.
            temparams.Add(@"username", UserName);
            temparams.Add(@"password", Password);
            temparams[@"timestamp"] = timeStamp;
            temparams[@"nonce"] = nonce;
            temparams[@"sign"] = sign;
            return temparams;
        }

        /// <summary>
        /// Same key check as in GetNonceTask: it throws ArgumentException for a null table or for
        /// the first key that is absent or null, and checkParas must not be null.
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
