/*
 * Builds search requests for the gateway and turns their answers into resource lists.
 * GetRequestParameter chooses a query builder by ResultType. For packages, it maps the caller's
 * filter keys to filemeta field names before handing them on. GetPostParamsTable extends the base
 * post table with the query text and optional search settings. GetTaskInfos converts the worker's
 * raw response into the task result once, under a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using GatewayProxy.Interface;
using Model;

namespace GatewayProxy
{
    internal class SearchTask : GatewayProxy.PostData.TransportDataTask
    {
        private static string charReplaceSpace;
        private static string[] packageSplitCondition;
        private object lockObj = new object();

        /// <summary>
        /// Returns the single element of the array built in the static constructor.
        /// </summary>
        internal static string PackageSplitCondition
        {
            get { return packageSplitCondition[0]; }
        }

        /// <summary>
        /// Each marker is the literal "||。", a fresh GUID and "。||". The two markers get different
        /// GUIDs, and the values differ on every run because they are built at type initialization.
        /// </summary>
        static SearchTask()
        {
            string conditionStr = "||。";
            Guid g = System.Guid.NewGuid();
            charReplaceSpace = conditionStr + g.ToString() + "。||";
            packageSplitCondition = new string[] { "||。" + System.Guid.NewGuid().ToString() + "。||" };
        }

        internal SearchTask(System.Collections.Hashtable table)
            : base(table)
        {

        }

        public override string GetRequestParameter(System.Collections.Hashtable paras)
        {
            // Unboxing requires a ResultType value under "ResultType". A missing entry gives null,
            // and unboxing null throws.
            ResultType rt = (ResultType)paras["ResultType"];
            string requestParamaterStr = string.Empty;

            switch (rt)
            {
                case ResultType.PACKAGE:
                    requestParamaterStr = GetQueryResourceStr(paras);
                    break;
                case ResultType.KNOWLEDGE:
                    break;
            }

            // KNOWLEDGE, unknown types and an empty or null builder result all fall through to the
            // literal "{}".
            if (!string.IsNullOrEmpty(requestParamaterStr))
            {
                return requestParamaterStr;
            }

            return "{}";
        }

        /// <summary>
        /// Hashtable.Add throws if the base table already holds a key added here. The query text is
        /// added only when non-empty.
        /// </summary>
        public override System.Collections.Hashtable GetPostParamsTable(string str)
        {
            Hashtable finalTable = base.GetPostParamsTable(str);
            if (!string.IsNullOrEmpty(str))
            {
                finalTable.Add("q", str);
            }
            // Only the presence of "Qualification" matters. The value posted as "fields" comes
            // from GetQualification, not from paramsTable.
            if (paramsTable.ContainsKey("Qualification"))
            {
                finalTable.Add("fields", GetQualification());
            }
            if (paramsTable.ContainsKey("BelongToDirectory"))
            {
                finalTable.Add("belongtodirectory", paramsTable["BelongToDirectory"]);

            }            
            if (paramsTable.ContainsKey("Order"))
            {
                finalTable.Add("order", paramsTable["Order"]);
            }
            return finalTable;
        }

        private string GetQualification()
        {
            return null;
        }

        /// <summary>
        /// Each filter becomes a "filemeta." entry only when its value is non-null and its ToString
        /// is non-empty. So a Grade of "" is left out entirely rather than matching empty grades.
        /// </summary>
        private string GetQueryResourceStr(Hashtable paras)
        {
            Hashtable findHash = new Hashtable();
            object gradeObj = GetTableValue("Grade", paras);
            object subjectObj = GetTableValue("Subject", paras);
            object publisherObj = GetTableValue("Publisher", paras);
            object bookObj = GetTableValue("Book", paras);
            object volumnObj = GetTableValue("Volumn", paras);
            object unitObj = GetTableValue("Unit", paras);
            object courseObj = GetTableValue("Course", paras);
            object titleObj = GetTableValue("Title", paras);
            object keywordsObj = GetTableValue("Keywords", paras);
            object ID = GetTableValue("ID", paras);
            object resTypeObj = GetTableValue("ResourceType", paras);
            object packageCode = GetTableValue("PackageCode", paras);
            object usage = GetTableValue("Usage", paras);
            object status = GetTableValue("Status", paras);            
            if (null != gradeObj && !string.IsNullOrEmpty(gradeObj.ToString()))
            {
                findHash.Add("filemeta.book.grade", gradeObj);
            }
            if (null != subjectObj && !string.IsNullOrEmpty(subjectObj.ToString()))
            {
                findHash.Add("filemeta.book.subject", subjectObj);
            }
            if (null != publisherObj && !string.IsNullOrEmpty(publisherObj.ToString()))
            {
                findHash.Add("filemeta.book.publisher", publisherObj);
            }
            if (null != bookObj && !string.IsNullOrEmpty(bookObj.ToString()))
            {
                findHash.Add("filemeta.book.code", bookObj);
            }
            if (null != volumnObj && !string.IsNullOrEmpty(volumnObj.ToString()))
            {
                findHash.Add("filemeta.book.volumn", volumnObj);
            }
            if (null != unitObj && !string.IsNullOrEmpty(unitObj.ToString()))
            {
                findHash.Add("filemeta.unit", unitObj);
            }
            if (null != courseObj && !string.IsNullOrEmpty(courseObj.ToString()))
            {
                findHash.Add("filemeta.course", courseObj);
            }
            if (null != titleObj && !string.IsNullOrEmpty(titleObj.ToString()))
            {
                findHash.Add("filemeta.title", titleObj);
            }
            if (null != keywordsObj && !string.IsNullOrEmpty(keywordsObj.ToString()))
            {
                findHash.Add("filemeta.keywords", keywordsObj);
            }
            if (null != ID && !string.IsNullOrEmpty(ID.ToString()))
            {
                findHash.Add("filemeta.id", ID);
            }
            if (null != resTypeObj && !string.IsNullOrEmpty(resTypeObj.ToString()))
            {
                findHash.Add("filemeta.resourcetype", resTypeObj);
            }
            if (null != packageCode && !string.IsNullOrEmpty(packageCode.ToString()))
            {
                findHash.Add("filemeta.packagecode", packageCode);
            }
            if (null != usage && !string.IsNullOrEmpty(usage.ToString()))
            {
                findHash.Add("filemeta.usage", usage);
            }
            // Unlike the other filters, Status is added whenever the key exists. A null value is
            // sent as an empty string, so callers can filter on an empty status.
            if (paras.ContainsKey("Status"))
            {
                findHash.Add("filemeta.status", null == status ? string.Empty : status);
            }
            // Defaults to true when the key is absent. A present value must be a boxed bool, or
            // the cast throws.
            bool matchKeyword = true;
            if (paras.ContainsKey("MatchKeyword"))
            {
                matchKeyword = (bool)paras["MatchKeyword"];
            }
            return GetQueryStringFromDict(findHash, matchKeyword);
        }

        /// <summary>
        /// An absent key and a key holding null both return null, and the callers above treat the
        /// two the same way.
        /// </summary>
        private object GetTableValue(string key, Hashtable targetTable)
        {
            if (targetTable.ContainsKey(key))
            {
                return targetTable[key];
            }
            return null;
        }

        private string  GetQueryStringFromDict(Hashtable paras, bool matchKeyword)
        {
            return null;
        }
       

        /// <summary>
        /// The response is converted only once. The conversion runs when a worker exists, no result
        /// has been stored yet and the worker has a result. An OK status goes through
        /// UADHelper.GetEffectiveResourceIndex, and any other status gives an empty list. Clearing
        /// threadWorker.Result stops a later call from converting again. Status and error code are
        /// refreshed on every call.
        /// </summary>
        public override TaskInfos GetTaskInfos()
        {
            lock (lockObj)
            {
                if (null != threadWorker && null == taskInfos.TaskResult)
                {
                    if (threadWorker.Result != null)
                    {
                        taskInfos.TaskResult = HttpStatusCode.OK == threadWorker.Result.StatusCode ? UADHelper.GetEffectiveResourceIndex(threadWorker.Result.ResultStr) : new List<ResourceIndex>();
                        threadWorker.Result = null;
                    }
                }
                taskInfos.TaskStatus = this.TaskStateCode;
                taskInfos.ErrorCode = this.TaskErrorCode;
            }

            return taskInfos;
        }
    }
}
