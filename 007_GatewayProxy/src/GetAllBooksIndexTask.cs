/*
 * Fetches a books index through TransportDataTask. It sends an empty request parameter string and
 * forwards optional paging and filtering values (with_num, fields, skip, limit, properties.type)
 * from the parameter table as post parameters. GetTaskInfos runs under a per-instance lock, copies
 * the worker's raw response text into the task result once and then clears the worker result so it
 * is not handled twice.
 */
using System;
using System.Collections;
using System.Net;
using GatewayProxy.Interface;
using GatewayProxy.PostData;

namespace GatewayProxy
{
    public class GetAllBooksIndexTask : TransportDataTask
    {
        public GetAllBooksIndexTask(System.Collections.Hashtable table)
            : base(table)
        {

        }

        private object lockObj = new object();
        public override string GetRequestParameter(System.Collections.Hashtable paras)
        {
            return "";
        }

        public override System.Collections.Hashtable GetPostParamsTable(string str)
        {
            var postParamsTable = base.GetPostParamsTable(str);
            // Each key is copied only when present in paramsTable, and the value is stored in its
            // ToString form; a key already added by the base table would make Add throw.
            if (paramsTable.Contains("with_num"))
            {
                postParamsTable.Add("with_num", paramsTable["with_num"].ToString());
            }

            if (paramsTable.Contains("fields"))
            {
                postParamsTable.Add("fields", paramsTable["fields"].ToString());
            }

            if (paramsTable.Contains("skip"))
            {
                postParamsTable.Add("skip", paramsTable["skip"].ToString());
            }

            if (paramsTable.Contains("limit"))
            {
                postParamsTable.Add("limit", paramsTable["limit"].ToString());
            }

            if (paramsTable.Contains("properties.type"))
            {
                postParamsTable.Add("properties.type", paramsTable["properties.type"].ToString()); 
            }

            return postParamsTable;
        }


        public override TaskInfos GetTaskInfos()
        {
            try
            {
                System.Threading.Monitor.Enter(lockObj);
                // After an OK reply the result holds the raw body. After any other status it stays
                // null while the worker result is still cleared, so that reply is dropped.
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    if (HttpStatusCode.OK == threadWorker.Result.StatusCode)
                    {
                        try
                        {
                            taskInfos.TaskResult = threadWorker.Result.ResultStr;
                        }
                        catch (Exception ex)
                        {
                            Logger.Log.Error(string.Format("Get Resources Directroy Error ! {0}",ex.Message));
                            // An empty string marks a failure while reading the body, which keeps
                            // it distinct from the null left by a non-OK status.
                            taskInfos.TaskResult = string.Empty;
                        }
                    }

                    threadWorker.Result = null;
                }
                taskInfos.TaskStatus = TaskStateCode;
                taskInfos.ErrorCode = TaskErrorCode;
            }
            finally
            {
                System.Threading.Monitor.Exit(lockObj);
            }
            return taskInfos;
        }
    }
}
