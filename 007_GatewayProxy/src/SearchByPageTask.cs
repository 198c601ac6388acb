/*
 * Builds and runs a paged resource search from a ResourceQueryParams object. GetRequestParameter
 * reads that object from its paras argument under "queryparams" and writes a JSON body.
 * GetPostParamsTable reads it from the constructor table under the same key and adds paging, URL
 * options, an order and the filter terms. When a keyword is set, the filter terms are merged into
 * one "+field:(a OR b)" string next to a q parameter; otherwise each becomes its own properties.*
 * or general.title parameter. GetTaskInfos converts the reply once under a per-instance lock and
 * always stores a non-null three-element list.
 */
using GatewayProxy.Interface;
using GatewayProxy.PostData;
using Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Utils;
using System.Threading.Tasks;
  
namespace GatewayProxy
{
    /// <summary>
    /// Paged resource search. The request body is a JSON query built from include and exclude
    /// fields. Post parameters carry paging, URL options, the sort order and the filter terms. The result is an
    /// ArrayList of the metadata list, the total count and the returned count.
    /// </summary>
    class SearchByPageTask : TransportDataTask
    {
        /// <summary>
        /// Serialises GetTaskInfos for this instance, so a reply is converted and cleared by one
        /// caller only.
        /// </summary>
        private object lockObj = new object();

        internal SearchByPageTask(Hashtable table):base(table)
        {

        }

        public override string GetRequestParameter(Hashtable paras)
        {
            // The entry must be a ResourceQueryParams with non-null QueryFields and ExcludeFields,
            // otherwise the cast or GetQueryResourceStr throws.
            ResourceQueryParams resQueryParams = (ResourceQueryParams)(paras["queryparams"]);
            string queryStr = GetQueryResourceStr(resQueryParams);
            if (!String.IsNullOrEmpty(queryStr))
            {
                return queryStr;
            }

            return "{}";
        }

