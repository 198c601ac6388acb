/*
 * Sends a password change through the base transport task and turns the protocol reply into a
 * (success, text) tuple. GetPostParamsTable adds the user name and both passwords to the base POST
 * table. GetTaskInfos, under a per-instance lock, converts the worker's reply once and then copies
 * state and error code.
 */
using System;
using System.Collections;
using GatewayProxy.Interface;
using Utils;

namespace GatewayProxy.Security
{
    /// <summary>
    /// 变更账户登录密码服务任务类。
    /// </summary>
    public class ChangeUserPasswordTask : PostData.TransportDataTask
    {
        /// <summary>
        /// 线程锁定
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// 变更账户登录密码服务任务类构造函数。
        /// </summary>
        /// <param name="table">传入网关参数。</param>
        public ChangeUserPasswordTask(Hashtable table)
            : base(table)
        {
        }

        /// <summary>
        /// 获取URL参数。
        /// </summary>
        /// <param name="paras">参数键值对。</param>
        /// <returns>参数字符串。</returns>
        public override string GetRequestParameter(Hashtable paras)
        {
            return "";
        }

        /// <summary>
        /// 获取POST参数。
        /// </summary>
        /// <param name="str">加密前请求网关明文。</param>
        /// <returns>POST参数键值对。</returns>
        public override Hashtable GetPostParamsTable(string str)
        {
            Hashtable param = base.GetPostParamsTable(str);
            // UserName, OldPassword and NewPassword must all be present and non-null in
            // paramsTable. A missing key reads as null, and ToString then throws a
            // NullReferenceException.
            string userName = paramsTable["UserName"].ToString();
            string oldPassword = paramsTable["OldPassword"].ToString();
            string newPassword = paramsTable["NewPassword"].ToString();

            param.Add("username", userName);
            param.Add("oldpassword", oldPassword);
            param.Add("newpassword", newPassword);
            return param;
        }

        /// <summary>
        /// 后台线程发请求后，解析返回的response。
        /// </summary>
        /// <returns>网关请求结果封装任务对象</returns>
        public override TaskInfos GetTaskInfos()
        {
            lock (lockObj)
            {
                // Only the first reply is converted. Once TaskResult is set, or Result is cleared,
                // later polls only refresh the status and error code.
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    ProtocolObject po = new ProtocolObject(threadWorker.Result.ResultStr);
                    if (!po.IsInvokeMethodSuccess)
                    {
                        Utils.LogUtil.Log.Error("修改密码错误");
                        // Failure yields (false, error code as text) and success yields (true,
                        // reply data). In both cases Result is cleared, so the reply is not parsed
                        // again.
                        Tuple<bool, string> result = Tuple.Create(false, po.ErrorCode.ToString());
                        taskInfos.TaskResult = result;
                        threadWorker.Result = null;
                    }
                    else
                    {
                        Tuple<bool, string> result = Tuple.Create(true, po.Data);
                        taskInfos.TaskResult = result;
                        threadWorker.Result = null;
                    }
                }
                taskInfos.TaskStatus = TaskStateCode;
                taskInfos.ErrorCode = TaskErrorCode;
            }
            return taskInfos;

        }

    }
}
