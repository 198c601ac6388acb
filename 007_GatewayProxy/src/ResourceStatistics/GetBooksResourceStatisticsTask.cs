/*
 * Retrieves resource counts per book and turns the JSON reply into a dictionary from bookcode to
 * count. It sends an empty request parameter string and returns null from GetPostParamsTable
 * instead of extending the base table. GetTaskInfos runs under a per-instance lock. It converts an
 * HTTP 200 body once through GetResultData, stores null for other statuses and clears the worker
 * result.
 */
using System;
using System.Collections;
using System.Net;
using GatewayProxy.Interface;
using GatewayProxy.PostData;
using Utils;
using System.Diagnostics;
using Model;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;


namespace GatewayProxy.ResourceStatistics
{
    public class GetBooksResourceStatisticsTask : TransportDataTask
    {
        public GetBooksResourceStatisticsTask(System.Collections.Hashtable table)
            : base(table) { }

        private object lockObj = new object();  

        public override string GetRequestParameter(System.Collections.Hashtable paras)
        {
            return "";
        }

        public override Hashtable GetPostParamsTable(string str)
        {
            return null;
        }

        public override TaskInfos GetTaskInfos()
        {
            try
            {
                System.Threading.Monitor.Enter(lockObj);
                // A stored dictionary blocks any later conversion, while a failed reply leaves
                // null so a later result can still be handled.
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    if (HttpStatusCode.OK != threadWorker.Result.StatusCode)
                    {
                        LogUtil.Log.Error(string.Format("查询课本资源计数错误,HttpStatusCode:{0}", threadWorker.Result.StatusCode));
                        taskInfos.TaskResult = null;
                    }
                    else
                    {
                        taskInfos.TaskResult = GetResultData(threadWorker.Result.ResultStr);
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

        /// <summary>
        /// Example:
        /// [{value:{bookcode:B1,count:3.8}},{value:{bookcode:B1,count:1}},{value:{count:2}}] gives
        /// {B1: 3}. The second B1 makes Add throw and is logged, and the entry without bookcode is
        /// skipped.
        /// </summary>
        private Dictionary<string,int> GetResultData(string meta)
        {
            JArray meta_array = null;
            Dictionary<string, int> result_map = new Dictionary<string, int>();
            try
            {
                if (string.IsNullOrEmpty(meta))
                {
                    return result_map;
                }
                meta_array = JArray.Parse(meta);

                int mLength = meta_array.Count;

                for (int i = 0; i < mLength; i++)
                {
                    try
                    {
                        // A missing value property makes itemct null, so the next line throws and
                        // the catch logs the item and skips it.
                        JObject itemct = (JObject)meta_array[i]["value"];
                        string bookcode = (string)itemct["bookcode"];
                        if (string.IsNullOrEmpty(bookcode))
                        {
                            continue;
                        }
                        // The double cast truncates toward zero, so 3.8 becomes 3.
                        int count = (int)(float)(float)itemct["count"];
                        result_map.Add(bookcode, count);
                        
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log.Error(string.Format("GetBooksResourceStatisticsTask GetResultData ParseResult Error\r\nmeta:{0}\r\nex.StackTrace:{1}",meta,ex.StackTrace), ex);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error(string.Format("将课本目录信息转换为json对象异常错误:{0}\rex.Message:{1}\r\nex.StackTrace:{2}",meta,ex.Message,ex.StackTrace), ex);
            }
            finally
            {
                meta_array = null;
                meta = null;
                // Runs on every path, including the early return for empty input, and forces a
                // full garbage collection.
                GC.Collect();
            }

            return result_map;
        }
    }
}
