/*
 * Requests a password reset for a user name and e-mail through the base transport task and turns
 * the protocol reply into a (success, text) tuple. GetPostParamsTable adds both values to the base
 * POST table. GetTaskInfos, under a per-instance lock, converts the worker's reply once and then
 * copies state and error code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GatewayProxy.Interface;
using Utils;

namespace GatewayProxy.Security
{
    /// <summary>
    /// 根据用户名密码重置账户登录密码服务任务类。
    /// </summary>
    public class ResetUserPasswordTask : PostData.TransportDataTask
    {
        /// <summary>
        /// 线程锁定
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// 根据用户名密码重置账户登录密码服务任务类构造函数。
        /// </summary>
        /// <param name="table">传入网关参数。</param>
        public ResetUserPasswordTask(Hashtable table)
            : base(table)
        {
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
                        // Failure yields (false, error code as text) and success yields (true,
                        // reply data). Result is cleared in both branches, so the reply is not
                        // parsed twice.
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
            // Both UserName and Email must be present and non-null. Email is looked up with this
            // exact casing, and a default Hashtable compares keys case-sensitively, so an "EMail"
            // entry would not match.
            string userName = paramsTable["UserName"].ToString();
            string email = paramsTable["Email"].ToString();

            param.Add("username", userName);
            param.Add("email", email);
            return param;
        }

        /// <summary>
        /// 验证参数。
        /// </summary>
        /// <param name="paras">参数键值对。</param>
        /// <param name="checkParas">验证参数名称列表。</param>
        private void CheckParameter(Hashtable paras, List<string> checkParas)
        {
            // Given a name list but no table, it throws one ArgumentException that lists every
            // name, so ["A","B"] ends the message with ":A:B". Otherwise the first name that is
            // absent or maps to null throws.
            if (checkParas != null && paras == null)
            {
                string str = "";
                foreach (string s in checkParas)
                {
                    str = str + ":" + s;
                }
                throw new ArgumentException("验证参数错误,没有指定参数" + str);
            }
            else
            {
                foreach (string s in checkParas)
                {
                    if (!paras.Contains(s) || paras[s] == null)
                    { 
                        throw new ArgumentException(string.Format("验证参数错误,没有指定参数 {0},或者参数对应值为空",s));
                    }
                }
            }
        }
    }

}
