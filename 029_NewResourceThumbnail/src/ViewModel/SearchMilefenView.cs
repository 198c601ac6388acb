/*
 * A search step for the mileFen network category. When SearchHelper reports that source as
 * available, it queries page SearchIndex with at most LimitCount_DataBase results and keeps the
 * server's total. Otherwise it passes an empty list. Either way, the list and the shared transData
 * go through SearchWithLimitCount.
 */
using System.Collections.Generic;
using Model;

namespace NewResourceThumbnail.ViewModel
{
    public class SearchMilefenView : SearchElementViewBase
    {
        public override void Search(object parasData, object transData)
        {
            List<ResourceItem> aimList = new List<ResourceItem>();
            if (SearchHelper.GetNetAvailable(transData as SearchResultData, ResourceCategory.mileFen))
            {
                int totalCount = 0;
                ResourceQueryParams qryparas = ParamConvert.GetResourceQueryParams(parasData as SearchParamsData, ResourcePosition.Milefen);
                List<ResourceIndex> findResult = DataAccess_SearchView.SearchNet(ResourceCategory.mileFen, qryparas, ref totalCount, SearchIndex, SearchHelper.LimitCount_DataBase);
                // When the network check fails, TotalCount keeps whatever value it had before.
                TotalCount = totalCount;
                aimList = SearchHelper.Convert2ResourceItems(findResult);
            }
            SearchHelper.SearchWithLimitCount(parasData, aimList, ref transData, this);
        }

        public override Steps step
        {
            get { return Steps.SearchMilefenView; }
        }
    }
}
