/*
 * Sends a resource descriptor update as a transport task. The post body is the base fields plus
 * resourceid and filemeta taken from the task's parameters, and the request query string is left
 * empty. GetTaskInfos turns a worker's raw reply into a task result under a lock, then copies the
 * current state and error code into the shared TaskInfos.
 */
using System;
using System.Collections;
using GatewayProxy.Interface;
using GatewayProxy.PostData;
using Model;
using Newtonsoft.Json;
using Utils;

namespace GatewayProxy
{
    public class UpdateResourceDescriptorTask : TransportDataTask
    {
        private object lockObj = new object();

        public UpdateResourceDescriptorTask(Hashtable table):base(table)
        {
        }

        public override TaskInfos GetTaskInfos()
        {
            lock (lockObj)
            {
                // A reply is read only while a worker exists and no TaskResult is set yet, so a
                // task that has already succeeded is not parsed again.
                if (threadWorker != null && taskInfos.TaskResult == null)
                {
                    if (threadWorker.Result != null)
                    {
                        ProtocolObject obj = new ProtocolObject(threadWorker.Result.ResultStr);
                        if (!obj.IsInvokeMethodSuccess)
                        {
                            LogUtil.Log.Error("查询所有课本id目录信息错误");
                            taskInfos.TaskResult = null;
                            // Result is cleared on both paths so each reply is parsed once; a
                            // failure leaves TaskResult null, so a later reply can still be taken.
                            threadWorker.Result = null;
                        }
                        else
                        {
                            taskInfos.ErrorCode = TaskErrorCode.Success;
                            taskInfos.TaskResult = true;
                            threadWorker.Result = null;
                        }
                    }
                }
                taskInfos.TaskStatus = TaskStateCode;
                taskInfos.ErrorCode = TaskErrorCode;
            }

            return taskInfos;
        }

        public override string GetRequestParameter(Hashtable paras)
        {
            // No query parameters are sent; the data goes in the post body instead.
            return "";
        }

        public override Hashtable GetPostParamsTable(String str)
        {

            Hashtable post_json_table = base.GetPostParamsTable(str);
            if (paramsTable.Contains("resourceid"))
            {
                // Hashtable.Add throws if the base table already holds this key.
                post_json_table.Add("resourceid", paramsTable["resourceid"].ToString());
            }
            if (paramsTable.Contains("filemeta"))
            {
                post_json_table.Add("filemeta", paramsTable["filemeta"].ToString());
            }
            return post_json_table;
        }
    }
}
