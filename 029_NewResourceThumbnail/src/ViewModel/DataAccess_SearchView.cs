/*
 * Static search helpers for the search views, each querying one source and turning what it finds
 * into a list. The sources are demo, downloaded, local and network resources, PoemManager, a
 * dictionary, VirLabManager, .swf files named after characters, and removable-drive files.
 * Failures from the underlying calls are logged and replaced by an empty or partly filled list,
 * and null results become empty lists, so callers get a list back. SearchNet rewrites the keyword
 * and title of the caller's parameters only for the duration of its query. SearchEnWord and
 * SearchMatts split the keyword into parts that are looked up one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Model;
using ResourceIO;
using Dictionary;
using WhiteboardModel;
using System.IO;
using System.Windows;
using ComponentBox;

namespace NewResourceThumbnail.ViewModel
{
	/// <summary>
	/// 搜索视图的数据访问类
	/// </summary>
	internal class DataAccess_SearchView
	{
		/// <summary>
		/// 筛选条件
		/// </summary>
		private static ResourceItemFilter _filter;

		/// <summary>
		/// 筛选条件（有可能会被不同的入口使用）
		/// </summary>
		public static ResourceItemFilter Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				// Stored without validation; the field is static, so every caller of this class
				// sees the same value.
				_filter = value;
			}
		}

		/// <summary>
		/// 演示模式下，搜索资源库内资源
		/// </summary>
		/// <param name="originalKeyword"></param>
		/// <param name="queryParams"></param>
		/// <returns></returns>
		public static List<ResourceIndex> SearchDemoRes(string originalKeyword, ResourceQueryParams queryParams)
		{
			try
			{
				var count = 0;
				// Always the Demo category, starting at index -1 with a limit of 20; the total
				// count written back is not returned to the caller.
				var resourceItems = ResourceAccess.QueryResourceListByPage(ResourceCategory.Demo, queryParams, ref count, -1, 20);
				if (resourceItems == null) return new List<ResourceIndex>(); ;
				return resourceItems;
			}
			catch (Exception exp)
			{
				Logger.Log.Error("DataAccess_SearchView.SearchDemoRes Error[{0}]", exp.Message);
				return new List<ResourceIndex>();
			}
		}

		/// <summary>
		/// 检索已下载资源
		/// </summary>
		/// <param name="category"></param>
		/// <param name="queryParam"></param>
		/// <param name="totalCount"></param>
		/// <param name="searchIndex"></param>
		/// <param name="limitCount"></param>
		/// <returns></returns>
		public static List<ResourceIndex> SearchDownloaded(ResourceCategory category, ResourceQueryParams queryParam, ref int totalCount, int searchIndex = -1, int limitCount = 20)
		{
			List<ResourceIndex> indexs = new List<ResourceIndex>();
			try
			{
				// totalCount is passed through by ref, so the caller sees whatever
				// GetDownloadedResource writes; -1 and 20 are the default start and limit.
				indexs = ResourceAccess.GetDownloadedResource(category, queryParam, ref totalCount, searchIndex, limitCount);
				if (indexs == null)
				{
					return new List<ResourceIndex>();
				}
				return indexs;
			}
			catch (Exception exp)
			{
				Logger.Log.Error("DataAccess_SearchView.SearchDownloaded Error[{0}]", exp.Message);
				return new List<ResourceIndex>();
			}
		}

		/// <summary>
		/// 搜索本地资源
		/// </summary>
		/// <param name="category"></param>
		/// <param name="queryParam"></param>
		/// <param name="totalCount"></param>
		/// <param name="searchIndex"></param>
		/// <param name="limitCount"></param>
		/// <returns></returns>
		public static List<ResourceIndex> SearchLocal(ResourceCategory category, ResourceQueryParams queryParam, ref int totalCount, int searchIndex = -1, int limitCount = 20)
		{
			List<ResourceIndex> indexs = new List<ResourceIndex>();
			try
			{
				// Same pattern as SearchDownloaded, but through the paged query that takes any
				// category.
				indexs = ResourceAccess.QueryResourceListByPage(category, queryParam, ref totalCount, searchIndex, limitCount);
				if (indexs == null)
				{
					return new List<ResourceIndex>();
				}
				return indexs;
			}
			catch (Exception exp)
			{
				Logger.Log.Error("DataAccess_SearchView.SearchDownloaded Error[{0}]", exp.Message);
				return new List<ResourceIndex>();
			}

		}

		/// <summary>
		/// 搜索网上资源
		/// </summary>
		/// <param name="category"></param>
		/// <param name="queryParam"></param>
		/// <param name="totalCount"></param>
		/// <param name="searchIndex"></param>
		/// <param name="limitCount"></param>
		/// <returns></returns>
		public static List<ResourceIndex> SearchNet(ResourceCategory category, ResourceQueryParams queryParam, ref int totalCount, int searchIndex = -1, int limitCount = 20)
		{
			List<ResourceIndex> indexs = new List<ResourceIndex>();
			try
			{
                // The original strings are kept so they can be put back after the query; null or
                // empty values are left unconverted.
                var oldKeyWord = (queryParam.Keyword == null ) ? null : queryParam.Keyword.Clone().ToString();
                var oldTitle = (queryParam.Title == null) ? null : queryParam.Title.Clone().ToString();
                if(!string.IsNullOrEmpty(oldKeyWord))
                    queryParam.Keyword = ParamConvert.KeywordConvert(oldKeyWord,ParamConvert.ConvertSeprator,ParamConvert.IsUseSplitChars);
                if(!string.IsNullOrEmpty(oldTitle))
                    queryParam.Title = ParamConvert.KeywordConvert(oldTitle,ParamConvert.ConvertSeprator,ParamConvert.IsUseSplitChars);

				// The query runs with the converted keyword and title, and the originals are
				// restored as soon as it returns, so the caller's parameter object gets its own
				// strings back.
				indexs = ResourceAccess.QueryResourceListByPage(category, queryParam, ref totalCount, searchIndex, limitCount);

                queryParam.Keyword = oldKeyWord;
                queryParam.Title = oldTitle;

				if (indexs == null)
				{
					return new List<ResourceIndex>();
				}

				return indexs;
			}
			catch (Exception exp)
			{
				Logger.Log.Error("DataAccess_SearchView.SearchDownloaded Error[{0}]", exp.Message);
				return new List<ResourceIndex>();
			}
		}


		/// <summary>
		/// 搜索本地诗词
		/// </summary>
		/// <param name="originalKeyword"></param>
		/// <returns></returns>
		public static List<ResourceItem> SearchPoems(string originalKeyword)
		{
			List<ResourceItem> resultList = new List<ResourceItem>();
		
            try
			{
				// PoemManager is initialized on first use, before any search.
				if (!PoemManager.Initialized)
				{
					PoemManager.Initialize();
				}

				// A keyword of exactly "[" or "]" returns an empty list without searching; a null
				// keyword throws here and ends in the catch with an empty list.
				if (originalKeyword.Equals("[") || originalKeyword.Equals("]"))
				{
					return resultList;
				}
				List<Poem> poems = PoemManager.SearchPoem(originalKeyword);
				// Each poem becomes an item tagged as Poem.
				resultList = poems.Select(poem => new ResourceItem(poem) { BaseResourceType = BaseResourceType.Poem }).ToList();
				foreach (var item in resultList)
				{
					item.BaseResourceType = BaseResourceType.Poem;
				}
				return resultList;
			}
			catch (Exception exp)
			{
				Logger.Log.Error("DataAccess_SearchView.SearchPoems Error[{0}]", exp.Message);
				return resultList;
			}
		}

		/// <summary>
		/// 搜索本地英文单词
		/// </summary>
		/// <param name="originalKeyword"></param>
		/// <returns></returns>
		public static List<ResourceItem> SearchEnWord(string originalKeyword)
		{
			List<ResourceItem> resultList = new List<ResourceItem>();

			// When the resource explorer's owner is Recognition, word search is skipped and an
			// empty list is returned.
			if (GlobalVariables._resExlporerOwner == EnumApplicationId.Recognition)
			{
				return resultList;
			}

            try
            {
                // The keyword is reduced by LanguageTextHelper, then split on every character of
                // that result that is not an ASCII letter or apostrophe. If there are no such
                // characters, the separator array is empty and String.Split splits on white space
                // instead.
                var formatWord = Utils.LanguageTextHelper.GetEnglishCharactorsWithoutSingleQuote(originalKeyword);
                var seprateChars = GetEnWordSeprator(formatWord);
                var formatWords = formatWord.Split(seprateChars, StringSplitOptions.RemoveEmptyEntries);

                DictionarySof dictionary = new DictionarySof();

                List<string> newFormatWords = new List<string>();
                // The full original keyword is looked up first, then each distinct part in order.
                // Example: for "red apple", with the same reduced text, the lookups are "red
                // apple", "red" and "apple".
                newFormatWords.Add(originalKeyword);
                foreach (var word in formatWords)
                {

                    if (!newFormatWords.Contains(word))
                    {
                        newFormatWords.Add(word);
                    }
                }

                foreach (var word in newFormatWords)
                {
                    try
                    {
                        // Only the first match of each lookup becomes an item, and a failing
                        // lookup is logged without stopping the remaining ones.
                        var matchedWord = dictionary.ListWords(word, true);

                        if (matchedWord != null && matchedWord.Count > 0)
                        {
                            ResourceItem resItem = new ResourceItem(matchedWord[0]);
                            resItem.BaseResourceType = BaseResourceType.EnWord;
                            resultList.Add(resItem);
                        }
                    }
                    catch (Exception exp)
                    {
                        Logger.Log.Error("DataAccess_SearchView.SearchEnWord Error1[{0}]", exp.Message);
                    }
                }
                return resultList;
            }
            catch (Exception exp)
            {
                Logger.Log.Error("DataAccess_SearchView.SearchEnWord Error2[{0}]", exp.Message);
                return resultList;
            }
		}

		/// <summary>
		/// 搜索本地虚拟实验
		/// </summary>
		/// <param name="originalKeyword"></param>
		/// <returns></returns>
		public static List<ResourceItem> SearchVirExpriment(string originalKeyword)
		{
			List<ResourceItem> resultList = new List<ResourceItem>();

			try
			{
				resultList = VirLabManager.SearchVirExpriments(originalKeyword);
				if (resultList == null)
				{
					return new List<ResourceItem>();
				}
				return resultList;
			}
			catch (Exception exp)
			{
				Logger.Log.Error("DataAccess_SearchView.SearchVirExpriment Error[{0}]", exp.Message);
				return resultList;
			}
		}

		/// <summary>
		/// Collects, in order and with repeats, every character that is not A–Z, a–z or an
		/// apostrophe. Example: "don't stop!" gives a space and '!', so splitting leaves "don't"
		/// and "stop". On an exception it returns a one-element array holding '\0'.
		/// </summary>
		private static char[] GetEnWordSeprator(string originalWords)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				foreach (var @char in originalWords)
				{
                    if (@char >= 'A' && @char <= 'Z')
                    {
                        continue;
                    }
                    if (@char >= 'a' && @char <= 'z')
                    {
                        continue;
                    }
					if(@char == '\'')
					{
						continue;
					}
					sb.Append(@char);
				}
				var chars = sb.ToString().ToArray();
				return chars;
			}
			catch (Exception exp)
			{
				Logger.Log.Error("DataAccess_SearchView::GetEnWordSeprator Error[{0}}", exp.Message);
				return new char[1];
			}

		}

		/// <summary>
		/// 搜索本地么特
		/// </summary>
		/// <param name="originalKeyword"></param>
		/// <returns></returns>
		public static List<ResourceItem> SearchMatts(string originalKeyword)
		{
			List<ResourceItem> resultList = new List<ResourceItem>();
			try
			{
				List<string> matchedChars = new List<string>();
				// Each distinct non-white-space UTF-16 character of the keyword, in order of first
				// appearance, is a candidate. Example: "abca" gives "a", "b" and "c".
				for (int i = 0; i < originalKeyword.Length; ++i)
				{
					var tempChar = originalKeyword.Substring(i, 1);
					if (!string.IsNullOrWhiteSpace(tempChar) && !matchedChars.Contains(tempChar))
					{
						matchedChars.Add(tempChar);
					}
				}
				foreach (var filterChar in matchedChars)
				{
					try
					{
                        // A candidate yields an item only if a .swf file named after it exists in
                        // DirectoryStructure.MattsPath; an error on one character is logged and
                        // the rest are still checked.
                        string filePath = Path.Combine(DirectoryStructure.MattsPath, filterChar + ".swf");
						if (File.Exists(filePath))
						{
							ResourceItem resItem = new ResourceItem(new FileInfo(filePath));
							resItem.BaseResourceType = BaseResourceType.Matts;
							resultList.Add(resItem);
						}
					}
					catch (Exception exp)
					{
						Logger.Log.Error("DataAccess_SearchView.SearchMatts Error1[{0}]", exp.Message);
					}
				}
				return resultList;
			}
			catch (Exception exp)
			{
				Logger.Log.Error("DataAccess_SearchView.SearchMatts Error2[{0}]", exp.Message);
				return resultList;
			}
		}
		/// <summary>
		/// 搜索U盘资源
		/// </summary>
		/// <param name="originalKeyword"></param>
		/// <param name="regex"></param>
		/// <returns></returns>
		public static List<ResourceItem> SearchUDiskRes(string originalKeyword, System.Text.RegularExpressions.Regex regex)
		{

			try
			{
                // Files come from LocalDriveResourceProxy, and a name matches when it contains the
                // keyword as a case-sensitive ordinal substring.
                var files = LocalDriveResourceProxy.SearchFileSystemInfos(false,null);
                var UDiskMatchedFiles = files.Where((@file) => @file.Name.Contains(originalKeyword)).ToList();
				if (UDiskMatchedFiles == null)
				{
					return new List<ResourceItem>();
				}
				// The name matches are then narrowed by extension, and each remaining file becomes
				// a ResourceItem.
				var resultList = GetUDiskResByRegex(UDiskMatchedFiles, regex);

				List<ResourceItem> resources = new List<ResourceItem>();

				foreach (var resource in resultList)
				{
					resources.Add(new ResourceItem(resource));
				}
				// The proxy is disposed once the items are built.
				LocalDriveResourceProxy.Dispose();
				return resources;
			}
			catch (Exception exp)
			{
				Logger.Log.Error("DataAccess_SearchView.SearchUDiskRes Error[{0}]", exp.Message);
				return new List<ResourceItem>();
			}
		}

		/// <summary>
		/// 根据过滤条件获取UDisk资源
		/// </summary>
		/// <param name="UDiskMatchedFiles"></param>
		/// <param name="regex"></param>
		/// <returns></returns>
		private static List<FileSystemInfo> GetUDiskResByRegex(List<FileSystemInfo> UDiskMatchedFiles, System.Text.RegularExpressions.Regex regex)
		{
			List<FileSystemInfo> result = new List<FileSystemInfo>();
			foreach (var file in UDiskMatchedFiles)
			{
				// A null regex keeps every file; otherwise the pattern is tested against
				// FileSystemInfo.Extension, which includes the leading dot, as in ".mp4".
				if (regex == null || regex.IsMatch(file.Extension))
				{
					result.Add(file);
				}
			}
			return result;
		}
	}
}
