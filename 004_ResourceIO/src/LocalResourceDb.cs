/*
 * Builds the SQL text for a SQLite store of resources, their keyword rows and named tree data. The
 * constants are templates of two kinds: {0}/{1} placeholders filled by string.Format after quotes
 * are doubled, as FormatSafeSQL does, and @-named parameters bound by whoever runs them.
 * GetResourceQueryString and GetResourceQueryStringEx start from a fixed SELECT, append one " And
 * ..." clause per supplied filter, pass text values through ReplaceQuotes, and end with the same
 * Order By. OpenDatabase supplies the connection the text is run on. Every member is static and no
 * state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
using System.Data.SQLite;
using GatewayProxy;
using Model;

namespace ResourceIO
{
    /// <summary>
    /// Holds no instance state; callers use the constants and static methods directly.
    /// </summary>
    public class LocalResourceDb
    {
        #region const string define
        
        /// <summary>
        /// Counts sqlite_master rows of type 'table' whose name equals {0}, so the single
        /// 'IsExists' column is 0 when the table is absent.
        /// </summary>
        public const string IS_TABLE_EXISTS = "Select Count(*) 'IsExists' From sqlite_master Where type='table' And [Name] = '{0}'";

        /// <summary>
        /// {0} is the resource ID and {1} the category number; both go inside quotes, so values
        /// must already have their quotes doubled.
        /// </summary>
        public const string QUERY_RESOURCE = "Select * From Resources Where [ID]='{0}' And [Category]='{1}'";
        public const string QUERY_RESOURCE_ByCategory = "Select count([ID]) From Resources Where [Category]='{0}'";
        /// <summary>
        /// Uses named parameters, so every one of the 23 @ names must be bound before execution.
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
        /// Matches on ID and Category together, so the same ID under another category is left
        /// untouched.
        /// </summary>
        public const string DELETE_RESOURCE = "Delete From Resources Where [ID]='{0}' And [Category]='{1}'";
        /// <summary>
        /// Removes every row of a package in one category except rows whose ResourceType is 8.
        /// </summary>
        public const string DELETE_RESOURCE_CARD = "Delete From Resources Where [PackageCode]='{0}' And [Category]='{1}' And [ResourceType] <> 8";
        public const string UPDATE_RESOURCE = @"Update Resources Set 
                [Code] = @Code,
                [PackageCode] = @PackageCode,
                [Version] = @Version,
                [CreateTime] = @CreateTime,
                [LastModified] = @LastModified,
                [ResourceType] = @ResourceType,
                [Category] = @Category,
                [Usage] = @Usage,
                [Title] = @Title,
                [Keywords] = @Keywords,
                [Author] = @Author,
                [Grade] = @Grade,
                [Subject] = @Subject,
                [Volumn] = @Volumn,
                [Publisher] = @Publisher,
                [Book] = @Book,
                [Unit] = @Unit,
                [Course] = @Course,
                [Size] = @Size,
                [Description] = @Description,
                [ResourceFile] = @ResourceFile,
                [Checksum] = @Checksum

              Where [ID] = @ID And [Category] = @Category";
        /// <summary>
        /// Clears the keyword rows of one resource in one category, using the same ID/Category pair
        /// as DELETE_RESOURCE.
        /// </summary>
        public const string DELETE_RESOURCE_KEYWORDS = "Delete From ResourceKeywords Where ID='{0}' And [Category]='{1}'";
        public const string ADD_RESOURCE_KEYWORDS = @"Insert Into ResourceKeywords (
                [ID],
                [Keyword],
                [Category]) 
              Values (
                @ID,
                @Keyword,
                @Category)";
        /// <summary>
        /// Counts resources per non-empty Book, leaving out categories '128' and '2'; the category
        /// is compared as quoted text.
        /// </summary>
        public const string QUERY_ALLBOOKS_RESOURCE_STAT = "Select Book, Count(ID) As ResCount From Resources Where Book <> '' And Category not in ('128','2') Group By Book";
        /// <summary>
        /// Per-book breakdown: one count for each Unit/Course pair of the book in {0}, sorted by
        /// book, unit and course.
        /// </summary>
        public const string QUERY_BOOK_RESOURCE_STAT = "Select Book, Unit, Course, Count(ID) As ResCount From Resources Where Book = '{0}' Group By Book, Unit, Course Order By Book, Unit, Course";

        /// <summary>
        /// ResourceTree rows are keyed by Name and carry their content in Data.
        /// </summary>
        public const string QUERY_RESOURCE_TREE = "Select * From ResourceTree Where Name='{0}'";
        public const string DELETE_RESOURCE_TREE = "Delete From ResourceTree Where [Name]='{0}'";
        public const string ADD_RESOURCE_TREE = @"Insert Into ResourceTree (
                [Name],
                [Data]) 
              Values (
                @Name,
                @Data)";
        /// <summary>
        /// Changes Data only; Name is the key and is never rewritten.
        /// </summary>
        public const string UPDATE_RESOURCE_TREE = @"Update ResourceTree Set 
                [Data] = @Data 
              Where [Name] = @Name";
        /// <summary>
        /// Lists each distinct Book name in one category, once per book through Group By.
        /// </summary>
        public const string QUERY_RESOURCE_BOOKLIST = "Select Book From Resources Where [Category]='{0}' Group By Book";
        #endregion


        #region public methods

        /// <summary>
        /// Builds a resource search. The inner join on k.ID=r.ID means a resource with no
        /// ResourceKeywords row is never returned, and DISTINCT collapses the copies produced when
        /// one resource has several keyword rows. The page and pageSize parameters take no part in
        /// the text built here.
        /// </summary>
        public static string GetResourceQueryString(ResourceCategory category, ResourceQueryParams queryParams, int page = -1, int pageSize = 20)
        {
            StringBuilder queryStr = new StringBuilder(@"Select DISTINCT r.ID,r.Code,r.PackageCode,r.Version,r.CreateTime,r.LastModified,r.ResourceType,r.Category,r.Usage,r.Title,r.Keywords,r.Author,r.Grade,r.Subject,r.Volumn,r.Publisher,r.Book,r.Unit,r.Course,r.Size,r.Description,r.ResourceFile,r.Checksum From Resources As r, ResourceKeywords As k Where k.ID=r.ID ");
            if (category != ResourceCategory.Undefined)
            {
                // The enum is written as its number inside quotes, so a category with value 3
                // yields " And r.[Category]='3'".
                queryStr.Append(" And r.[Category]='" + (int)category + "'");
            }
            // An include list wins over ExcludeFields.ResourceType: the exclusion is applied only
            // when the include list is null or empty.
            if (queryParams.ResourceType != null && queryParams.ResourceType.Count > 0)
            {
                // Enum values are joined as bare numbers, so types with values 1 and 3 become "
                // And r.[ResourceType] In (1,3)".
                var intValues = queryParams.ResourceType.ConvertAll(type => (int)type);
                var resourceTypeString = string.Join(",", intValues);
                queryStr.Append(" And r.[ResourceType] In (" + resourceTypeString + ")");
            }
            else if (queryParams.ExcludeFields.ResourceType != null && queryParams.ExcludeFields.ResourceType.Count > 0)
            {
                var intValues = queryParams.ExcludeFields.ResourceType.ConvertAll(type => (int)type);
                var resourceTypeString = string.Join(",", intValues);
                queryStr.Append(" And r.[ResourceType] Not In (" + resourceTypeString + ")");
            }

            if (queryParams.Usages != null && queryParams.Usages.Count > 0)
            {
                var usageValues = queryParams.Usages.ConvertAll(type => (int)type);
                var resourceUsageString = string.Join(",", usageValues);
                queryStr.Append(" And r.[Usage] In (" + resourceUsageString + ")");
            }
			// Each exclusion is a plain inequality, so a resource whose column is NULL is also
			// dropped by it.
			if (!string.IsNullOrEmpty(queryParams.ExcludeFields.Book))
            {
				queryStr.Append(" And r.[Book] <> '" + ReplaceQuotes(queryParams.ExcludeFields.Book) + "'");
			}
            if (!string.IsNullOrEmpty(queryParams.ExcludeFields.Unit))
            {
				queryStr.Append(" And r.[Unit] <> '" + ReplaceQuotes(queryParams.ExcludeFields.Unit) + "'");
			}
            if (!string.IsNullOrEmpty(queryParams.ExcludeFields.Course))
            {
				queryStr.Append(" And r.[Course] <> '" + ReplaceQuotes(queryParams.ExcludeFields.Course) + "'");
			}
            // The User filter compares against the Author column.
            if (!string.IsNullOrEmpty(queryParams.User))
            {
                queryStr.Append(" And r.[Author]='" + ReplaceQuotes(queryParams.User) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.PackageCode))
            {
                queryStr.Append(" And r.[PackageCode]='" + ReplaceQuotes(queryParams.PackageCode) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Grade))
            {
                queryStr.Append(" And r.[Grade]='" + ReplaceQuotes(queryParams.Grade) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Subject))
            {
                queryStr.Append(" And r.[Subject]='" + ReplaceQuotes(queryParams.Subject) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Volumn))
            {
                queryStr.Append(" And r.[Volumn]='" + ReplaceQuotes(queryParams.Volumn) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Publisher))
            {
                queryStr.Append(" And r.[Publisher]='" + ReplaceQuotes(queryParams.Publisher) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Book))
            {
                queryStr.Append(" And r.[Book]='" + ReplaceQuotes(queryParams.Book) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Unit))
            {
                queryStr.Append(" And r.[Unit]='" + ReplaceQuotes(queryParams.Unit) + "'");
            }
            if (!string.IsNullOrEmpty(queryParams.Course))
            {
                queryStr.Append(" And r.[Course]='" + ReplaceQuotes(queryParams.Course) + "'");
            }
            #region 这里按照Keyword和Title拼接查询条件
            // When both Title and Keyword are set, the keyword drives the match; with MatchKeyword
            // the Title value is not used at all.
            if (!string.IsNullOrEmpty(queryParams.Title) && !string.IsNullOrEmpty(queryParams.Keyword))
            {
                if (queryParams.MatchKeyword)
                {
                    queryStr.Append(" And (k.[Keyword] = '" + ReplaceQuotes(queryParams.Keyword) + "' Or r.[Title] = '" + ReplaceQuotes(queryParams.Keyword) + "')");
                }
                else
                {
                    // Doubles quotes first, then prefixes the LIKE wildcards with '/', the escape
                    // character named in the clause, so "50%_off" becomes "50/%/_off" and matches
                    // those characters literally.
                    string keyWord = ReplaceQuotes(queryParams.Keyword).Replace("_", "/_").Replace("%", "/%");
                    //地址没有转译
                    string replaceTitle = (category == ResourceCategory.Audio) ? ReplaceQuotes(queryParams.Title) : ReplaceQuotes(queryParams.Title).Replace("_", "/_").Replace("%", "/%"); ;

                    // One condition matches either a keyword row or the title, so a resource
                    // qualifies through either column.
                    queryStr.Append(" And (k.[Keyword] Like '%" + keyWord + "%' Escape '/' Or r.[Title] Like '%" + replaceTitle + "%' Escape '/')");
                }
            }
            else if (!string.IsNullOrEmpty(queryParams.Title))
            {
                if (queryParams.MatchKeyword)
                {
                    queryStr.Append(" And r.[Title]='" + ReplaceQuotes(queryParams.Title) + "'");
                }
                else
                {
                    // Audio titles keep their _ and % as wildcards; other categories escape them.
                    string replaceTitle = (category == ResourceCategory.Audio) ? ReplaceQuotes(queryParams.Title) : ReplaceQuotes(queryParams.Title).Replace("_", "/_").Replace("%", "/%");
                    // The Escape '/' clause is added only when escaping was applied, keeping the
                    // clause in step with how replaceTitle was built.
                    queryStr.Append(" And r.[Title] Like '%" + replaceTitle + "%'" + (category == ResourceCategory.Audio ? "" : " Escape '/'"));
                }
            }
            else if (!string.IsNullOrEmpty(queryParams.Keyword))
            {
                if (queryParams.MatchKeyword)
                {
                    // Exact match: the keyword is compared against both the keyword rows and the
                    // title.
                    queryStr.Append(" And (k.[Keyword] = '" + ReplaceQuotes(queryParams.Keyword) + "' Or r.[Title] = '" + ReplaceQuotes(queryParams.Keyword) + "')");
                }
                else
                {
                    string replaceKeyword = ReplaceQuotes(queryParams.Keyword).Replace("_", "/_").Replace("%", "/%");
                    queryStr.Append(" And (k.[Keyword] Like '%" + replaceKeyword + "%' Escape '/' Or r.[Title] Like '%" + replaceKeyword + "%' Escape '/')");
                }
            }
            #endregion

            // Sorts by the catalogue columns ascending, and within one course the most recently
            // modified resource comes first.
            queryStr.Append(" Order By Grade, Subject, Volumn, Publisher, Book, Unit, Course, LastModified Desc");
            return queryStr.ToString();
        }
        
        //for 筛选
        public static string GetResourceQueryStringEx(Dictionary<string, string[]> queryConditions, ResourceCategory category)
        {
            // "Where 1=1" lets every later condition start with " And" no matter which filters are
            // present.
            StringBuilder queryStr = new StringBuilder(@"Select r.ID,r.Code,r.PackageCode,r.Version,r.CreateTime,r.LastModified,r.ResourceType,r.Category,r.Usage,r.Title,r.Keywords,r.Author,r.Grade,r.Subject,r.Volumn,r.Publisher,r.Book,r.Unit,r.Course,r.Size,r.Description,r.ResourceFile,r.Checksum From Resources As r Where 1=1 ");
            if (category != ResourceCategory.Undefined)
            {
                queryStr.Append(" And r.[Category]='" + (int)category + "'");
            }
          
            if (queryConditions.ContainsKey("Grade"))
            {
                queryStr.Append(" And r.[Grade] In (");
                // Each value is quoted and quote-doubled, so {"Grade": ["7","8"]} yields " And
                // r.[Grade] In ('7','8')".
                FillMultipleConditionsString(queryStr, queryConditions["Grade"], true);
                queryStr.Append(")");
            }
            if (queryConditions.ContainsKey("Subject"))
            {
                queryStr.Append(" And r.[Subject] In (");
                FillMultipleConditionsString(queryStr, queryConditions["Subject"], true);
                queryStr.Append(")");
            }
            if (queryConditions.ContainsKey("Volumn"))
            {
                queryStr.Append(" And r.[Volumn] In (");
                FillMultipleConditionsString(queryStr, queryConditions["Volumn"], true);
                queryStr.Append(")");
            }
            if (queryConditions.ContainsKey("Publisher"))
            {
                queryStr.Append(" And r.[Publisher] In (");
                FillMultipleConditionsString(queryStr, queryConditions["Publisher"], true);
                queryStr.Append(")");
            }
            if (queryConditions.ContainsKey("Book"))
            {
                queryStr.Append(" And r.[Book] In (");
                FillMultipleConditionsString(queryStr, queryConditions["Book"], true);
                queryStr.Append(")");
            }

            queryStr.Append(" Order By Grade, Subject, Volumn, Publisher, Book, Unit, Course, LastModified Desc");
            return queryStr.ToString();
        }

        #endregion
           
        #region helper methods

        /// <summary>
        /// Opens the database file. A file that does not exist yet is created with the tables of
        /// localresources.sql, which ships inside this assembly.
        /// </summary>
        public static Utils.IDBAccess OpenDatabase(string dbFile, string password = "")
        {
            // The callback hands over the embedded script stream by its manifest name
            // "ResourceIO.localresources.sql".
            return Utils.DBAccess.OpenOrCreate(dbFile, password, () => typeof(LocalResourceDb).Assembly.GetManifestResourceStream("ResourceIO.localresources.sql"));
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: "O'Neil"
        /// becomes "O''Neil". Calling it with null throws, because Replace is called on the
        /// argument.
        /// </summary>
        public static string ReplaceQuotes(string s)
        {
            return s.Replace("'", "''");
        }

        /// <summary>
        /// Doubles quotes in every non-empty string argument and then runs string.Format.
        /// Non-string arguments such as numbers are formatted unchanged, and the params array
        /// itself is overwritten with the escaped strings.
        /// </summary>
        private static string FormatSafeSQL(string sql, params object[] paramsArray)
        {
            for (int i = 0, len = paramsArray.Length; i < len; ++i)
            {
                if (paramsArray[i] != null)
                {
                    string str = paramsArray[i] as string;
                    if (!string.IsNullOrEmpty(str))
                    {
                        paramsArray[i] = ReplaceQuotes(str);
                    }
                }
            }
            // For example FormatSafeSQL(QUERY_RESOURCE, "a'b", 3) gives "...[ID]='a''b' And
            // [Category]='3'".
            return string.Format(sql, paramsArray);
        }

        /// <summary>
        /// Appends the values as a comma-separated list for an IN clause; the caller writes the
        /// surrounding parentheses.
        /// </summary>
        private static void FillMultipleConditionsString(StringBuilder sb, string[] conditions, bool quoteKeyword)
        {
            // first suppresses the comma before the opening value, so ["a","b"] yields 'a','b'
            // with no leading or trailing comma.
            bool first = true;
            // An empty array appends nothing, so the caller's clause becomes "In ()"; a null array
            // throws here.
            foreach (var condition in conditions)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(',');
                }
                if (quoteKeyword)
                {
                    sb.Append('\'');
                }
                // With quoting on, a null element is written between the quotes as nothing,
                // producing ''. Without quoting, values are appended raw and unescaped.
                sb.Append(quoteKeyword && condition != null ? ReplaceQuotes(condition) : condition);
                if (quoteKeyword)
                {
                    sb.Append('\'');
                }
            }
        }

        #endregion
    }
}
