/*
 * Retrieves resource counts per unit and per course for a book and reshapes the JSON reply into
 * nested dictionaries. GetTaskInfos runs under a per-instance lock. It hands an HTTP 200 body to
 * GetResultData, stores null for other statuses and clears the worker result afterwards.
 * GetResultData walks the array and groups each item's value object by unit, then by course.
 */
using System;
using System.Collections;
using System.Net;
using GatewayProxy.Interface;
using GatewayProxy.PostData;
using Utils;
using Model;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;


namespace GatewayProxy.ResourceStatistics
{
    public class GetBookDirectoryResourceStatisticsTask : TransportDataTask
    {
        public GetBookDirectoryResourceStatisticsTask(System.Collections.Hashtable table)
            : base(table) { }

        private object lockObj = new object();  

        public override string GetRequestParameter(System.Collections.Hashtable paras)
        {
            return "";
        }

        public override Hashtable GetPostParamsTable(string str)
        {
            Hashtable postParamsTable = base.GetPostParamsTable(str);
            return postParamsTable;
        }

        public override TaskInfos GetTaskInfos()
        {
            try
            {
                System.Threading.Monitor.Enter(lockObj);
                // Unlike the sibling tasks, this check does not require TaskResult to be null, so
                // each new non-empty reply overwrites the previous result. A reply with an empty
                // body is neither handled nor cleared here.
                if (threadWorker != null && threadWorker.Result != null && !string.IsNullOrEmpty(threadWorker.Result.ResultStr))
                {
                    if (HttpStatusCode.OK != threadWorker.Result.StatusCode)
                    {
                        LogUtil.Log.Error(string.Format("查询课本{0}中课程资源计数错误, HttpStatusCode:{1}",this.Resource, threadWorker.Result.StatusCode));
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
        /// Example: [{value:{unit:U1,course:C1,count:2}},{value:{unit:U1,count:5.9}}] gives U1
        /// mapped to {C1: 2, null: 5}. The missing course becomes the text null, and 5.9 is
        /// truncated to 5.
        /// </summary>
        private Dictionary<string, Dictionary<string, int>> GetResultData(string meta)
        {
            JArray meta_array = null;
            Dictionary<string, Dictionary<string, int>> result_map = new Dictionary<string, Dictionary<string, int>>();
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

                        // An item without a value property yields null and is skipped. A
                        // non-object item throws and is logged by the per-item catch, so one bad
                        // entry does not stop the loop.
                        JObject itemct = (JObject)meta_array[i]["value"];
                        if (itemct == null)
                        {
                            continue;
                        }
                        string unit = (string)itemct["unit"];
                        if (string.IsNullOrEmpty(unit))
                        {
                            continue;
                        }

                        if (!result_map.ContainsKey(unit))
                        {
                            result_map.Add(unit,new Dictionary<string,int>());
                        }
                        string course = ((string)itemct["course"])??"null";
                        int count = (int)(float)(float)itemct["count"];

                        // For a repeated unit and course pair, the first count is kept and later
                        // ones are dropped.
                        if(!result_map[unit].ContainsKey(course))
                        {
                            result_map[unit].Add(course, count);
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log.Error("GetBooksResourceStatisticsTask GetResultData ParseResult Error.", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // A JSON parse failure returns whatever the map already holds, which is empty at
                // that point.
                LogUtil.Log.Error("将课本目录信息转换为json对象异常错误.", ex);
            }
            finally
            {
                meta_array = null;
                meta = null;
                // Runs on every path, including the early return for empty input, and forces a
                // full garbage collection each time.
                GC.Collect();
            }

            return result_map;
        }
    }
}
