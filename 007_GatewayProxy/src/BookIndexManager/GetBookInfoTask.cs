/*
 * Turns the HTTP reply of a book-structure query into a Book and adds an optional "bookcode" field
 * to the post body. GetTaskInfos is polled, and under a lock it parses the worker's result only
 * the first time one is waiting and no TaskResult is set yet. It then clears the worker result, so
 * later calls only refresh the status and error code. A non-OK HTTP status is logged and leaves
 * TaskResult null.
 */
using System;
using System.Collections.Generic;
using com.milefen.UADTool;
using Utils;
using System.Net;
using System.Collections;
using GatewayProxy.Interface;
using static Utils.LogUtil;
using Newtonsoft.Json.Linq;
using GatewayProxy.PostData;
using GatewayProxy.BookIndexManager;
using Model;
namespace GatewayProxy.BookIndexManager
{
    public class GetBookInfoTask : TransportDataTask
    {
        /// <summary>
        /// Serialises GetTaskInfos, so two callers cannot both find the same result unprocessed and
        /// both parse it.
        /// </summary>
        private object lockObj = new object();
        public GetBookInfoTask(Hashtable table)
            : base(table)
        {
        }
        public override TaskInfos GetTaskInfos()
        {
            lock (lockObj)
            {
                // Parsing happens once per reply: after a parse, TaskResult is non-null (or Result
                // is cleared), so this check fails on later calls.
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {
                    if (HttpStatusCode.OK != threadWorker.Result.StatusCode)
                    {
                        Log.Error(string.Format("查询课本结构信息错误,HttpStatusCode:{0}", threadWorker.Result.StatusCode));
                        taskInfos.TaskResult = null;
                    }
                    else
                    {
                        string resultStr = threadWorker.Result.ResultStr;
                        Book book = new Book();
                        // The reply must be a JSON object with a "data" member. If it is missing,
                        // jObj["data"] is null and ToString throws NullReferenceException.
                        // JArray.Parse throws if "data" is not an array.
                        JObject jObj = JObject.Parse(resultStr);
                        JArray jArr = JArray.Parse(jObj["data"].ToString());
                        // An empty "data" array still stores a Book as TaskResult, with its fields
                        // left at their defaults and no units or directories.
                        if (jArr.Count > 0)
                        {
                            book.ResourceCount = 0;
                            book.PageImageSize = new System.Drawing.Size(0, 0);
                            book.DoubleLanguage = false;
                            book.ID = string.Empty;
                            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
                            // The same "data" array is deserialised twice, once as units and once
                            // as directory entries, so both lists get one item per array element.
                            book.Units = jss.Deserialize<List<Unit>>(jObj["data"].ToString());
                            book.BookDirectories = jss.Deserialize<List<BookDirectoryObject>>(jObj["data"].ToString());
                            book.Status = "1";
                            book.bookDirectoryState = (Book.BookDirectoryState)2;
                        }
                        taskInfos.TaskResult = book == null ? null : book;
                    }
                    // Clearing the worker result means a later poll skips straight to copying the
                    // status and error code.
                    threadWorker.Result = null;
                }
                // Status and error code are refreshed on every call, even when no new reply has
                // arrived.
                taskInfos.TaskStatus = TaskStateCode;
                taskInfos.ErrorCode = TaskErrorCode;
            }
            return taskInfos;
        }
        public override string GetRequestParameter(Hashtable paras)
        {
            // Nothing goes in the query string; the book code travels in the post table built
            // below.
            return "";
        }
        public override Hashtable GetPostParamsTable(string str)
        {
            Hashtable postParamsTable = base.GetPostParamsTable(str);
            // "bookcode" is optional: without it the base table is sent as is. If the base table
            // already holds that key, Hashtable.Add throws ArgumentException.
            if (paramsTable.Contains("bookcode"))
            {
                postParamsTable.Add("bookcode",  paramsTable["bookcode"].ToString());
            }

            
           return postParamsTable;
        }
    }
}
