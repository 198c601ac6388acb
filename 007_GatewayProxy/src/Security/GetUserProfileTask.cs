using System;
using System.Collections;
using System.Collections.Generic;
using GatewayProxy.Interface;
using Utils;

namespace GatewayProxy.Security
{
    /// <summary>
    /// 获取用户属性信息服务任务类，该服务响应结果可能存在错误码，需客户端根据错误码进行二次加工。
    /// </summary>
    public class GetUserProfileTask : PostData.TransportDataTask
    {
        /// <summary>
        /// 线程锁定
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// 获取用户属性信息服务任务类构造函数。
        /// </summary>
        /// <param name="table">传入网关参数。</param>
        public GetUserProfileTask(Hashtable table)
            : base(table)
        {
        }

        /// <summary>
        /// 后台线程发请求后，解析返回的response。
        /// </summary>
        /// <returns>网关请求结果封装任务对象</returns>
        public override TaskInfos GetTaskInfos()
        {
            // Concurrent polls are serialized so a reply is parsed and consumed only once.
            lock (lockObj)
            {
                // The reply is parsed only while no result is stored and one is waiting.
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    ProtocolObject po = new ProtocolObject(threadWorker.Result.ResultStr);
                    if (!po.IsInvokeMethodSuccess)
                    {
                        Utils.LogUtil.Log.Error(string.Format("获取用户信息错误"));
                        // On failure TaskResult is ("", error code), so callers can hand the
                        // code on. Because Result is cleared next, the reply is not parsed again.
                        taskInfos.TaskResult = Tuple.Create("", po.ErrorCode.ToString());
                        threadWorker.Result = null;
                    }
                    else
                    {
                        // On success the raw reply data string is stored, not a tuple.
                        taskInfos.TaskResult = po.Data;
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
            // Only UserName is posted. A missing key reads as null, and ToString then throws.
            string userName = paramsTable["UserName"].ToString();

            param.Add("username", userName);
            return param;
        }

        /// <summary>
        /// 验证参数。
        /// </summary>
        /// <param name="paras">参数键值对。</param>
        /// <param name="checkParas">验证参数名称列表。</param>
        private void CheckParameter(Hashtable paras, List<string> checkParas)
        {
            // This throws ArgumentException when paras is null, or for the first key that is
            // absent or maps to null. checkParas must never be null.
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
