/*
 * Search strategy that scopes queries by the book currently chosen in GlobalVariables. Each query
 * first re-reads the book, subject and unit codes, then delegates to a SearchStepsBase object:
 * WithBook when a book code is set, WithoutBook otherwise. It then copies the displayed results,
 * their count and the no-result flag from the SearchResultData it was given. The steps object and
 * its RefreshResourceItemsHandler subscription last across queries until the book code changes or
 * Dispose runs.
 */
using System;
using WhiteboardModel;
using Model;
using ResourceIO;
using NewResourceThumbnail.ViewMode;


namespace NewResourceThumbnail.ViewModel
{
	/// <summary>
    /// 带筛选条件和单元限定的查询ViewModel
	/// </summary>
	class Strategy_SearchView_WithUnitAndFilter : StrategyQueryResourcesBase
	{
		/// <summary>
		/// 保存查询用的
		/// </summary>
		private string unitCode;
		private string bookCode;
		private string subjectCode;

		/// <summary>
		/// 保存老的BCode
		/// </summary>
		private string oldBookCode;

		/// <summary>
		/// 搜索器
		/// </summary>
		private SearchStepsBase searchSteps;


		public ResourceItemFilter Filter { get; set; }

		/// <summary>
		/// 构造函数
		/// </summary>
		public Strategy_SearchView_WithUnitAndFilter() 
		{
			SetProperties();
		}

		/// <summary>
		/// 查询资源
		/// </summary>
		/// <param name="paramData">查询参数</param> 
		/// <param name="resultData">输出结果</param>
		public override void QueryResources(Object paramData, Object resultData)
		{
			//首先设置属性
			SetProperties();

			// The steps object is created on the first query, and again whenever the book code
			// differs from the one it was chosen for. Whether a book code is set at that moment
			// picks the WithBook or WithoutBook variant.
			if (searchSteps == null || oldBookCode != bookCode)
			{
				if (searchSteps != null)
				{
					searchSteps.RefreshResourceItemsHandler -= RefreshResourceItemsHandler;
					searchSteps.Dispose();
				}

				// Records the code the new steps object is built for; SetProperties turns a null
				// book code into "", so an unset book compares as "".
				oldBookCode = ( bookCode == null ? null : bookCode.Clone().ToString());

				if (string.IsNullOrEmpty(bookCode))
				{
					searchSteps = new SearchStep_WithoutBook();
				}
				else
				{
					searchSteps = new SearchStep_WithBook();
				}
			}

			// The handler is added only when nothing is attached, so repeated queries do not
			// subscribe twice, and a new steps object gets it on its first query.
			if (searchSteps.RefreshResourceItemsHandler == null)
			{
				searchSteps.RefreshResourceItemsHandler += RefreshResourceItemsHandler;
			}

            searchSteps.SearchSteps(paramData, resultData);
			
			// resultData must be a SearchResultData; any other object makes the as-cast null and
			// these lines throw.
			this.SearchResultList = (resultData as SearchResultData).AllHasDisplayedRes;
		
			this.SearchedResCount =	(resultData as SearchResultData).AllHasDisplayedRes.Count;
            this.NoResources = (resultData as SearchResultData).NoResources;
		}

        /// <summary>
        ///   查询更多资源
        /// </summary>
        /// <param name="paramData"></param>
        /// <param name="resultData"></param>
        public override void QueryMoreResources(object paramData, object resultData)
        {
			//首先设置属性
			SetProperties();

			// Unlike QueryResources, an existing steps object is reused here even if the book code
			// has changed.
			if (searchSteps == null)
			{
				if (string.IsNullOrEmpty(bookCode))
				{
					searchSteps = new SearchStep_WithoutBook();
				}
				else
				{
					searchSteps = new SearchStep_WithBook();
				}
			}

			if (searchSteps.RefreshResourceItemsHandler == null)
			{
				searchSteps.RefreshResourceItemsHandler += RefreshResourceItemsHandler;
			}

			searchSteps.SearchSteps(paramData, resultData);

			this.SearchResultList = (resultData as SearchResultData).AllHasDisplayedRes;

			this.SearchedResCount = (resultData as SearchResultData).AllHasDisplayedRes.Count;
			this.NoResources = (resultData as SearchResultData).NoResources;

        }

		/// <summary>
		/// 清空状态
		/// </summary>
		public override void  ClearState()
		{
			// Resets to zero, empty strings and All, but keeps the steps object and its
			// subscription for the next query.
			SearchedResCount = 0;
			if (SearchResultList != null)
			{
				SearchResultList.Clear();
			}
		
			if (searchSteps != null)
			{
				searchSteps.ClearState();
			}

			NoResources = false;
			Filter = ResourceItemFilter.All;
			OriginalKeyword = string.Empty;
			bookCode = string.Empty;
			subjectCode = string.Empty;
			unitCode = string.Empty;
		}

		public override void Dispose()
		{
			// The handler is removed before disposing, so the steps object no longer calls back
			// into this strategy.
			if (searchSteps != null)
			{
				searchSteps.RefreshResourceItemsHandler -= RefreshResourceItemsHandler;
				searchSteps.Dispose();


			}
			SearchedResCount = 0;
			if (SearchResultList != null)
			{
				SearchResultList.Clear();
			}
			NoResources = false;
			Filter = ResourceItemFilter.All;
			OriginalKeyword = null;
			bookCode = null;
			subjectCode = null;
			unitCode = null;
		}

		/// <summary>
		/// 刷新各入口的属性
		/// </summary>
		private void SetProperties(string originalKeyword)
		{
			// Same as the parameterless overload, but also stores the keyword.
			OriginalKeyword = originalKeyword;
			bookCode = GlobalVariables.Instance.CurrentBookCode == null ? "" : GlobalVariables.Instance.CurrentBookCode;
			subjectCode = GetSubjectCode(bookCode);
			// The unit code is read only when a book code is set, and
			// GlobalVariables.Instance.CurrentUnit must then not be null.
			unitCode = string.IsNullOrEmpty(bookCode) ? "" : GlobalVariables.Instance.CurrentUnit.Code;
		}

		/// <summary>
		/// 刷新各入口的属性
		/// </summary>
		private void SetProperties()
		{
			bookCode = GlobalVariables.Instance.CurrentBookCode == null ? "" : GlobalVariables.Instance.CurrentBookCode;
			// 学科取当前的本册的学科
            subjectCode = GetSubjectCode(bookCode);

			unitCode = string.IsNullOrEmpty(bookCode) ? "" : GlobalVariables.Instance.CurrentUnit.Code;
		}

		/// <summary>
		/// 取学科缩写
		/// </summary>
		/// <param name="bookCode">本册编码</param>
		/// <returns></returns>
		private string GetSubjectCode(string bookCode)
		{
			string subjectCode = string.Empty;

			// Only a 12-character code yields a subject: the two characters at positions 2 and 3.
			// Example: "ABCDEFGHIJKL" gives "CD"; any other length, or an empty code, gives "".
			if (string.IsNullOrEmpty(bookCode) || bookCode.Length != 12)
			{
				return subjectCode;
			}

			subjectCode = bookCode.Substring(2, 2);
			return subjectCode;
		}
	}
}