        public override Hashtable GetPostParamsTable(string str)
        {
            Hashtable temparams = base.GetPostParamsTable(str);
            // A missing or zero pagesize sends no limit.
            if (paramsTable.ContainsKey("pagesize") && !paramsTable["pagesize"].ToString().Equals("0"))
            {
                temparams.Add("limit", paramsTable["pagesize"].ToString());
            }
            if (paramsTable.ContainsKey("pageno") && !paramsTable["pageno"].ToString().Equals("0"))
            {
                // Both pageno and pagesize must be boxed ints. skip is (pageno - 1) * pagesize, so
                // pageno 3 with pagesize 20 gives 40, and a missing pagesize throws when unboxed.
                int skipnum = ((int)paramsTable["pageno"] - 1) * ((int)paramsTable["pagesize"]);
                temparams.Add("skip", skipnum.ToString());
            }
            // This reads the constructor table, not the str argument; a missing entry leaves param
            // null, and GetOrder below then throws.
            ResourceQueryParams param=(ResourceQueryParams)paramsTable["queryparams"];

            // An explicit with_url entry wins, and then no thumbsize is sent. Otherwise a true
            // WithResourceUrl sends "True" plus a thumbsize such as 120_90, built from
            // ThumbnailSize width and height.
            if (paramsTable.ContainsKey("with_url"))
            {
                temparams.Add("with_url", paramsTable["with_url"].ToString());
            }
            else if (param.WithResourceUrl)
            {
                temparams.Add("with_url", param.WithResourceUrl.ToString());
                temparams.Add("thumbsize", string.Format("{0}_{1}", param.ThumbnailSize.width, param.ThumbnailSize.height));
            }
            
            // Every getter returns string.Empty rather than null, so the checks below only test
            // for empty.
            string orderStr = this.GetOrder(param);
            String resType = this.GetType(param);            
            String bookCode = this.GetBookCode(param);
            String resTitle = this.GetResTitle(param);
            String resKeywords = this.GetResKeyWords(param);
            String grade = this.GetGrade(param);
            String subject = this.GetSubject(param);
            String publisher = this.GetPublisher(param);
            String volumn = this.GetVolumn(param);
            String unit = this.GetBookUnit(param);
            if (!String.IsNullOrEmpty(orderStr))
            {
                temparams.Add("order", orderStr);
            }

            // Without keywords, each non-empty field becomes its own post parameter: grade "7"
            // gives properties.grade=7, and a type list stays comma-separated, such as 0101,0203.
            if (String.IsNullOrEmpty(resKeywords))
            {
                if (!String.IsNullOrEmpty(resType))
                {

                    temparams.Add("properties.type", resType);
                }
                if (!String.IsNullOrEmpty(bookCode))
                {
                    temparams.Add("properties.book", bookCode);
                }
                if (!String.IsNullOrEmpty(resTitle))
                {
                    temparams.Add("general.title", resTitle);
                }
                if (!String.IsNullOrEmpty(grade))
                {
                    temparams.Add("properties.grade", grade);
                }
                if (!String.IsNullOrEmpty(subject))
                {
                    temparams.Add("properties.subject", subject);
                }
                if (!String.IsNullOrEmpty(publisher))
                {
                    temparams.Add("properties.publisher", publisher);
                }
                if (!String.IsNullOrEmpty(volumn))
                {
                    temparams.Add("properties.volumn", volumn);
                }
                if (!String.IsNullOrEmpty(unit))
                {
                    temparams.Add("properties.unit", unit);
                }
            }
            else
            {
                // With keywords, q carries them and the other fields are joined into one filters
                // string. For example, only grade "7" yields " +properties.grade:(7)" with a
                // leading space, because only the type term omits that space.
                temparams.Add("q", resKeywords);
                StringBuilder builder = new StringBuilder("");
                if (!String.IsNullOrEmpty(resType))
                {
                    builder.Append(string.Format("+properties.type:{0}", ConvertToSoloString(resType)));
                }
                if (!String.IsNullOrEmpty(bookCode))
                {
                    builder.Append(string.Format(" +properties.book:{0}", ConvertToSoloString(bookCode)));
                }
                if (!String.IsNullOrEmpty(resTitle))
                {
                    builder.Append(string.Format(" +general.title:{0}", ConvertToSoloString(resTitle)));
                }
                if (!String.IsNullOrEmpty(grade))
                {
                    builder.Append(string.Format(" +properties.grade:{0}", ConvertToSoloString(grade)));
                }
                if (!String.IsNullOrEmpty(subject))
                {
                    builder.Append(string.Format(" +properties.subject:{0}", ConvertToSoloString(subject)));
                }
                if (!String.IsNullOrEmpty(publisher))
                {
                    builder.Append(string.Format(" +properties.publisher:{0}", ConvertToSoloString(publisher)));
                }
                if (!String.IsNullOrEmpty(volumn))
                {
                    builder.Append(string.Format(" +properties.volumn:{0}", ConvertToSoloString(volumn)));
                }
                if (!String.IsNullOrEmpty(unit))
                {
                    builder.Append(string.Format(" +properties.unit:{0}", ConvertToSoloString(unit)));
                }
                // filters is added even when no field is set, as an empty string.
                temparams.Add("filters", builder.ToString());
            }



            return temparams;
        }

        #region 字段变量

        private static Dictionary<string, string> sQueryKeyMap;

        #endregion

