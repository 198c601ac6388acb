/*
 * Builds the SQLite statements for the resource index: fixed statements for the Resources,
 * ResourceKeywords and ResourceTree tables, plus two builders that assemble filtered, ordered
 * SELECTs from query parameters. Constants with {0}/{1} holes are filled by string.Format, and the
 * caller first passes text values through ReplaceQuotes. Constants with @Name markers are run with
 * bound parameters instead. The builders append one And clause for each filter that is supplied.
 * They quote text with ReplaceQuotes, turn enum lists into comma-separated integers through the
 * two static converters, and finish with a fixed Order By. Every member is const or static, so the
 * class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Model;

namespace ResourcesUpgrade
{
    /// <summary>
    /// 资源数据库访问类，包含所有SQL、SQL转换和替换方法。
    /// </summary>
    public class LocalResourceDb
    {
        ////////////////////////////////////////////////////////////////////////////
        // 这里所有的SQL语句命名规则按照数据库方法名来定。
        ////////////////////////////////////////////////////////////////////////////
        #region SQLite

        /// <summary>
        /// 按校本获取包列表.
        /// </summary>
        public const string QUERY_PACKAGES = "Select * From Resources Where [Category]='{0}' and [ResourceType] = '{1}'";

        /// <summary>
        /// 更新资源
        /// </summary>
        public const string UPDATE_RESOURCE = @"Update Resources Set 
                [Usage] = @Usage,
                [ResourceFile] = @ResourceFile,
                [Checksum] = @Checksum
              Where [ID] = @ID And [Category] = @Category";

        public const string UPDATE_RESOURCE_Keyword = @"Update ResourceKeywords Set 
                [Keyword] = @Keyword
              Where [ID] = @ID";

        /// <summary>
        /// Has the same text as UPDATE_RESOURCE: one row is matched by ID and Category, and its
        /// usage, file path and checksum are set from bound parameters.
        /// </summary>
        public const string UPDATE_PACK_RESOURCE = @"Update Resources Set
                [Usage] = @Usage,
                [ResourceFile] = @ResourceFile,
                [Checksum] = @Checksum
              Where [ID] = @ID And [Category] = @Category";
        /// <summary>
        /// 查询表是否存在
        /// </summary>
        public const string IS_TABLE_EXISTS = "Select Count(*) 'IsExists' From sqlite_master Where type='table' And [Name] = '{0}'";

        /// <summary>
        /// 获取单个资源
        /// </summary>
        public const string QUERY_RESOURCE = "Select * From Resources Where [ID]='{0}' And [Category]='{1}'";

        /// <summary>
        /// 统计某类资源总数
        /// </summary>
        public const string QUERY_RESOURCE_ByCategory = "Select count([ID]) From Resources Where [Category]='{0}'";

        /// <summary>
        /// 添加资源
        /// </summary>
        public const string ADD_RESOURCE = @"Insert Into Resources (
                [ID],
                [Code],
                [PackageCode],
                [Version],
                [CreateTime],
                [LastModified],
                [ResourceType],
                [Category],
                [Usage],
                [Title],
                [Keywords],
                [Author],
                [Grade],
                [Subject],
                [Volumn],
                [Publisher],
                [Book],
                [Unit],
                [Course],
                [Size],
                [Description],
                [ResourceFile],
                [Checksum]) 
              Values (
                @ID,
                @Code,
                @PackageCode,
                @Version,
                @CreateTime,
                @LastModified,
                @ResourceType,
                @Category,
                @Usage,
                @Title,
                @Keywords,
                @Author,
                @Grade,
                @Subject,
                @Volumn,
                @Publisher,
                @Book,
                @Unit,
                @Course,
                @Size,
                @Description,
                @ResourceFile,
                @Checksum)";

        /// <summary>
        /// 删除资源
        /// </summary>
        public const string DELETE_RESOURCE = "Delete From Resources Where [ID]='{0}' And [Category]='{1}'";

        /// <summary>
        /// Removes every resource row of one package within one category, except rows whose
        /// ResourceType equals 8; both holes sit inside quotes, so the caller must escape them with
        /// ReplaceQuotes.
        /// </summary>
        public const string DELETE_RESOURCE_CARD = "Delete From Resources Where [PackageCode]='{0}' And [Category]='{1}' And [ResourceType] <> 8";
        /// <summary>
        /// 删除资源关键词
        /// </summary>
        public const string DELETE_RESOURCE_KEYWORDS = "Delete From ResourceKeywords Where ID='{0}' And [Category]='{1}'";

        /// <summary>
        /// 添加资源关键词
        /// </summary>
        public const string ADD_RESOURCE_KEYWORDS = @"Insert Into ResourceKeywords (
                [ID],
                [Keyword],
                [Category]) 
              Values (
                @ID,
                @Keyword,
                @Category)";


        /// <summary>
        /// 获取所有教搜教材资源统计
        /// </summary>
        public const string QUERY_ALLBOOKS_RESOURCE_STAT = "Select Book, Count(ID) As ResCount From Resources Where Book <> '' And Category <> '128' Group By Book";

        /// <summary>
        /// 获取指定教材的资源统计
        /// </summary>
        public const string QUERY_BOOK_RESOURCE_STAT = "Select Book, Unit, Course, Count(ID) As ResCount From Resources Where Book = '{0}' Group By Book, Unit, Course Order By Book, Unit, Course";


        /// <summary>
        /// 教材
        /// </summary>
        public const string QUERY_RESOURCE_BOOKLIST = "Select Book From Resources Where [Category]='{0}' Group By Book";

        /// <summary>
        /// 资源树
        /// </summary>
        public const string QUERY_RESOURCE_TREE = "Select * From ResourceTree Where Name='{0}'";

        /// <summary>
        /// 删除资源树
        /// </summary>
        public const string DELETE_RESOURCE_TREE = "Delete From ResourceTree Where [Name]='{0}'";

        /// <summary>
        /// 添加资源树
        /// </summary>
        public const string ADD_RESOURCE_TREE = @"Insert Into ResourceTree (
                [Name],
                [Data]) 
              Values (
                @Name,
                @Data)";

        /// <summary>
        /// 修改资源树
        /// </summary>
        public const string UPDATE_RESOURCE_TREE = @"Update ResourceTree Set 
                [Data] = @Data 
              Where [Name] = @Name";
        #endregion

        #region SQL替换字符串
        /// <summary>
        /// Used by List.ConvertAll in GetResourceQueryString to turn an enum list into its integer
        /// values, which string.Join then renders as an SQL IN list, e.g. values 2 and 5 become the
        /// text 2,5.
        /// </summary>
        static System.Converter<ResourceType, int> ResourceTypeCorvertInt = delegate(ResourceType type)
        {
            return (int)type;
        };
        /// <summary>
        /// Same conversion for usage lists, feeding the r.[Usage] In (...) clause.
        /// </summary>
        static System.Converter<ResourceUsage, int> ResourceUsateCorvertInt = delegate(ResourceUsage type)
        {
            return (int)type;
        };
        /// <summary>
        /// 合成资源查询SQL语句。
        /// </summary>
        /// <param name="category">库ID。</param>
        /// <param name="queryParams">查询条件。</param>
        /// <param name="page">分页，不设置则取全部记录。</param>
        /// <param name="pageSize">分页大小。</param>
        /// <returns>查询SQL。</returns>
        public static string GetResourceQueryString(ResourceCategory category, ResourceQueryParams queryParams, int page = -1, int pageSize = 20)
        {
            // The join on ResourceKeywords keeps only resources that have at least one keyword
            // row. A resource with several keyword rows would come back once per row, and DISTINCT
            // collapses those back to one. Each filter below appends its own clause starting with
            // And, so only the closing Order By and Limit have to stay last.
            StringBuilder buffSQL = new StringBuilder("Select DISTINCT r.ID,r.Code,r.PackageCode,r.Version,r.CreateTime,r.LastModified,r.ResourceType,r.Category,r.Usage,r.Title,r.Keywords,r.Author,r.Grade,r.Subject,r.Volumn,r.Publisher,r.Book,r.Unit,r.Course,r.Size,r.Description,r.ResourceFile,r.Checksum From Resources As r, ResourceKeywords As k Where k.ID=r.ID ");
            // Undefined turns the category filter off; otherwise the enum's integer is compared as
            // quoted text, the same form the proxy binds for @Category.
            if (category != ResourceCategory.Undefined)
            {
                buffSQL.Append(" And r.[Category]='" + (int)category + "'");
            }
            // An include list wins: when ResourceType has entries, ExcludeFields.ResourceType is
            // ignored. ExcludeFields itself is read without a null check whenever the include list
            // is null or empty, so it must be set.
            if (queryParams.ResourceType != null && queryParams.ResourceType.Count > 0)
            {
                List<int> list = queryParams.ResourceType.ConvertAll<int>(ResourceTypeCorvertInt);
                string str = string.Join<int>(",", list);
                buffSQL.Append(" And r.[ResourceType] In (" + str + ")");
            }
            else if (queryParams.ExcludeFields.ResourceType != null && queryParams.ExcludeFields.ResourceType.Count > 0)
            {
                List<int> list = queryParams.ExcludeFields.ResourceType.ConvertAll<int>(ResourceTypeCorvertInt);
                string str = string.Join<int>(",", list);
                buffSQL.Append(" And r.[ResourceType] Not In (" + str + ")");
            }

            // The usage filter is independent of the type filter; a null or empty list means any
            // usage is accepted.
            if (queryParams.Usages != null && queryParams.Usages.Count > 0)
            {
                List<int> list = queryParams.Usages.ConvertAll<int>(ResourceUsateCorvertInt);
                string str = string.Join<int>(",", list);
                buffSQL.Append(" And r.[Usage] In (" + str + ")");
            }

            // Each exclusion adds a <> test; a row whose column is NULL also fails <> in SQL and
            // is dropped along with the matching ones.
            if (!string.IsNullOrEmpty(queryParams.ExcludeFields.Book))
            {
                buffSQL.Append(" And r.[Book] <> '" + ReplaceQuotes(queryParams.ExcludeFields.Book) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.ExcludeFields.Unit))
            {
                buffSQL.Append(" And r.[Unit] <> '" + ReplaceQuotes(queryParams.ExcludeFields.Unit) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.ExcludeFields.Course))
            {
                buffSQL.Append(" And r.[Course] <> '" + ReplaceQuotes(queryParams.ExcludeFields.Course) + "'");
            }

            // User is compared with the Author column for equality.
            if (!string.IsNullOrEmpty(queryParams.User))
            {
                buffSQL.Append(" And r.[Author]='" + LocalResourceDb.ReplaceQuotes(queryParams.User) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.PackageCode))
            {
                buffSQL.Append(" And r.[PackageCode]='" + ReplaceQuotes(queryParams.PackageCode) + "'");
            }


            // Each remaining text filter is an equality test added only for a non-empty value;
            // ReplaceQuotes turns O'Neil into O''Neil inside the literal.
            if (!string.IsNullOrEmpty(queryParams.Grade))
            {
                buffSQL.Append(" And r.[Grade]='" + ReplaceQuotes(queryParams.Grade) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Subject))
            {
                buffSQL.Append(" And r.[Subject]='" + LocalResourceDb.ReplaceQuotes(queryParams.Subject) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Volumn))
            {
                buffSQL.Append(" And r.[Volumn]='" + ReplaceQuotes(queryParams.Volumn) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Publisher))
            {
                buffSQL.Append(" And r.[Publisher]='" + ReplaceQuotes(queryParams.Publisher) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Book))
            {
                buffSQL.Append(" And r.[Book]='" + ReplaceQuotes(queryParams.Book) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Unit))
            {
                buffSQL.Append(" And r.[Unit]='" + LocalResourceDb.ReplaceQuotes(queryParams.Unit) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Course))
            {
                buffSQL.Append(" And r.[Course]='" + LocalResourceDb.ReplaceQuotes(queryParams.Course) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Title))
            {
                // MatchKeyword selects plain equality; otherwise the title is searched as a
                // substring.
                if (queryParams.MatchKeyword)
                {
                    buffSQL.Append(" And r.[Title]='" + LocalResourceDb.ReplaceQuotes(queryParams.Title) + "'");
                }
                else
                {
                    // 搜索标题的内容需要屏蔽通配符.
                    string tmpTitle = category == ResourceCategory.Audio
                        ? ReplaceQuotes(queryParams.Title)
                        : ReplaceQuotes(queryParams.Title).Replace("_", "/_").Replace("%", "/%");
                    // Outside the Audio category, _ and % get a / prefix and the Escape clause
                    // makes them literal, e.g. the title 50%_off becomes Like '%50/%/_off%' Escape
                    // '/'. For Audio the wildcards stay active and no Escape clause is added.
                    buffSQL.Append(" And r.[Title] Like '%" + tmpTitle + "%'" + (category == ResourceCategory.Audio ? "" : " Escape '/'"));
                }
            }
            // The keyword filter tests the joined keyword row or the title, so a resource matches
            // when either one does.
            if (!string.IsNullOrEmpty(queryParams.Keyword))
            {
                if (queryParams.MatchKeyword)
                {
                    // Exact mode compares both columns with the same quote-escaped keyword.
                    buffSQL.Append(" And (k.[Keyword] = '" + ReplaceQuotes(queryParams.Keyword) + "' Or r.[Title] = '" + ReplaceQuotes(queryParams.Keyword) + "')");
                }
                else
                {
                    // The escaped keyword is written back into queryParams.Keyword, so the
                    // caller's object holds the escaped form afterwards, and building a query
                    // again from it escapes that text a second time.
                    queryParams.Keyword = ReplaceQuotes(queryParams.Keyword).Replace("_", "/_").Replace("%", "/%");
                    buffSQL.Append(" And (k.[Keyword] Like '%" + queryParams.Keyword + "%' Escape '/' Or r.[Title] Like '%" + queryParams.Keyword + "%' Escape '/')");
                }
            }
            // 添加排序.
            buffSQL.Append(" Order By Grade, Subject, Volumn, Publisher, Book, Unit, Course, LastModified Desc");
            // Paging applies only from page 1 up; the default -1 returns every row. Page 3 with
            // pageSize 20 gives Limit 20 Offset 40, and the long cast keeps (page - 1) * pageSize
            // from overflowing int.
            if (page > 0)
            {
                buffSQL.Append(" Limit " + pageSize + " Offset " + ((long)(page - 1) * pageSize));
            }
            return buffSQL.ToString();
        }

        /// <summary>
        /// 获取资源查询.
        /// </summary>
        public static string GetResourceQueryStringEx(Dictionary<string, string[]> queryConditions, ResourceCategory category)
        {
            // Unlike GetResourceQueryString, this query does not join ResourceKeywords, so
            // resources without keywords are included; Where 1=1 lets every optional condition
            // begin with And.
            StringBuilder buffSQL = new StringBuilder("Select r.ID,r.Code,r.PackageCode,r.Version,r.CreateTime,"
                + "r.LastModified,r.ResourceType,r.Category,r.Usage,r.Title,r.Keywords,r.Author,r.Grade,"
                + "r.Subject,r.Volumn,r.Publisher,r.Book,r.Unit,r.Course,r.Size,r.Description,r.ResourceFile,"
                + "r.Checksum From Resources As r Where 1=1 ");
            if (category != ResourceCategory.Undefined)
            {
                buffSQL.Append(" And r.[Category]='" + (int)category + "'");
            }
            // Each key present adds an IN list of its values, so the array G1, G2 under Grade
            // gives r.[Grade] In ('G1','G2'). Only the Grade, Subject, Volumn, Publisher and Book
            // keys are read, and any other key is ignored.
            if (queryConditions.ContainsKey("Grade"))
            {
                buffSQL.Append(" And r.[Grade] In (");
                FillMultipleConditionsString(buffSQL, queryConditions["Grade"], true);
                buffSQL.Append(")");
            }
            if (queryConditions.ContainsKey("Subject"))
            {
                buffSQL.Append(" And r.[Subject] In (");
                FillMultipleConditionsString(buffSQL, queryConditions["Subject"], true);
                buffSQL.Append(")");
            }
            if (queryConditions.ContainsKey("Volumn"))
            {
                buffSQL.Append(" And r.[Volumn] In (");
                FillMultipleConditionsString(buffSQL, queryConditions["Volumn"], true);
                buffSQL.Append(")");
            }
            if (queryConditions.ContainsKey("Publisher"))
            {
                buffSQL.Append(" And r.[Publisher] In (");
                FillMultipleConditionsString(buffSQL, queryConditions["Publisher"], true);
                buffSQL.Append(")");
            }
            if (queryConditions.ContainsKey("Book"))
            {
                buffSQL.Append(" And r.[Book] In (");
                FillMultipleConditionsString(buffSQL, queryConditions["Book"], true);
                buffSQL.Append(")");
            }
            // 添加排序.
            buffSQL.Append(" Order By Grade, Subject, Volumn, Publisher, Book, Unit, Course, LastModified Desc");
            return buffSQL.ToString();
        }

        /// <summary>
        /// 替换字符串中的单引号。该方法为避免SQL注入攻击的最简便方法。
        /// </summary>
        /// <param name="s">需要替换的字符串。</param>
        /// <returns>替换完毕后的字符串。</returns>
        public static string ReplaceQuotes(string s)
        {
            // Doubles each single quote, which is how SQLite writes a quote inside a '...'
            // literal, so It's becomes It''s. The method leaves _ and % untouched, and a null
            // argument throws NullReferenceException, which is why callers pass id ??
            // string.Empty.
            return s.Replace("'", "''");
        }

        /// <summary>
        /// 使用可变参数用于拼装SQL语句，其中字符串将替换引号。
        /// </summary>
        /// <param name="sql">待拼装SQL。</param>
        /// <param name="paramsArray">变化的参数，仅字符串会被处理（替换单引号）。</param>
        /// <returns>拼装完毕后的SQL语句。</returns>
        /// <example>下面的语句将正确拼装SQL。
        /// <code>
        /// string s = "u'''''''''r";
        /// string sql = FormatSafeSQL("Select * From tb_User Where [ID] = {0} And [Name] = {1}", 1, s);
        /// </code>
        /// </example>
        /// <seealso cref="ReplaceQuotes"/>
        private static string FormatSafeSQL(string sql, params Object[] paramsArray)
        {
            // String entries of paramsArray are overwritten in place, so an array the caller
            // passes directly is changed. Nulls, empty strings and non-strings reach string.Format
            // unchanged.
            for (int i = 0, count = paramsArray.Length; i < count; i++)
            {
                if (paramsArray[i] != null)
                {
                    string tmp = paramsArray[i] as string;
                    if (!string.IsNullOrEmpty(tmp))
                    {
                        paramsArray[i] = ReplaceQuotes(tmp);
                    }
                }
            }
            // No quotes are added around values; the format string must supply them around text
            // holes.
            return string.Format(sql, paramsArray);
        }

        /// <summary>
        /// Writes a comma-separated list without the parentheses, which the caller appends around
        /// it.
        /// </summary>
        private static void FillMultipleConditionsString(StringBuilder sb, string[] conditions, bool quoteKeyword)
        {
            // firstChar suppresses the comma before the first item, so A, B gives A,B and never a
            // leading comma.
            bool firstChar = true;
            foreach (string cond in conditions)
            {
                if (firstChar)
                {
                    firstChar = false;
                }
                else
                {
                    sb.Append(',');
                }
                // With quoteKeyword each value is escaped and wrapped in single quotes, and a null
                // entry becomes ''. Without it, values are appended raw.
                if (quoteKeyword)
                {
                    sb.Append('\'');
                }
                sb.Append(quoteKeyword && cond != null ? ReplaceQuotes(cond) : cond);
                if (quoteKeyword)
                {
                    sb.Append('\'');
                }
            }
        }
        #endregion
    }
}
