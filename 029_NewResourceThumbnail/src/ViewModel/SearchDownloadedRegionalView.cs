/*
 * Serves downloaded regional resources page by page. Page 1 (SearchIndex 1) runs the one query,
 * converts the results and caches them split into pages. Later pages read from that cache, and an
 * absent page or cache passes an empty list to SearchWithLimitCount. ClearState drops the cache.
 */
using Model;
using System.Collections.Generic;

namespace NewResourceThumbnail.ViewModel
{
	public class SearchDownloadedRegionalView : SearchElementViewBase
	{
		private List<List<ResourceItem>> DownloadedRegionalResWithPageIndex;

		public override Steps step
		{
			get
			{
				return Steps.SearchDownloadedRegionalView;
			}
		}

		public override void Search(object parasData, object transData)
		{
			if (SearchIndex == 1)
			{
				int totalCount = 0;
				SearchParamsData searchParamsData = parasData as SearchParamsData;
				string originalKeyword = searchParamsData.OriginalKeyword;
				ResourceQueryParams searchParams = ParamConvert.GetResourceQueryParams(searchParamsData, ResourcePosition.DownloadedRegional);
				List<ResourceIndex> resourceIndecies = DataAccess_SearchView.SearchDownloaded(ResourceCategory.Regional, searchParams, ref totalCount, -1, 20);
				List<ResourceItem> list = SearchHelper.Convert2ResourceItems(resourceIndecies);
				// Counts the converted items; the totalCount filled by SearchDownloaded is not
				// used.
				base.TotalCount = list.Count;
				DownloadedRegionalResWithPageIndex = SearchHelper.Convert2ItemsWithPageIndex(list);
			}
			// For example, 2 cached pages with SearchIndex 3 fail here (2 > 2 is false) and pass
			// an empty list; so does any page requested before page 1 has built the cache.
			if (DownloadedRegionalResWithPageIndex != null && DownloadedRegionalResWithPageIndex.Count > SearchIndex - 1)
			{
				SearchHelper.SearchWithLimitCount(parasData, DownloadedRegionalResWithPageIndex[SearchIndex - 1], ref transData, this);
			}
			else
			{
				SearchHelper.SearchWithLimitCount(parasData, new List<ResourceItem>(), ref transData, this);
			}
		}

		public override void ClearState()
		{
			base.ClearState();
			// Dropping the cache means only a new page-1 search fills it again.
			if (DownloadedRegionalResWithPageIndex != null)
			{
				DownloadedRegionalResWithPageIndex.Clear();
				DownloadedRegionalResWithPageIndex = null;
			}
		}
	}
}
