/*
 * Requests metadata for an index and extracts only the fields named by the Qualification hashtable
 * given at construction. Optional get_type and size values are copied from the parameter table
 * into the post parameters. GetTaskInfos runs under a per-instance lock. It passes an HTTP 200
 * body and the qualification keys to UADHelper.GetFiledsFromJson once, then clears the worker
 * result.
 */
using System;
using System.Collections;
using System.Net;
using GatewayProxy.Interface;
using GatewayProxy.PostData;
using System.Collections.Generic;

namespace GatewayProxy.Search
{
    internal class GetMetaFieldsTask : TransportDataTask
    {
        private Hashtable fieldsTable;
        internal GetMetaFieldsTask(System.Collections.Hashtable table)
            : base(table)
        {
            // The as cast leaves fieldsTable null when Qualification is missing or is not a
            // Hashtable.
            fieldsTable = table["Qualification"] as Hashtable;
        }

        public override string GetRequestParameter(System.Collections.Hashtable paras)
        {
            return string.Empty;
        }

        public override System.Collections.Hashtable GetPostParamsTable(string str)
        {
            var postParamsTable = base.GetPostParamsTable(str);
            // Each key is copied only when present, and Add would throw if the base table already
            // held the same key.
            if (paramsTable.Contains("get_type"))
            {
                postParamsTable.Add("get_type", paramsTable["get_type"].ToString());
            }

            if (paramsTable.Contains("size"))
            {
                postParamsTable.Add("size", paramsTable["size"].ToString());
            }

            return postParamsTable;
        }

        private object lockObj = new object();
        public override TaskInfos GetTaskInfos()
        {
            try
            {
                System.Threading.Monitor.Enter(lockObj);
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    Hashtable currentFieldsTable = null;
                    // Outcomes differ: a non-OK status stores an empty Hashtable. An OK reply with
                    // no fieldsTable stores null, which lets a later worker result be handled
                    // again.
                    if (HttpStatusCode.OK == threadWorker.Result.StatusCode)
                    {
                        //判定fieldsTable不为空才做解析返回，确保指定内容都返回在currentFieldsTable中
                        if (fieldsTable != null)
                        {
                            currentFieldsTable = UADHelper.GetFiledsFromJson(threadWorker.Result.ResultStr, GetFieldsArray(fieldsTable.Keys));
                        }
                    }
                    else
                    {
                        currentFieldsTable = new Hashtable();
                        Utils.LogUtil.Log.Error(string.Format("GetIndexMetaTask Error! StatusCode:{0}", threadWorker.Result.StatusCode));
                    }
                    taskInfos.TaskResult = currentFieldsTable;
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
        /// Keeps only non-empty string keys: the keys title, 5 and an empty string give the array
        /// [title].
        /// </summary>
        private string[] GetFieldsArray(ICollection keyCollection)
        {
            List<string> fieldsKeys = new List<string>();
            var erator = keyCollection.GetEnumerator();
            while (erator.MoveNext())
            {
                var key = erator.Current as string;
                if (!string.IsNullOrEmpty(key))
                {
                    fieldsKeys.Add(key);
                }
            }

            return fieldsKeys.ToArray();
        }
    }
}
