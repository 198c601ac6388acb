/*
 * Runs a user-registration request as a transport task. The username, password and user info come
 * from the task's parameter table and go into the post body. The worker's JSON reply is parsed
 * once into a success flag and a payload.
 */
using GatewayProxy.Interface;
using GatewayProxy.Upload;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GatewayProxy.Security
{
    public class RegisterUserTask : GatewayProxy.PostData.TransportDataTask
    {
        private object lockObj = new object();

        public RegisterUserTask(Hashtable table)
            : base(table)
        {

        }

        /// <summary>
        /// The tuple is (true, Data) when the protocol call succeeded and (false, ErrorCode as
        /// text) otherwise. Either way, the worker's result is cleared so it is not parsed again.
        /// Status and error code are copied on every call.
        /// </summary>
        public override TaskInfos GetTaskInfos()
        {
            lock (lockObj)
            {
                if (null != threadWorker && null == taskInfos.TaskResult)
                {
                    if (threadWorker.Result != null)
                    {
                        string jsonResult = threadWorker.Result.ResultStr;
                        ProtocolObject proObj = new ProtocolObject(jsonResult);
                        if (proObj.IsInvokeMethodSuccess)
                        {
                            Tuple<bool, string> t = Tuple.Create<bool, string>(true, proObj.Data);
                            taskInfos.TaskResult = t;
                            threadWorker.Result = null;
                        }
                        else
                        {
                            Tuple<bool, string> t = Tuple.Create<bool, string>(false, proObj.ErrorCode.ToString());
                            taskInfos.TaskResult = t;
                            threadWorker.Result = null;
                        }
                    }
                }
                taskInfos.TaskStatus = this.TaskStateCode;
                taskInfos.ErrorCode = this.TaskErrorCode;
            }

            return taskInfos;
        }

        /// <summary>
        /// Returns an empty string because the registration fields travel in the post table.
        /// </summary>
        public override string GetRequestParameter(Hashtable paras)
        {
            return "";
        }

        /// <summary>
        /// "UserName", "Password" and "UserInfo" must all be present and non-null. A missing entry
        /// makes ToString throw, and a key the base table already holds makes Add throw.
        /// </summary>
        public override Hashtable GetPostParamsTable(string str)
        {
            Hashtable finalTable = base.GetPostParamsTable(str);

            string userName = this.paramsTable["UserName"].ToString();
            string passWord = this.paramsTable["Password"].ToString();
            string userInfo = this.paramsTable["UserInfo"].ToString();
            finalTable.Add("username", userName);
            finalTable.Add("password", passWord);
            finalTable.Add("userinfo", userInfo);

            return finalTable;
        }

        private void CheckParameter(Hashtable paras, List<string> checkParas)
        {
            if (null != checkParas && null == paras)
            {
                string t = "";
                foreach (string s in checkParas)
                {
                    t = t + ":" + s;
                }
                throw new ArgumentException("验证参数错误,没有指定参数" + t);
            }
            foreach (string ss in checkParas)
            {
                if (!paras.Contains(ss) || null == paras[ss])
                {
                    throw new ArgumentException(String.Format("验证参数错误,没有指定参数 {0},或者参数对应值为空", ss));
                }
            }
        }
    }
}
