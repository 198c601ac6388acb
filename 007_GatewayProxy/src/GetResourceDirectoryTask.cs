/*
 * Fetches a resource directory root through the base transport task and turns the worker's reply
 * into a single root string. GetPostParamsTable extends the base POST table with whichever of five
 * optional keys the caller put in paramsTable. GetTaskInfos runs under a per-instance lock. It
 * parses the worker's Result once, stores data[0].root as TaskResult, clears Result, and then
 * copies the current state and error code.
 */
using System;
using System.Collections;
using Newtonsoft.Json.Linq;

namespace GatewayProxy
{
    public class GetResourceDirectoryTask : PostData.TransportDataTask
    {
        /// <summary>
        /// 线程锁定
        /// </summary>
        private object lockObj = new object();

        public GetResourceDirectoryTask(Hashtable table)
            : base(table)
        {

        }

        public override string GetRequestParameter(Hashtable paras)
        {
            return "";
        }

        public override Hashtable GetPostParamsTable(string str)
        {
            Hashtable param = base.GetPostParamsTable(str); //POST参数
            // Each key is copied only when present, so absent keys are left out of the POST. A
            // present key with a null value makes ToString throw, and Add throws if the base table
            // already holds that key.
            if (paramsTable.Contains("treename"))
                param.Add("treename", paramsTable["treename"].ToString());
            if (paramsTable.Contains("productid"))               //属性所属产品
                param.Add("productid", paramsTable["productid"].ToString());
            if (paramsTable.Contains("enabbr"))               //属性英文名
                param.Add("enabbr", paramsTable["enabbr"].ToString());
            if (paramsTable.Contains("lastmodifytime"))
                param.Add("lastmodifytime", paramsTable["lastmodifytime"].ToString());
            if (paramsTable.Contains("filemeta"))
                param.Add("filemeta", paramsTable["filemeta"].ToString());
            return param;
        }

        public override GatewayProxy.Interface.TaskInfos GetTaskInfos()
        {
            lock (lockObj)
            {
                // Parsing happens only while no TaskResult is stored and the worker holds a reply,
                // so repeated polls reuse the first result.
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    // For a non-OK status nothing is stored, but Result is still cleared below, so
                    // TaskResult stays null and later polls do not parse again.
                    if (System.Net.HttpStatusCode.OK == threadWorker.Result.StatusCode)
                    {
                        try
                        {
                            JObject JsonRes = JObject.Parse(threadWorker.Result.ResultStr);
                            // A reply such as {"data":[{"root":"docs"}]} stores "docs". A missing
                            // data array, an empty array or a missing root throws, and the catch
                            // then stores an empty string.
                            taskInfos.TaskResult = JsonRes["data"][0]["root"].ToString();
                        }
                        catch (Exception ex)
                        {
                            // Parse resources directory root folder failed.
                            Logger.Log.Error(string.Format("Get Resources Directroy Error ! {0}", ex.Message));
                            taskInfos.TaskResult = string.Empty;
                        }
                    }

                    //返回前清空
                    threadWorker.Result = null;
                }

                taskInfos.TaskStatus = TaskStateCode;
                taskInfos.ErrorCode = TaskErrorCode;
            }
            return taskInfos;

        }
    }
}
