/*
 * Posts a book index update and reports the HTTP status code of the reply as the task result.
 * GetTaskInfos polls under a lock and stores the status code once a reply is waiting, logging an
 * error when it is not OK. It then clears the worker result, so later calls only refresh the
 * status and error code. The post body adds the "indexinfo" value taken from the constructor's
 * table.
 */
namespace GatewayProxy.BookIndexManager
{
    using GatewayProxy.Interface;
    using GatewayProxy.PostData;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Net;
    using static Utils.LogUtil;

    public class UpdateBookInfoTask : TransportDataTask
    {
        private object lockObj = new object();

        public UpdateBookInfoTask(Hashtable table) : base(table)
        {
        }

        /// <summary>
        /// Throws ArgumentException when a required parameter is missing. If a name list is given
        /// but the table is null, the message names every required key; otherwise it names the
        /// first key that is absent or has a null value.
        /// </summary>
        private void CheckParameter(Hashtable paras, List<string> checkParas)
        {
            if ((checkParas != null) && (paras == null))
            {
                string str = "";
                foreach (string str2 in checkParas)
                {
                    // Each name is prefixed with ':', so ["a","b"] gives ":a:b".
                    str = str + ":" + str2;
                }
                throw new ArgumentException("验证参数错误,没有指定参数" + str);
            }
            foreach (string str3 in checkParas)
            {
                // A key that is present but mapped to null fails the same way as a missing key.
                if (!paras.Contains(str3) || (paras[str3] == null))
                {
                    throw new ArgumentException(string.Format("验证参数错误,没有指定参数 {0},或者参数对应值为空", str3));
                }
            }
        }

        public override TaskInfos GetTaskInfos()
        {
            object lockObj = this.lockObj;
            lock (lockObj)
            {
                if (((this.threadWorker != null) && (this.taskInfos.TaskResult == null)) && (this.threadWorker.Result != null))
                {
                    if (HttpStatusCode.OK != this.threadWorker.Result.StatusCode)
                    {
                        Log.Error(string.Format("更新课本信息错误,HttpStatusCode:{0}", this.threadWorker.Result.StatusCode));
                    }
                    // Unlike the book query task, the result is set even on failure, so callers
                    // must compare it with HttpStatusCode.OK themselves.
                    this.taskInfos.TaskResult = this.threadWorker.Result.StatusCode;
                    this.threadWorker.Result = null;
                }
                this.taskInfos.TaskStatus = base.TaskStateCode;
                this.taskInfos.ErrorCode = base.TaskErrorCode;
            }
            return this.taskInfos;
        }

        public override string GetRequestParameter(Hashtable paras)
        {
            return "";
        }

        public override Hashtable GetPostParamsTable(string str)
        {
            Hashtable postParamsTable = base.GetPostParamsTable(str);
            // "indexinfo" must be in the constructor table with a non-null value; otherwise the
            // indexer returns null and ToString throws NullReferenceException.
            postParamsTable.Add("indexinfo", this.paramsTable["indexinfo"].ToString());
            return postParamsTable;
        }
    }
}