        #region 获取查询参数
        /// <summary>
        /// Each of these getters maps a null or empty value to string.Empty.
        /// </summary>
        private string GetGrade(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Grade))
            {
                return string.Empty;
            }
            return param.Grade;
        }
        private string GetPublisher(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Publisher))
            {
                return string.Empty;
            }
            return param.Publisher;
        }
        private string GetVolumn(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Volumn))
            {
                return string.Empty;
            }
            return param.Volumn;
        }

        private string GetSubject(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Subject))
            {
                return string.Empty;
            }
            return param.Subject;
        }
        private string GetResTitle(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Title))
            {
                return string.Empty;
            }
            return param.Title;
        }
        private string GetResKeyWords(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Keyword))
            {
                return string.Empty;
            }
            return param.Keyword;
        }
        private string GetBookCode(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Book))
            {
                return string.Empty;
            }
            return param.Book;
        }
        private string GetBookUnit(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Unit))
            {
                return string.Empty;
            }
            return param.Unit;
        }
        /// <summary>
        /// Turns a comma list into a bracketed OR group: "0101,0203" becomes "(0101 OR 0203)";
        /// spaces next to commas are kept.
        /// </summary>
        private string ConvertToSoloString(string typeList)
        {
            return "("+typeList.Replace(",", " OR ")+")";
        }

        /// <summary>
        /// Merges resource types and usages through the type maps into one comma list of codes.
        /// Returns empty when both lists are null or empty, or when every code is skipped.
        /// </summary>
        private string GetType(ResourceQueryParams param)
        {
            if ((param.ResourceType == null || param.ResourceType.Count <= 0)
                && (param.Usages == null || param.Usages.Count <= 0))
            {
                return string.Empty;
            }
            List<MivetroResourceType> allResourceList = new List<MivetroResourceType>();
            if (param.ResourceType!=null)
            {
                foreach (ResourceType item in param.ResourceType)
                {
                    // The map indexers throw KeyNotFoundException for a type or usage that has no
                    // entry.
                    allResourceList.Add(ResourceTypeMap.ResourceTypesMap[item]);
                }
            }
            if (param.Usages != null)
            {
                foreach (ResourceUsage item in param.Usages)
                {
                    allResourceList.Add(ResourceTypeMap.ReourcesUsageMap[item]);
                }
            }

            // The list is never empty here, because the early return above fires only when both
            // inputs are empty. Each mapped entry is rendered by GetItemQueryString and joined
            // with commas.
            string allresourceTypeCodes = this.GetListQueryString(allResourceList);
            string[] resourceTypeCodes = allresourceTypeCodes.Split(new char[] { ',' });

            StringBuilder builder = new StringBuilder("");
            foreach (string resType in resourceTypeCodes)
            {

                string tempResType = string.Empty;
                // Codes of length one are dropped, shorter codes get one leading zero, and longer
                // ones pass through: "203" becomes "0203", "23" becomes "023", and "1" is skipped.
                if (resType.Length == 1)
                {
                    continue;
                }
                else if (resType.Length < 4)
                {
                    tempResType = resType.Insert(0, "0");
                    builder.Append(tempResType);
                }
                else
                {
                    builder.Append(resType);
                }
                builder.Append(",");
            }
            if (builder.Length == 0)
            {
                return string.Empty;
            }
            // Removes the comma appended after the last kept code.
            return builder.Remove(builder.Length - 1, 1).ToString();
        }

        private string GetOrder(ResourceQueryParams resQueryParams)
        {
            return AnalyzeOrderConditions(resQueryParams.OrderField, resQueryParams.OrderBy);
        }

        /// <summary>
        /// Builds a JSON array from the keys of the constructor table's qualification Hashtable;
        /// keys a and b give ["a","b"] in Hashtable enumeration order. Keys must be strings and
        /// values are ignored; a missing or empty table gives string.Empty.
        /// </summary>
        private string GetQualification()
        {
            Hashtable resStatusHashTable = paramsTable["qualification"] as Hashtable;
            if (resStatusHashTable == null || resStatusHashTable.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder("[");

            foreach (string status in resStatusHashTable.Keys)
            {
                builder.Append("\"");
                builder.Append(status);
                builder.Append("\",");
            }

            builder.Remove(builder.Length - 1, 1);
            builder.Append("]");

            return builder.ToString();
        }
        #endregion

        #region 将查询条件拼成查询字符串

        /// <summary>
        /// Each set field goes into a Hashtable under its query key, exclusions go under the same
        /// key with a leading "-", and the table is then serialised by GetQueryStringFromDict.
        /// </summary>
        private string GetQueryResourceStr(ResourceQueryParams paras)
        {
            Hashtable queryDict = new Hashtable();
            
            ResourceQueryFields includeFields = paras.QueryFields;
            ResourceQueryFields excludeFields = paras.ExcludeFields;
            bool includeMatchKeyword = includeFields.MatchKeyword;
            bool excludeMatchKeyword = excludeFields.MatchKeyword;

            string grade = includeFields.Grade;
            string excludeGrade = excludeFields.Grade;

            string subject = includeFields.Subject;
            string excludeSubject = excludeFields.Subject;

            string publisher = includeFields.Publisher;
            string excludePublisher = excludeFields.Publisher;

            string book = includeFields.Book;
            string excludeBook = excludeFields.Book;

            string volumn = includeFields.Volumn;
            string excludeVolumn = excludeFields.Volumn;

            string unit = includeFields.Unit;
            string excludeUnit = excludeFields.Unit;

            string course = includeFields.Course;
            string excludeCourse = excludeFields.Course;

            // Unless MatchKeyword is set, title and keyword are wrapped for substring matching, so
            // "math" becomes "*math*". The include and exclude sides each decide this on their
            // own.
            string title = includeMatchKeyword ? includeFields.Title : FormatFuzzyQueryStr(includeFields.Title);
            string excludeTitle = excludeMatchKeyword ? excludeFields.Title : FormatFuzzyQueryStr(excludeFields.Title);
            string keywords = includeMatchKeyword ? includeFields.Keyword : FormatFuzzyQueryStr(includeFields.Keyword);
            string excludeKeywords = excludeMatchKeyword ? excludeFields.Keyword : FormatFuzzyQueryStr(excludeFields.Keyword);

            string packageCode = includeFields.PackageCode;
            string excludePackageCode = excludeFields.PackageCode;

            string status = includeFields.Status;
            string excludeStatus = excludeFields.Status;

            List<ResourceUsage> usageList = includeFields.Usages;
            List<ResourceUsage> excludeUsageList = excludeFields.Usages;

            List<ResourceType> resourceTypeList = includeFields.ResourceType;
            List<ResourceType> excludeResourceTypeList = excludeFields.ResourceType;

            // String values are JSON-quoted by GetItemQueryString; the model's Book field is sent
            // under the key bookcode.
            if (grade != null && !string.IsNullOrEmpty(grade)) { queryDict.Add("grade", GetItemQueryString(grade)); }
            if (excludeGrade != null && !string.IsNullOrEmpty(excludeGrade)) { queryDict.Add("-grade", GetItemQueryString(excludeGrade)); }

            if (subject != null && !string.IsNullOrEmpty(subject)) { queryDict.Add("subject", GetItemQueryString(subject)); }
            if (excludeSubject != null && !string.IsNullOrEmpty(excludeSubject)) { queryDict.Add("-subject", GetItemQueryString(excludeSubject)); }

            if (publisher != null && !string.IsNullOrEmpty(publisher)) { queryDict.Add("publisher", GetItemQueryString(publisher)); }
            if (excludePublisher != null && !string.IsNullOrEmpty(excludePublisher)) { queryDict.Add("-publisher", GetItemQueryString(excludePublisher)); }

            if (book != null && !string.IsNullOrEmpty(book)) { queryDict.Add("bookcode", GetItemQueryString(book)); }
            if (excludeBook != null && !string.IsNullOrEmpty(excludeBook)) { queryDict.Add("-bookcode", GetItemQueryString(excludeBook)); }

            if (volumn != null && !string.IsNullOrEmpty(volumn)) { queryDict.Add("volumn", GetItemQueryString(volumn)); }
            if (excludeVolumn != null && !string.IsNullOrEmpty(excludeVolumn)) { queryDict.Add("-volumn", GetItemQueryString(excludeVolumn)); }

            if (unit != null && !string.IsNullOrEmpty(unit)) { queryDict.Add("unit", GetItemQueryString(unit)); }
            if (excludeUnit != null && !string.IsNullOrEmpty(excludeUnit)) { queryDict.Add("-unit", GetItemQueryString(excludeUnit)); }

            if (course != null && !string.IsNullOrEmpty(course)) { queryDict.Add("course", GetItemQueryString(course)); }
            if (excludeCourse != null && !string.IsNullOrEmpty(excludeCourse)) { queryDict.Add("-course", GetItemQueryString(excludeCourse)); }

            if (title != null && !string.IsNullOrEmpty(title)) { queryDict.Add("title", GetItemQueryString(title)); }
            if (excludeTitle != null && !string.IsNullOrEmpty(excludeTitle)) { queryDict.Add("-title", GetItemQueryString(excludeTitle)); }

            if (keywords != null && !string.IsNullOrEmpty(keywords)) { queryDict.Add("keywords", GetItemQueryString(keywords)); }
            if (excludeKeywords != null && !string.IsNullOrEmpty(excludeKeywords)) { queryDict.Add("-keywords", GetItemQueryString(excludeKeywords)); }

            if (packageCode != null && !string.IsNullOrEmpty(packageCode)) { queryDict.Add("packagecode", GetItemQueryString(packageCode)); }
            if (excludePackageCode != null && !string.IsNullOrEmpty(excludePackageCode)) { queryDict.Add("-packagecode", GetItemQueryString(excludePackageCode)); }

            if (status != null && !string.IsNullOrEmpty(status)) { queryDict.Add("status", GetItemQueryString(status)); }
            if (excludeStatus != null && !string.IsNullOrEmpty(excludeStatus)) { queryDict.Add("-status", GetItemQueryString(excludeStatus)); }

            // Lists are written as JSON arrays of enum values, e.g. [1,3].
            if (usageList != null && usageList.Count != 0) { queryDict.Add("usage", "[" + GetListQueryString(usageList) + "]"); }
            if (excludeUsageList != null && excludeUsageList.Count != 0) { queryDict.Add("-usage", "[" + GetListQueryString(excludeUsageList) + "]"); }

            if (resourceTypeList != null && resourceTypeList.Count != 0) { queryDict.Add("resourcetype", "[" + GetListQueryString(resourceTypeList) + "]"); }
            if (excludeResourceTypeList != null && excludeResourceTypeList.Count != 0) { queryDict.Add("-resourcetype", "[" + GetListQueryString(excludeResourceTypeList) + "]"); }

            // Hashtable enumeration does not follow insertion order, so the key order in the
            // produced JSON is not fixed.
            return GetQueryStringFromDict(queryDict);
        }

        /// <summary>
        /// Renders one value as a JSON fragment. A non-empty string is quoted and escaped, an enum
        /// gives its number through Convert.ToInt32, an int gives its digits, and anything else
        /// gives its ToString. An empty string comes out empty, and a null argument throws on
        /// ToString.
        /// </summary>
        private string GetItemQueryString<T>(T t)
        {
            string itemStr = string.Empty;
            // If is string type, need quotation
            string targetStr = t as string;
            if (!string.IsNullOrEmpty(targetStr))
            {
                itemStr = JsonConvert.ToString(targetStr);
            }
            else
            {
                // Convert enum member to its value
                Enum targetEnum = t as Enum;
                if (targetEnum != null)
                {
                    int targetEnumInt = Convert.ToInt32(targetEnum);
                    itemStr = targetEnumInt.ToString();
                }
                else
                {
                    Nullable<int> targetInt = t as Nullable<int>;
                    if (targetInt.HasValue)
                    {
                        itemStr = targetInt.Value.ToString();
                    }
                    else
                    {
                        itemStr = t.ToString();
                    }
                }
            }
            return itemStr;
        }

        /// <summary>
        /// Joins rendered items with commas, so usages with values 1 and 3 give "1,3". An empty
        /// list throws on the Remove call, which is why callers check Count first.
        /// </summary>
        private string GetListQueryString<T>(List<T> tList)
        {
            StringBuilder builder = new StringBuilder("");
            foreach (T t in tList)
            {
                // Convert enum member to its value
                builder.Append(GetItemQueryString(t));
                builder.Append(",");
            }
            builder.Remove(builder.Length - 1, 1);

            return builder.ToString();
        }

        /// <summary>
        /// Returns null when the key is absent.
        /// </summary>
        private object GetTableValue(string key, Hashtable targetTable)
        {
            if (targetTable.ContainsKey(key))
            {
                return targetTable[key];
            }
            return null;
        }

        /// <summary>
        /// Values are already JSON fragments and are inserted unquoted, and entries with empty
        /// values are skipped. An empty table gives "{}", because the comma removal is skipped when
        /// only the brace is present.
        /// </summary>
        private string GetQueryStringFromDict(Hashtable paras)
        {
            StringBuilder builder = new StringBuilder("{");
            foreach (string key in paras.Keys)
            {
                string itemValue = paras[key] as string;
                if (!string.IsNullOrEmpty(itemValue))
                {
                    builder.Append(string.Format("\"{0}\":{1}", key, itemValue));
                    builder.Append(",");
                }
            }

            int len = builder.Length;

            if (len != 1)
            {
                builder.Remove(len - 1, 1);
            }

            builder.Append("}");

            return builder.ToString();
        }

        #endregion

        #region 分析排序条件
        /// <summary>
        /// Maps the sort field to the name sent to the service, with size sent as length. The
        /// direction becomes 1 for asc and -1 for anything else. An unknown field or a missing
        /// argument gives no order. The result is indented JObject.ToString output, so title with
        /// asc gives an object holding "title": 1.
        /// </summary>
        private string AnalyzeOrderConditions(string orderField, string orderBy)
        {
            if (string.IsNullOrEmpty(orderField) || string.IsNullOrEmpty(orderBy))
            {
                return string.Empty;
            }
            string solrOrderConditionField = string.Empty;
            switch (orderField)
            {
                case "title":
                    solrOrderConditionField = "title";
                    break;
                case "author":
                    solrOrderConditionField = "author";
                    break;
                case "uploadtime":
                    solrOrderConditionField = "uploadtime";
                    break;
                case "score":
                    solrOrderConditionField = "score";
                    break;
                case "downloadcount":
                    solrOrderConditionField = "downloadcount";
                    break;
                case "viewcount":
                    solrOrderConditionField = "viewcount";
                    break;
                case "size":
                    solrOrderConditionField = "length";
                    break;
                case "bookcode":
                    solrOrderConditionField = "bookcode";
                    break;
                case "resourcetype":
                    solrOrderConditionField = "resourcetype";
                    break;
                default:
                    return string.Empty;
            }
            int sortBy = 0;
            switch (orderBy)
            {
                case "asc":
                    sortBy = 1;
                    break;
                case "desc":
                    sortBy = -1;
                    break;
                default:
                    sortBy = -1;
                    break;
            }
            JObject jo = new JObject();
            jo[solrOrderConditionField] = sortBy;
            return jo.ToString();
        }
        #endregion

        /// <summary>
        /// Null or empty input is returned unchanged, so the later emptiness checks still skip it.
        /// </summary>
        private string FormatFuzzyQueryStr(string condition)
        {
            if (!string.IsNullOrEmpty(condition))
            {
                return string.Format("*{0}*", condition);
            }
            return condition;
        }

        public override TaskInfos GetTaskInfos()
        {
            lock (lockObj)
            {
                if (threadWorker != null && taskInfos.TaskResult == null && threadWorker.Result != null)
                {

                    // result2 is never null, so once it is stored, the guard above no longer
                    // converts later replies.
                    ArrayList result2 = new ArrayList();
                    if (HttpStatusCode.OK == threadWorker.Result.StatusCode)
                    {
                        int totalNumber = 0;
                        int returnedNumber = 0;
                        List<ResourceMetaData> resourceMetaData = UADHelper.GetEffectiveResourceMetaByPage(threadWorker.Result.ResultStr, out totalNumber, out returnedNumber);
                        // An empty page forces both counts to 0, whatever total the helper
                        // reported.
                        if (resourceMetaData.Count == 0)
                        {
                            result2.Add(resourceMetaData);
                            result2.Add(0);
                            result2.Add(0);
                        }
                        else
                        {
                            result2.Add(resourceMetaData);
                            result2.Add(totalNumber);
                            result2.Add(returnedNumber);
                        }
                    }
                    else
                    {
                        // A failed request yields an empty List<ResourceIndex>, while success
                        // yields a List<ResourceMetaData>, so readers of element 0 must accept
                        // both types.
                        result2.Add(new List<ResourceIndex>());
                        result2.Add(0);
                        result2.Add(0);
                    }

                    taskInfos.TaskResult = result2;
                    threadWorker.Result = null;
                }

                taskInfos.TaskStatus = base.TaskStateCode;
                taskInfos.ErrorCode = base.TaskErrorCode;
            }
            return taskInfos;
        }
    }
}
