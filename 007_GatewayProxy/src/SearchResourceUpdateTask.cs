/*
 * Turns a ResourceQueryParams object into two request pieces for a resource update search, then
 * packs the HTTP reply into a task result. GetRequestParameter takes the parameters stored under
 * "queryparams" and passes them to GetQueryResourceStr. That method gathers include conditions,
 * and exclude conditions prefixed with "-", into a Hashtable and writes it as a JSON object
 * through GetItemQueryString, GetListQueryString and GetQueryStringFromDict. GetPostParamsTable
 * extends the base post table with the URL flag and with type and book filters built by GetType
 * and GetBookCode. GetTaskInfos runs under a per-instance lock and converts the worker's reply
 * only once into a three-item ArrayList of list, total and page size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using GatewayProxy.PostData;
using Utils;
using GatewayProxy.Interface;
using System.Text;
using Model;
using Newtonsoft.Json;


namespace GatewayProxy
{
    class SearchResourceUpdateTask : TransportDataTask
    {
        /// <summary>
        /// Per-instance lock that serializes GetTaskInfos, so two callers cannot both convert the
        /// same worker reply or read a half-built result.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// The table goes to the base task; GetPostParamsTable later reads "with_url" and
        /// "queryparams" from the inherited paramsTable.
        /// </summary>
        internal SearchResourceUpdateTask(Hashtable table)
            : base(table)
        {
        }

        /// <summary>
        /// 获取关键字字段
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        public override string GetRequestParameter(Hashtable paras)
        {

            // The entry must hold a ResourceQueryParams. A missing key gives null, and
            // GetQueryResourceStr then fails when it reads QueryFields; a value of another type
            // makes this cast throw.
            ResourceQueryParams queryParams = (ResourceQueryParams)paras["queryparams"];//获取请求的对象参数
            // 获取检索字段信息
            string queryString = this.GetQueryResourceStr(queryParams);
            if (!string.IsNullOrEmpty(queryString))
            {
                return queryString;
            }

            // 不返回空字符串，否则会检索所有内容
            return "{}";
        }

        public override Hashtable GetPostParamsTable(string str)
        {
            // Starts from the table the base class builds for the same string and only adds keys
            // to it. No key added here may already be in that table, because Hashtable.Add throws
            // on a duplicate.
            Hashtable table = base.GetPostParamsTable(str);
            if (paramsTable.ContainsKey("with_url"))//是否返回对象的URL
            {
                // Any value is accepted and is posted as its ToString text.
                table.Add("with_url", paramsTable["with_url"].ToString());
            }

            // This reads the inherited paramsTable, not the argument passed to
            // GetRequestParameter, so that table needs its own ResourceQueryParams under
            // "queryparams"; if the entry is missing, GetType dereferences null.
            ResourceQueryParams queryParams = (ResourceQueryParams)paramsTable["queryparams"];
            string type = GetType(queryParams);
            string bookCode = GetBookCode(queryParams);

            // GetType returns an empty string when neither resource types nor usages are set, so
            // in that case no type filter is posted.
            if (!string.IsNullOrEmpty(type))//资源类型
            {
                table.Add("properties.type", type);
            }

            if (!string.IsNullOrEmpty(bookCode))//是否是书编码
            {
                table.Add("properties.book", bookCode);

            }
            return table;
        }

        /// <summary>
        /// 获取书编码
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetBookCode(ResourceQueryParams param)
        {
            // Turns a null Book into string.Empty, so callers only need one IsNullOrEmpty test.
            if (string.IsNullOrEmpty(param.Book))
            {
                return string.Empty;
            }
            return param.Book;
        }

        /// <summary>
        /// 根据资源对象类型获取桥接使用的int值
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetType(ResourceQueryParams param)
        {
            // When both lists are null or empty there is nothing to filter on. This early return
            // also guarantees tList below is non-empty, which GetListQueryString requires.
            if ((param.ResourceType == null || param.ResourceType.Count <= 0)
            &&
            (param.Usages == null || param.Usages.Count <= 0))
            {
                return string.Empty;
            }
            // Resource types and usages both map into the same MivetroResourceType list, types
            // first and usages after; duplicates are kept.
            List<MivetroResourceType> tList = new List<MivetroResourceType>();
            if (param.ResourceType != null)
            {
                foreach (ResourceType type in param.ResourceType)
                {
                    tList.Add(ResourceTypeMap.ResourceTypesMap[type]);
                }
            }
            if (param.Usages != null)
            {
                foreach (ResourceUsage type in param.Usages)
                {
                    tList.Add(ResourceTypeMap.ReourcesUsageMap[type]);
                }
            }
            // GetItemQueryString turns each enum into its integer value, giving a comma list such
            // as "5,123,1024".
            string type0String = GetListQueryString(tList);
            string[] strArray = type0String.Split(new char[] { ',' });
            StringBuilder typeString = new StringBuilder("");
            foreach (string str in strArray)
            {
                string typeStr = string.Empty;
                // A code shorter than four characters gets exactly one leading zero; it is not
                // padded to a fixed width. So "5" becomes "05", "123" becomes "0123" and "1024"
                // stays as it is, and the example list yields "05,0123,1024".
                if (str.Length < 4)
                {
                    typeStr = str.Insert(0, "0");
                    typeString.Append(typeStr);
                }
                else
                {
                    typeString.Append(str);
                }
                typeString.Append(",");
            }

            // Drops the comma appended after the last code. strArray always has at least one
            // entry, so the builder is never empty here.
            return typeString.Remove(typeString.Length - 1, 1).ToString();
        }

        /// <summary>
        /// 获取集合类型的字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tList"></param>
        /// <returns></returns>
        private string GetListQueryString<T>(List<T> tList)
        {
            // Joins the formatted items with commas; enum values 1 and 4 give "1,4". The list must
            // not be empty: with no items the builder stays empty and Remove would get index -1
            // and throw, so every caller checks the count first.
            StringBuilder sb = new StringBuilder("");
            foreach (T t in tList)
            {
                sb.Append(this.GetItemQueryString(t));
                sb.Append(",");
            }
            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        /// <summary>
        /// 获取元素条件字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        private string GetItemQueryString<T>(T t)
        {
            // Returns a fragment ready to drop into JSON. A non-empty string becomes a quoted,
            // escaped JSON literal (a"b becomes "a\"b"), an enum becomes its integer value, a
            // nullable int becomes its value, and anything else becomes its ToString text. An
            // empty string fails the first three tests and falls through to ToString, which gives
            // an empty result.
            string strValue = string.Empty;
            // 如果值对象是字符串，则加双引号
            string valueString = t as string;
            if (!string.IsNullOrEmpty(valueString))
            {
                strValue = JsonConvert.ToString(valueString);
            }
            else if ((t as Enum) != null)
            {
                // Uses the enum's numeric value rather than its name, so the server receives
                // numbers such as 4.
                int eNum = Convert.ToInt32(t);
                strValue = eNum.ToString();
            }
            else if (t is int?)
            {
                // A boxed int with a value also passes the int? test, so this branch covers plain
                // int as well as int?.
                strValue = ((int?)(object)t).Value.ToString();
            }
            else
            {
                strValue = t.ToString();
            }
            return strValue;
        }




        /// <summary>
        /// 获取请求检索的字符串
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        private string GetQueryResourceStr(ResourceQueryParams paras)
        {
            // This local table shadows the inherited paramsTable, so the method reads only the
            // passed parameters and never changes the task's own table.
            Hashtable paramsTable = new Hashtable();
            // QueryFields and ExcludeFields are both dereferenced below, so neither may be null.
            // Their values become JSON keys without and with a "-" prefix.
            ResourceQueryFields queryFields = paras.QueryFields;
            ResourceQueryFields excludeFields = paras.ExcludeFields;

            #region 赋值
            // 模糊匹配
            bool queryMatchKeyWords = queryFields.MatchKeyword;
            bool excludeMatchKeyWords = excludeFields.MatchKeyword;

            // 精确查询字段
            string queryGrade = queryFields.Grade;
            string excludeGrade = excludeFields.Grade;

            string querySubject = queryFields.Subject;
            string excludeSubject = excludeFields.Subject;

            string queryPublisher = queryFields.Publisher;
            string excludePublisher = excludeFields.Publisher;

            string queryBook = queryFields.Book;
            string excludeBook = excludeFields.Book;

            string queryVolumn = queryFields.Volumn;
            string excludeVolumn = excludeFields.Volumn;

            string queryUnit = queryFields.Unit;
            string excludeUnit = excludeFields.Unit;

            string queryCourse = queryFields.Course;
            string excludeCourse = excludeFields.Course;

            // 模糊查询字段
            // 如果需要精确匹配，则不加*，否则作为模糊查询处理，加前后* 
            string queryTitle = queryMatchKeyWords ? queryFields.Title : FormatFuzzyQueryStr(queryFields.Title);
            // Each side has its own MatchKeyword flag. With the flag false, a title "math" is sent
            // as "*math*"; with it true, "math" is sent unchanged. Null and empty values pass
            // through untouched and are skipped further down.
            string excludeTitle = excludeMatchKeyWords ? excludeFields.Title : FormatFuzzyQueryStr(excludeFields.Title);

            string queryKeyword = queryMatchKeyWords ? queryFields.Keyword : FormatFuzzyQueryStr(queryFields.Keyword);
            string excludeKeyword = excludeMatchKeyWords ? excludeFields.Keyword : FormatFuzzyQueryStr(excludeFields.Keyword);

            // 其他单独判断字段
            string queryPackageCode = queryFields.PackageCode;
            string excludePackageCode = excludeFields.PackageCode;

            // 其他条件字段 【备课点，特周名称，桥接的字段写路径这里传值用不到， 当前需求任务状态无】
            string queryStatus = queryFields.Status;
            string excludeStatus = excludeFields.Status;

            List<ResourceUsage> queryUsages = queryFields.Usages;
            List<ResourceUsage> excludeUsages = excludeFields.Usages;

            List<ResourceType> queryResourceType = queryFields.ResourceType;
            List<ResourceType> excludeResourceType = excludeFields.ResourceType;


            #endregion


            #region 模糊匹配字段赋值
            // Each non-empty field is added once under its own key, so Hashtable.Add never meets a
            // duplicate. String values are quoted by GetItemQueryString, so grade "3" is stored as
            // "\"3\"".
            if (queryGrade != null && !string.IsNullOrEmpty(queryGrade))
            {
                paramsTable.Add("grade", GetItemQueryString(queryGrade));
            }
            if (excludeGrade != null && !string.IsNullOrEmpty(excludeGrade))
            {
                paramsTable.Add("-grade", GetItemQueryString(excludeGrade));
            }

            if (querySubject != null && !string.IsNullOrEmpty(querySubject))
            {
                paramsTable.Add("subject", GetItemQueryString(querySubject));
            }
            if (excludeSubject != null && !string.IsNullOrEmpty(excludeSubject))
            {
                paramsTable.Add("-subject", GetItemQueryString(excludeSubject));
            }

            if (queryPublisher != null && !string.IsNullOrEmpty(queryPublisher))
            {
                paramsTable.Add("publisher", GetItemQueryString(queryPublisher));
            }
            if (excludePublisher != null && !string.IsNullOrEmpty(excludePublisher))
            {
                paramsTable.Add("-publisher", GetItemQueryString(excludePublisher));
            }

            if (queryBook != null && !string.IsNullOrEmpty(queryBook))
            {
                // Three keys differ from their field names: Book is sent as "bookcode", Keyword as
                // "keywords" and ResourceType as "resourcetype".
                paramsTable.Add("bookcode", GetItemQueryString(queryBook));
            }
            if (excludeBook != null && !string.IsNullOrEmpty(excludeBook))
            {
                paramsTable.Add("-bookcode", GetItemQueryString(excludeBook));
            }

            if (queryVolumn != null && !string.IsNullOrEmpty(queryVolumn))
            {
                paramsTable.Add("volumn", GetItemQueryString(queryVolumn));
            }
            if (excludeVolumn != null && !string.IsNullOrEmpty(excludeVolumn))
            {
                paramsTable.Add("-volumn", GetItemQueryString(excludeVolumn));
            }

            if (queryUnit != null && !string.IsNullOrEmpty(queryUnit))
            {
                paramsTable.Add("unit", GetItemQueryString(queryUnit));
            }
            if (excludeUnit != null && !string.IsNullOrEmpty(excludeUnit))
            {
                paramsTable.Add("-unit", GetItemQueryString(excludeUnit));
            }

            if (queryCourse != null && !string.IsNullOrEmpty(queryCourse))
            {
                paramsTable.Add("course", GetItemQueryString(queryCourse));
            }
            if (excludeCourse != null && !string.IsNullOrEmpty(excludeCourse))
            {
                paramsTable.Add("-course", GetItemQueryString(excludeCourse));
            }

            if (queryTitle != null && !string.IsNullOrEmpty(queryTitle))
            {
                paramsTable.Add("title", GetItemQueryString(queryTitle));
            }
            if (excludeTitle != null && !string.IsNullOrEmpty(excludeTitle))
            {
                paramsTable.Add("-title", GetItemQueryString(excludeTitle));
            }

            if (queryKeyword != null && !string.IsNullOrEmpty(queryKeyword))
            {
                paramsTable.Add("keywords", GetItemQueryString(queryKeyword));
            }
            if (excludeKeyword != null && !string.IsNullOrEmpty(excludeKeyword))
            {
                paramsTable.Add("-keywords", GetItemQueryString(excludeKeyword));
            }

            if (queryPackageCode != null && !string.IsNullOrEmpty(queryPackageCode))
            {
                paramsTable.Add("packagecode", GetItemQueryString(queryPackageCode));
            }
            if (excludePackageCode != null && !string.IsNullOrEmpty(excludePackageCode))
            {
                paramsTable.Add("-packagecode", GetItemQueryString(excludePackageCode));
            }

            if (queryStatus != null && !string.IsNullOrEmpty(queryStatus))
            {
                paramsTable.Add("status", GetItemQueryString(queryStatus));
            }
            if (excludeStatus != null && !string.IsNullOrEmpty(excludeStatus))
            {
                paramsTable.Add("-status", GetItemQueryString(excludeStatus));
            }

            // List conditions go through GetListQueryString and are written as JSON arrays,
            // e.g. "usage":[1,4].
            if (queryUsages != null && queryUsages.Count != 0)
            {
                // Unlike GetType, this writes the raw enum numbers, with no ResourceTypeMap lookup
                // and no zero padding.
                paramsTable.Add("usage", "[" + this.GetListQueryString(queryUsages) + "]");
            }
            if (excludeUsages != null && excludeUsages.Count != 0)
            {
                paramsTable.Add("-usage", "[" + this.GetListQueryString(excludeUsages) + "]");
            }

            if (queryResourceType != null && queryResourceType.Count != 0)
            {
                paramsTable.Add("resourcetype", "[" + this.GetListQueryString(queryResourceType) + "]");
            }
            if (excludeResourceType != null && excludeResourceType.Count != 0)
            {
                paramsTable.Add("-resourcetype", "[" + this.GetListQueryString(excludeResourceType) + "]");
            }
            #endregion


            // With no conditions at all this still returns "{}", never an empty string.
            return GetQueryStringFromDict(paramsTable);
        }

        /// <summary>
        /// 根据字典获取查询字符串
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        private string GetQueryStringFromDict(Hashtable paras)
        {
            // Values are written exactly as stored, so each must already be a valid JSON fragment
            // such as a quoted string or an array. Hashtable enumeration order is undefined, so
            // key order can vary: grade "\"3\"" and -usage "[1,4]" give
            // {"grade":"3","-usage":[1,4]} in either order.
            StringBuilder sb = new StringBuilder("{");
            foreach (string key in paras.Keys)
            {
                // Values that are not strings, or are empty, are skipped and never appear in the
                // JSON.
                string itemStr = paras[key] as string;
                if (!string.IsNullOrEmpty(itemStr))
                {
                    sb.Append(string.Format("\"{0}\":{1}", key, itemStr));
                    sb.Append(",");
                }
            }

            int len = sb.Length;
            // A length of 1 means only "{" was written, so there is no trailing comma to remove
            // and the result is "{}".
            if (len != 1)
            {
                sb.Remove(len - 1, 1);
            }
            sb.Append("}");

            return sb.ToString();
        }

        /// <summary>
        /// 模糊检索
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        private string FormatFuzzyQueryStr(string condition)
        {
            // Null or empty input is returned unchanged, so the callers' emptiness checks still
            // skip it rather than sending "**".
            if (!string.IsNullOrEmpty(condition))
            {
                return string.Format("*{0}*", condition);
            }
            return condition;
        }

        //结果集进行一定的处理
        public override TaskInfos GetTaskInfos()
        {
            // May be polled repeatedly. The conversion runs only once: when a worker exists, its
            // reply has arrived and no result has been stored yet.
            lock (lockObj)
            {

                if (null != threadWorker && taskInfos.TaskResult == null && null != threadWorker.Result)
                {
                    ArrayList ls = new ArrayList();//用于保存请求的结果
                    if (HttpStatusCode.OK == threadWorker.Result.StatusCode)//查询成功
                    {
                        int total = 0;
                        int pageSize = 0;
                        // The helper parses the reply text and returns the total count and page
                        // size through the out parameters.
                        List<ResourceMetaData> data = UADHelper.GetEffectiveResourceMetaByPage(threadWorker.Result.ResultStr, out total, out pageSize);

                        // An empty page reports zero for both total and page size, whatever values
                        // the helper set.
                        if (data.Count == 0)
                        {
                            ls.Add(data);
                            ls.Add(0);
                            ls.Add(0);
                        }
                        else
                        {
                            ls.Add(data);
                            ls.Add(total);
                            ls.Add(pageSize);
                        }
                    }
                    else
                    {
                        // A failed request still yields the same three-item shape, but here the
                        // first item is an empty List<ResourceIndex> rather than a
                        // List<ResourceMetaData>, so a reader casting that item must allow for
                        // both list types.
                        ls.Add(new List<ResourceIndex>());
                        ls.Add(0);
                        ls.Add(0);
                    }
                    taskInfos.TaskResult = ls;
                    // Clearing the raw reply, together with the non-null TaskResult check, stops
                    // later calls from converting it again.
                    threadWorker.Result = null;
                }
                // Status and error code are refreshed on every call, including calls made before
                // any reply has arrived.
                taskInfos.TaskStatus = TaskStateCode;//设置当前的任务状态
                taskInfos.ErrorCode = TaskErrorCode;//设置当前的任务的错误码
            }
            return taskInfos;
        }
    }
}
