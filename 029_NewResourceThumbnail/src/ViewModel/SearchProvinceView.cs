/*
 * Queries the network for one page of provincial resources when SearchHelper reports the network
 * available for Provinces; otherwise it passes an empty list on. Nothing is cached between pages.
 */
using Model;
using System.Collections.Generic;

namespace NewResourceThumbnail.ViewModel
{
	public class SearchProvinceView : SearchElementViewBase
	{
		public override Steps step
		{
			get
			{
				return Steps.SearchProvinceView;
			}
		}

		public override void Search(object parasData, object transData)
		{
			List<ResourceItem> list = new List<ResourceItem>();
			if (SearchHelper.GetNetAvailable(transData as SearchResultData, ResourceCategory.Provinces))
			{
				int totalCount = 0;
				SearchParamsData searchParamsData = parasData as SearchParamsData;
				string originalKeyword = searchParamsData.OriginalKeyword;
				ResourceQueryParams searchParams = ParamConvert.GetResourceQueryParams(searchParamsData, ResourcePosition.Province);
				// SearchIndex is passed directly as the page and LimitCount_DataBase as the page
				// size; TotalCount then takes the server's count, not the page length.
				List<ResourceIndex> searchResult = DataAccess_SearchView.SearchNet(ResourceCategory.Provinces, searchParams, ref totalCount, SearchIndex, SearchHelper.LimitCount_DataBase);
				base.TotalCount = totalCount;
				list = SearchHelper.Convert2ResourceItems(searchResult);
			}
			SearchHelper.SearchWithLimitCount(parasData, list, ref transData, this);
		}
	}
}
