/*
 * Builds a paged batch-list resource search request and unpacks the paged reply.
 * GetPostParamsTable adds fixed method, version and format fields, paging as limit and skip, an
 * optional thumbnail size, an order object and the search conditions. When a keyword is given it
 * goes into "q" and the other conditions become Solr-style clauses in "filters"; otherwise each
 * condition is its own post field. GetRequestParameter separately writes the include and "-"
 * exclude fields of ResourceQueryParams as a JSON object, and GetTaskInfos, under a per-instance
 * lock, converts the reply once into a three-item ArrayList of list, total and page size.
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
using Newtonsoft.Json.Linq;



namespace GatewayProxy
{
    class YunSearchByPageTask : TransportDataTask
    {
        /// <summary>
        /// Per-instance lock that serializes GetTaskInfos, so a reply is converted once and never
        /// read half-built.
        /// </summary>
        private object lockObj = new object();
        internal YunSearchByPageTask(Hashtable table)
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
            // Must hold a ResourceQueryParams. A missing key gives null, which GetQueryResourceStr
            // then dereferences; a value of another type makes this cast throw.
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
            // Adds keys to the base table. None of them may already be present, because
            // Hashtable.Add throws on a duplicate.
            Hashtable table = base.GetPostParamsTable(str);
            // These three selector fields are sent unchanged with every request from this task.
            table.Add("method", "res.resource.batch.list");
            table.Add("version", "1.0");
            table.Add("format", "json");

            // The page size is compared as text, so a stored 0 means no limit field is sent.
            if (paramsTable.ContainsKey("pagesize") && !paramsTable["pagesize"].ToString().Equals("0"))//每页返回的结果
            {
                table.Add("limit", paramsTable["pagesize"].ToString());
            }

            if (paramsTable.ContainsKey("pageno") && !paramsTable["pageno"].ToString().Equals("0"))//返回第几页
            {
                // skip is the number of results before the requested page: pageno 3 with pagesize
                // 20 gives (3 - 1) * 20 = 40. Both entries are unboxed as int, so they must be
                // stored as int, and pagesize must be present whenever pageno is non-zero, because
                // unboxing a missing value throws.
                int num = ((int)paramsTable["pageno"] - 1) * (int)paramsTable["pagesize"];
                table.Add("skip", num.ToString());
            }

            //获取缩略图 
            ResourceQueryParams queryParams = (ResourceQueryParams)paramsTable["queryparams"];
            // Width and height are joined with an underscore, so 120 and 90 give "120_90". Without
            // WithResourceUrl no thumbsize field is sent.
            if (queryParams.WithResourceUrl)
            {
                table.Add("thumbsize", string.Format("{0}_{1}", queryParams.ThumbnailSize.width, queryParams.ThumbnailSize.height));
            }

            //查询条件【资源类型，书编码，标题，关键字】
            string order = GetOrder(queryParams);
            // Unlike GetRequestParameter, these conditions come from the top-level
            // ResourceQueryParams properties, not from QueryFields. Each getter turns null into an
            // empty string.
            string type = GetType(queryParams);
            string bookCode = GetBookCode(queryParams);
            string title = GetResTitle(queryParams);
            string keywords = GetResKeyWords(queryParams);

            //年级，学科，出版商，册次，单元
            string grade = GetGrade(queryParams);
            string subject = GetSubject(queryParams);
            string publisher = GetPublisher(queryParams);
            string volumn = GetVolumn(queryParams);
            string bookUnit = GetBookUnit(queryParams);
            // The order value is the JSON text built by AnalyzeOrderConditions; a title sort in
            // ascending order gives an object with "title" set to 1.
            if (!string.IsNullOrEmpty(order))//排序
            {
                table.Add("order", order);
            }

            //资源桥接中不能添加关键字查询条件
            if (string.IsNullOrEmpty(keywords))
            {
                // Without a keyword each condition is its own plain field, and a multi-value type
                // stays a comma list such as "0123,0456".
                if (!string.IsNullOrEmpty(type))//资源类型，普通参数添加
                {
                    table.Add("type", type);
                }
                if (!string.IsNullOrEmpty(bookCode))//书编码
                {
                    table.Add("book", bookCode);
                }

                if (!string.IsNullOrEmpty(title))//资源标题
                {
                    table.Add("title", title);
                }
                if (!string.IsNullOrEmpty(grade))//年级
                {
                    table.Add("grade", grade);
                }
                if (!string.IsNullOrEmpty(subject))//学科
                {
                    table.Add("subject", subject);
                }
                if (!string.IsNullOrEmpty(publisher))//出版商
                {
                    table.Add("publisher", publisher);
                }
                if (!string.IsNullOrEmpty(volumn))//册次
                {
                    table.Add("volumn", volumn);
                }
                if (!string.IsNullOrEmpty(bookUnit))//单元
                {
                    table.Add("unit", bookUnit);
                }
            }
            else//资源桥接中可以添加关键字查询条件
            {
                // With a keyword the same conditions become required clauses. Type "0123,0456" and
                // book "B1" give "+properties.type:(0123 OR 0456) +properties.book:(B1)". Title is
                // matched on general.title and the other conditions on properties fields.
                table.Add("q", keywords);
                StringBuilder sb = new StringBuilder("");
                if (!string.IsNullOrEmpty(type))//资源类型，添加到Filters条件查询中
                {
                    sb.Append(string.Format("+properties.type:{0}", ConvertToSoloString(type)));
                }
                if (!string.IsNullOrEmpty(bookCode))//书编码
                {
                    sb.Append(string.Format(" +properties.book:{0}", ConvertToSoloString(bookCode)));
                }
                if (!string.IsNullOrEmpty(title))//资源标题
                {
                    sb.Append(string.Format(" +general.title:{0}", ConvertToSoloString(title)));
                }
                if (!string.IsNullOrEmpty(grade))//年级
                {
                    sb.Append(string.Format(" +properties.grade:{0}", ConvertToSoloString(grade)));
                }
                if (!string.IsNullOrEmpty(subject))//学科
                {
                    sb.Append(string.Format(" +properties.subject:{0}", ConvertToSoloString(subject)));
                }
                if (!string.IsNullOrEmpty(publisher))//出版商
                {
                    sb.Append(string.Format(" +properties.publisher:{0}", ConvertToSoloString(publisher)));
                }
                if (!string.IsNullOrEmpty(volumn))//册次
                {
                    sb.Append(string.Format(" +properties.volumn:{0}", ConvertToSoloString(volumn)));
                }
                if (!string.IsNullOrEmpty(bookUnit))//单元
                {
                    sb.Append(string.Format(" +properties.unit:{0}", ConvertToSoloString(bookUnit)));
                }
                // The filters field is added even when no condition is set; it is then an empty
                // string.
                table.Add("filters", sb.ToString());
            }
            return table;
        }

        /// <summary>
        /// 获取年级
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetGrade(ResourceQueryParams param)
        {
            // Like the other single-field getters below, returns string.Empty for null, so callers
            // need only one IsNullOrEmpty test.
            if (string.IsNullOrEmpty(param.Grade))
            {
                return string.Empty;
            }
            return param.Grade;
        }

        /// <summary>
        /// 获取出版商
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetPublisher(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Publisher))
            {
                return string.Empty;
            }
            return param.Publisher;
        }

        /// <summary>
        /// 获取册次
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetVolumn(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Volumn))
            {
                return string.Empty;
            }
            return param.Volumn;
        }

        /// <summary>
        /// 获取学科
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetSubject(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Subject))
            {
                return string.Empty;
            }
            return param.Subject;
        }


        /// <summary>
        /// 获取资源标题
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetResTitle(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Title))
            {
                return string.Empty;
            }
            return param.Title;
        }

        /// <summary>
        /// 获取资源关键字
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetResKeyWords(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Keyword))
            {
                return string.Empty;
            }
            return param.Keyword;
        }

        /// <summary>
        /// 获取书编码
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetBookCode(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Book))
            {
                return string.Empty;
            }
            return param.Book;
        }
        /// <summary>
        /// 获取单元
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetBookUnit(ResourceQueryParams param)
        {
            if (string.IsNullOrEmpty(param.Unit))
            {
                return string.Empty;
            }
            return param.Unit;
        }

        /// <summary>
        /// 将允许类型，转换为适合solr使用的类型字段
        /// </summary>
        /// <param name="typeList"></param>
        /// <returns></returns>
        private string ConvertToSoloString(string typeList)
        {
            // Turns a comma list into one OR group: "0123,0456" becomes "(0123 OR 0456)" and a
            // single value "B1" becomes "(B1)". A null argument would throw here, so callers pass
            // only non-empty strings.
            return "(" + typeList.Replace(",", " OR ") + ")";
        }

        /// <summary>
        /// 根据资源对象类型获取桥接使用的int值
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetType(ResourceQueryParams param)
        {
            // Returning early when both lists are empty keeps tList non-empty for
            // GetListQueryString.
            if ((param.ResourceType == null || param.ResourceType.Count <= 0)
            &&
            (param.Usages == null || param.Usages.Count <= 0))
            {
                return string.Empty;
            }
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
            string type0String = GetListQueryString(tList);//不带前置的0素材类型
            string[] strArray = type0String.Split(new char[] { ',' });
            StringBuilder typeString = new StringBuilder("");
            foreach (string str in strArray)
            {
                string typeStr = string.Empty;
                // One-character codes are dropped and the rest get a single leading zero if
                // shorter than four characters. Codes 3, 45 and 1200 arrive as "3,45,1200": "3" is
                // skipped, "45" becomes "045", "1200" stays, and the result is "045,1200".
                if (str.Length != 1)//跳过素材类型
                {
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

            }
            // If every code was one character long nothing is left, so no type condition is
            // produced; without this check Remove would get index -1.
            if (typeString.Length == 0)
            {
                return string.Empty;
            }
            return typeString.Remove(typeString.Length - 1, 1).ToString();//筛选素材类型
        }

        /// <summary>
        /// 获取排序类型
        /// </summary>
        /// <param name="resQueryParams"></param>
        /// <returns></returns>
        private string GetOrder(ResourceQueryParams resQueryParams)
        {
            // Sorting needs both OrderField and OrderBy. If either is missing the result is an
            // empty string and no order field is posted.
            string order = AnalyzeOrderConditions(resQueryParams.OrderField, resQueryParams.OrderBy);
            return order;
        }


        /// <summary>
        /// 获取检索资源中要求检索的权限
        /// </summary>
        /// <returns></returns>
        private string GetQualification()
        {

            // The as cast yields null for a missing entry or a value that is not a Hashtable. Both
            // cases, like an empty table, return string.Empty.
            Hashtable quaTable = paramsTable["qualification"] as Hashtable;
            if (quaTable == null || quaTable.Count == 0)
            {
                return string.Empty;
            }
            // Only the keys are used, written as a JSON string array in Hashtable enumeration
            // order; keys a and b give ["a","b"], and the values are ignored.
            StringBuilder sb = new StringBuilder("[");
            foreach (string key in quaTable.Keys)
            {
                sb.Append("\"");
                sb.Append(key);
                sb.Append("\",");
            }
            sb.Remove(sb.Length - 1, 1);
            sb.Append("]");
            return sb.ToString();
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
            // Their values become keys without and with a "-" prefix.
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
            // Each side has its own MatchKeyword flag: a title "math" is sent as "*math*" when the
            // flag is false and unchanged when it is true. Null and empty values pass through and
            // are skipped later.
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

            if (queryUsages != null && queryUsages.Count != 0)
            {
                // List conditions are written as JSON arrays of raw enum numbers, with no
                // ResourceTypeMap lookup and no padding as in GetType; usages 1 and 4 give
                // "[1,4]".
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
        /// 获取元素条件字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        private string GetItemQueryString<T>(T t)
        {
            // Returns a fragment ready to drop into JSON. A non-empty string becomes a quoted,
            // escaped literal (a"b becomes "a\"b"), an enum becomes its integer value, a nullable
            // int becomes its value, and anything else its ToString text. An empty string falls
            // through to ToString and gives an empty result.
            string strValue = string.Empty;
            // 如果值对象是字符串，则加双引号
            string valueString = t as string;
            if (!string.IsNullOrEmpty(valueString))
            {
                strValue = JsonConvert.ToString(valueString);
            }
            else if ((t as Enum) != null)
            {
                int eNum = Convert.ToInt32(t);
                strValue = eNum.ToString();
            }
            else if (t is int?)
            {
                strValue = ((int?)(object)t).Value.ToString();
            }
            else
            {
                strValue = t.ToString();
            }
            return strValue;
        }

        /// <summary>
        /// 获取指定集合的查询字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tList"></param>
        /// <returns></returns>
        private string GetListQueryString<T>(List<T> tList)
        {
            // Joins the formatted items with commas. The list must not be empty: with no items
            // Remove would get index -1 and throw, so every caller checks the count first.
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
        /// 根据key从目标表格中获取值对象
        /// </summary>
        /// <param name="key"></param>
        /// <param name="targetTable"></param>
        /// <returns></returns>
        private object GetTableValue(string key, Hashtable targetTable)
        {
            // Returns null for a missing key, so callers cannot tell a stored null from an absent
            // key.
            if (targetTable.ContainsKey(key))
            {
                return targetTable[key];
            }
            return null;
        }

        /// <summary>
        /// 根据字典获取查询字符串
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        private string GetQueryStringFromDict(Hashtable paras)
        {
            // Values are written exactly as stored, so each must already be a valid JSON fragment.
            // Key order follows Hashtable enumeration and can vary: grade "\"3\"" and -usage
            // "[1,4]" give {"grade":"3","-usage":[1,4]} in either order.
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
        /// Maps a client sort field to the field name the search service expects, and the direction
        /// to 1 or -1. Any field not listed returns an empty string, so no order is sent. Only
        /// "size" is renamed, to "length"; every other accepted name passes through unchanged.
        /// </summary>
        private string AnalyzeOrderConditions(string orderField, string orderBy)
        {
            if (string.IsNullOrEmpty(orderField) || string.IsNullOrEmpty(orderBy))
            {
                return string.Empty;
            }

            string yunField = string.Empty;
            switch (orderField)
            {
                case "title":       // 按标题
                    yunField = "title";
                    break;

                case "author":      // 按作者
                    yunField = "author";
                    break;

                case "uploadtime":  // 按上传时间
                    yunField = "uploadtime";
                    break;

                case "score":       // 按分数
                    yunField = "score";
                    break;

                case "downloadcount":   // 按下载次数
                    yunField = "downloadcount";
                    break;

                case "viewcount":   // 按点击次数
                    yunField = "viewcount";
                    break;

                case "size":        // 按资源长度
                    yunField = "length";
                    break;

                case "bookcode":        // 按书编码
                    yunField = "bookcode";
                    break;

                case "resourcetype":    // 按资源类型
                    yunField = "resourcetype";
                    break;

                default:
                    return string.Empty;
            }

            int orderByInt = 0;
            switch (orderBy)
            {
                case "asc":
                    orderByInt = 1;
                    break;

                case "desc":
                    orderByInt = -1;
                    break;

                // Any direction other than "asc", including a misspelled one, sorts descending.
                default:
                    orderByInt = -1;
                    break;
            }

            // JObject.ToString() writes indented JSON, so "uploadtime" with "desc" gives a
            // multi-line object holding "uploadtime": -1.
            JObject obj = new JObject();
            obj[yunField] = orderByInt;
            return obj.ToString();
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
                        List<ResourceMetaData> data = UADHelper.GetEffectiveResourceMetaByPageFromYun(threadWorker.Result.ResultStr, out total, out pageSize);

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
                        // A failed request keeps the three-item shape, but the first item is an
                        // empty List<ResourceIndex> instead of a List<ResourceMetaData>, so a
                        // reader casting that item must allow for both types.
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
