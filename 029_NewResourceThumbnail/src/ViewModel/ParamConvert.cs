/*
 * Turns the resource browser's search settings into ResourceQueryParams for the resource query
 * layer, and supplies the related helpers: a file-extension regex per filter and keyword
 * splitting. GetResourceQueryParams picks a position-scoped or bound-scoped builder. Both builders
 * share the same type exclusions, map the filter to resource usages through GetUsageByFilter, and
 * read the keyword-matching flag from configuration. Three configuration values (IsMatchKeyword,
 * SplitChars, IsUseSplitChars) are read lazily from GlobalVariables on first access and then
 * cached in static fields for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using System.Text.RegularExpressions;
using WhiteboardModel;

namespace NewResourceThumbnail.ViewModel
{
    public class ParamConvert
    {
        /// <summary>
        /// Null means the setting has not been read yet. A failed parse leaves it null, so each
        /// later access reads and parses the configuration again.
        /// </summary>
        private static bool? isMatchKeyword = null;
        private static bool? isUseSplitChars = null;


        /// <summary>
        /// Returns false when the configured value cannot be parsed as a bool, for example "yes",
        /// but only a successful parse is cached.
        /// </summary>
        private static bool IsMatchKeyword
        {
            get
            {
                try
                {
                    if (isMatchKeyword == null)
                    {
                        //将配置文件中的字符串转换成bool值，并且赋值给isMatchKeyword
                        isMatchKeyword = bool.Parse(GlobalVariables.Instance.ReadConfig("IsMatchKeyword", false).ToString());
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("NewResourceThumbnail.ViewModel::IsMatchKeyword 解析配置失败！！！ Error[{0}]", ex.Message);
                    return false;
                }

                return (bool)isMatchKeyword;
            }
        }

        /// <summary>
        /// Cached separator characters. Null until first read, and it stays null if reading fails.
        /// </summary>
        private static char[] convertSeprator = null;

        /// <summary>
        /// Every character of the SplitChars string becomes its own separator, so a value of ",;"
        /// yields [',', ';']. An empty setting caches an empty array, not null. On failure it logs
        /// and returns null, and the next access tries again.
        /// </summary>
        public static char[] ConvertSeprator
        {
            get
            {
                try
                {
                    if (convertSeprator == null)
                    {
                        //将配置文件中的字符串转换成charArray，并且赋值给convertSeprator
                        convertSeprator = GlobalVariables.Instance.ReadConfig("SplitChars", string.Empty).ToString().ToArray<char>();

                    }

                    return convertSeprator;
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("NewResourceThumbnail.ViewModel::convertSeprator 解析配置失败！！！ Error[{0}]", ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Works like IsMatchKeyword: it is cached only after a successful parse and falls back to
        /// false, uncached, on error.
        /// </summary>
        public static bool IsUseSplitChars
        {
            get
            {
                try
                {
                    if (isUseSplitChars == null)
                    {
                        //将配置文件中的字符串转换成bool值，并且赋值给isUseSplitChars
                        isUseSplitChars = bool.Parse(GlobalVariables.Instance.ReadConfig("IsUseSplitChars", false).ToString());
                    }
                    return (bool)isUseSplitChars;
                }
                catch(Exception ex)
                {
                    Logger.Log.Error("NewResourceThumbnail.ViewModel::IsNeedSeprator 解析配置失败！！！ Error[{0}]", ex.Message);
                    return false;
                }
            }
        }

#region Conversion

        public static ResourceQueryParams GetResourceQueryParams(SearchParamsData paraData, ResourcePosition pos)
        {
            //Determine which kind of the ResourceQueryParams
            ResourceBound bound = paraData.SearchingBound;
            // Bound Undefined means the search is scoped by position, and pos is ignored for any other
            // bound.
            if (bound == ResourceBound.Undefined)
            {
                return GetResourceQueryParamsWithPos(paraData, pos);
            }
            else
            {
                return GetResourceQueryParamsWithBound(paraData, bound);
            }
        }

        /// <summary>
        /// Each pattern is anchored at both ends, so the whole input must be one character followed
        /// by exactly one listed extension, for example ".pptx". IgnorePatternWhitespace lets the
        /// alternatives span several lines, because the line breaks and indentation are ignored.
        /// Filters without a case here, such as VirExpriment, return null, so callers must handle a
        /// null Regex.
        /// </summary>
        public static Regex GetRegexByFilter(ResourceItemFilter filter)
        {
            Regex reg = null;
            switch (filter)
            {
                case ResourceItemFilter.CardPackage:
                    reg = new Regex(@"^.(card)$", RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
                    break;

                case ResourceItemFilter.Courseware:
                    // Courseware accepts "page" as well as PowerPoint extensions. ppt and pptx are
                    // also listed under Material, so those files match either filter.
                    reg = new Regex(@"^.(ppt|pptx|page)$", RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
                    break;

                case ResourceItemFilter.Material:
                    reg = new Regex(@"^.(jpg|jpeg|bmp|png|gif
                                            |doc|docx|xls|xlsx|ppt|pptx|pps|ppsx
                                            |txt|rtf|pdf|chm
                                            |mp3|wma|wav
                                            |html|htm|mht
                                            |zip|rar
                                            |asf|avi|rmvb|mp4|mpeg|wmv|3gp|rm|mpg|mpeg4|mov|flv|mpg
                                            |swf
                                        )$", RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
                    break;

                case ResourceItemFilter.All:
                    // All is the Material list plus card and page.
                    reg = new Regex(@"^.(card|page
                                            |jpg|jpeg|bmp|png|gif
                                            |doc|docx|xls|xlsx|ppt|pptx|pps|ppsx
                                            |txt|rtf|pdf|chm
                                            |mp3|wma|wav
                                            |html|htm|mht
                                            |zip|rar
                                            |asf|avi|rmvb|mp4|mpeg|wmv|3gp|rm|mpg|mpeg4|mov|flv|mpg
                                            |swf
                                        )$", RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
                    break;
            }
            return reg;
        }

        /// <summary>
        /// Returns originalKeyword untouched, with no trimming, when needSeprator is false.
        /// Otherwise every separator becomes a space and only the ends are trimmed, so inner runs
        /// of spaces stay. For example, "math,,grade3;" with [',', ';'] becomes "math  grade3 " and
        /// then "math  grade3". A null seprator array just trims.
        /// </summary>
        public static string KeywordConvert(string originalKeyword, char[] seprator,bool needSeprator)
        {
            if (!needSeprator) return originalKeyword;

            string resultStr = originalKeyword.Clone().ToString();
            if (seprator != null)
            {
                foreach (var s in seprator)
                {
                    resultStr = resultStr.Replace(s,' ');
                }
            }
            resultStr = resultStr.Trim();
            return resultStr;
        }

        /// <summary>
        /// Builds a query for a resource location rather than a textbook scope. Title is filled
        /// from the keyword in each initializer and then cleared before returning, so only Keyword
        /// carries the search text.
        /// </summary>
        private static ResourceQueryParams GetResourceQueryParamsWithPos(SearchParamsData paraData, ResourcePosition pos)
        {
            ResourceItemFilter filter = paraData.Filter;
            string keyword = paraData.OriginalKeyword;

            ResourceQueryParams newParam = null;

            List<ResourceType> excludeType = new List<ResourceType>();
            // ResourceType.Undefined is always excluded. The SecondaryBoard owner also hides apparatus
            // library and case courseware resources.
            excludeType.Add(ResourceType.Undefined);
            if (GlobalVariables._resExlporerOwner == EnumApplicationId.SecondaryBoard)
            {
                excludeType.Add(ResourceType.ApparatusLibrary);
                excludeType.Add(ResourceType.CaseCourseware);
            }

            // Usages come from the item filter, so the same filter narrows both the
            // position-scoped and the bound-scoped query.
            List<ResourceUsage> usages = GetUsageByFilter(filter);

            switch (pos)
            {
                // Every demo, downloaded, Milefen and school/regional/province/remote location
                // shares one query shape sorted by download count, highest first. The location
                // itself is not put into the parameters.
                case ResourcePosition.Demo:
                case ResourcePosition.DownloadedSchool:
                case ResourcePosition.DownloadedRegional:
                case ResourcePosition.DownloadedProvince:
                case ResourcePosition.DownloadedRemote:
                case ResourcePosition.Milefen:
                case ResourcePosition.School:
                case ResourcePosition.Regional:
                case ResourcePosition.Province:
                case ResourcePosition.Remote:
                    newParam = new ResourceQueryParams()
                    {
                        Keyword = keyword,
                        Title = keyword,
                        MatchKeyword = IsMatchKeyword,
                        Usages = usages,
                        OrderField = "downloadcount",
                        OrderBy = "DESC"
                    };
                    newParam.ExcludeFields.ResourceType = excludeType;        
                    break;
                // The net drive query is scoped to the current user's account and also hides Npp
                // resources. It sets no sort order.
                case ResourcePosition.NetDrive:
                    excludeType.Add(ResourceType.Npp);
                    newParam = new ResourceQueryParams()
                    {
                        User = GlobalVariables.Instance.UserAccount,
                        Keyword = keyword,
                        Title = keyword,
                        MatchKeyword = IsMatchKeyword,
                        Usages = usages
                    };
                    newParam.ExcludeFields.ResourceType = excludeType; 
                    break;
                // The downloaded net drive copy uses the same user scope as NetDrive but keeps Npp
                // resources visible.
                case ResourcePosition.DownloadedNetDrive:
                    newParam = new ResourceQueryParams()
                    {
                        User = GlobalVariables.Instance.UserAccount,
                        Keyword = keyword,
                        Title = keyword,
                        MatchKeyword = IsMatchKeyword,
                        Usages = usages
                    };
                    newParam.ExcludeFields.ResourceType = excludeType; 
                    break;
                default:
                    break;
            }
            // Clears the Title copied from the keyword in every initializer, so the search text
            // goes only through Keyword.
            newParam.Title = "";
            return newParam;
        }

        /// <summary>
        /// Each bound widens the scope and excludes the narrower one: Unit searches inside the
        /// unit, Book searches the book minus that unit, Subject searches the subject minus that
        /// book, and Other excludes the subject. Stepping through the bounds therefore never
        /// returns the same resource twice. All four cases sort by download count, highest first.
        /// </summary>
        private static ResourceQueryParams GetResourceQueryParamsWithBound(SearchParamsData paraData, ResourceBound bound)
        {
            ResourceItemFilter filter = paraData.Filter;
            string keyword = paraData.OriginalKeyword;
            string unit = paraData.Unit;
            string book = paraData.Book;
            string subject = paraData.Subject;
            ResourceQueryParams newParam = null;

            // Uses the same type exclusions as the position path, built fresh for each call.
            List<ResourceType> excludeType = new List<ResourceType>();
            excludeType.Add(ResourceType.Undefined);
            if (GlobalVariables._resExlporerOwner == EnumApplicationId.SecondaryBoard)
            {
                excludeType.Add(ResourceType.ApparatusLibrary);
                excludeType.Add(ResourceType.CaseCourseware);
            }

            List<ResourceUsage> usages = GetUsageByFilter(filter);

            switch (bound)
            {
                // Requires both the book and the unit to match.
                case ResourceBound.Unit:
                    newParam = new ResourceQueryParams()
                    {
                        Keyword = keyword,
                        Title = keyword,
                        MatchKeyword = IsMatchKeyword,
                        Book = book,
                        Unit = unit,
                        Usages = usages,
                        OrderField = "downloadcount",
                        OrderBy = "DESC"
                    };
                    newParam.ExcludeFields.ResourceType = excludeType; 
                    break;
                case ResourceBound.Book:
                    newParam = new ResourceQueryParams()
                    {
                        Keyword = keyword,
                        Title = keyword,
                        MatchKeyword = IsMatchKeyword,
                        OrderField = "downloadcount",
                        OrderBy = "DESC",
                        Book = book,
                        Usages = usages
                    };
                    newParam.ExcludeFields.ResourceType = excludeType; 
                    // Excluding the current unit leaves the rest of the book, without repeating
                    // the Unit results.
                    newParam.ExcludeFields.Unit = unit;
                    break;
                case ResourceBound.Subject:
                    newParam = new ResourceQueryParams()
                    {
                        Keyword = keyword,
                        Title = keyword,
                        MatchKeyword = IsMatchKeyword,
                        OrderField = "downloadcount",
                        OrderBy = "DESC",
                        Subject = subject,
                        Usages = usages
                    };
                    newParam.ExcludeFields.ResourceType = excludeType; 
                    // Excluding the current book leaves the rest of the subject.
                    newParam.ExcludeFields.Book = book;
                    break;
                case ResourceBound.Other:
                    newParam = new ResourceQueryParams()
                    {
                        Keyword = keyword,
                        Title = keyword,
                        MatchKeyword = IsMatchKeyword,
                        OrderField = "downloadcount",
                        OrderBy = "DESC",
                        Usages = usages
                    };
                    newParam.ExcludeFields.ResourceType = excludeType; 
                    // Excluding the current subject leaves only resources outside it. No positive
                    // scope field is set.
                    newParam.ExcludeFields.Subject = subject;
                    break;
                default:
                    break;
            }
            // Clears the Title for the same reason as in the position path: only Keyword carries
            // the search text.
            newParam.Title = "";
            return newParam;
        }

        /// <summary>
        /// Maps an item filter to the usage values the query must match. Each call returns a new
        /// list, and a filter without a case gives an empty list.
        /// </summary>
        private static List<ResourceUsage> GetUsageByFilter(ResourceItemFilter filter)
        {
            List<ResourceUsage> usages = new List<ResourceUsage>();
            switch (filter)
            {
                case ResourceItemFilter.CardPackage:
                    // Undefined is included alongside CardPackage, so resources with no usage set
                    // also appear under the card package filter.
                    usages.Add(ResourceUsage.Undefined);
                    usages.Add(ResourceUsage.CardPackage);
                    break;
                case ResourceItemFilter.Courseware:
                    usages.Add(ResourceUsage.Courseware);
                    break;
                case ResourceItemFilter.Material:
                    usages.Add(ResourceUsage.TeachMaterial);
                    break;
                case ResourceItemFilter.VirExpriment:
                    // The virtual experiment filter maps to the same TeachMaterial usage as
                    // Material, so both filters produce the same usage list.
                    usages.Add(ResourceUsage.TeachMaterial);
                    break;
                case ResourceItemFilter.All:
                    // All combines every usage produced by the other cases, including Undefined.
                    usages.Add(ResourceUsage.CardPackage);
                    usages.Add(ResourceUsage.Undefined);
                    usages.Add(ResourceUsage.Courseware);
                    usages.Add(ResourceUsage.TeachMaterial);
                    break;
                default:
                    break;
            }
            return usages;
        }
#endregion
    }
}
