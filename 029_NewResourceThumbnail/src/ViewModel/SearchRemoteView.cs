/*
 * Search step for remote resources. When the gateway for ResourceCategory.Remote is reachable, it
 * queries the network for page SearchIndex of size LimitCount_DataBase, stores the reported total
 * in TotalCount and converts the indexes to items. Otherwise it passes an empty list and leaves
 * TotalCount as it was. Either way, SearchWithLimitCount then handles display and the next step.
 */
using System.Collections.Generic;
using Model;

namespace NewResourceThumbnail.ViewModel
{
    public class SearchRemoteView : SearchElementViewBase
    {
        #region 重写方法...
        public override void Search(object parasData, object transData)
        {
            List<ResourceItem> aimList = new List<ResourceItem>();
            if (SearchHelper.GetNetAvailable(transData as SearchResultData, ResourceCategory.Remote))
            {
                int totalCount = 0;
                SearchParamsData paras = parasData as SearchParamsData;
                string KeyWord = paras.OriginalKeyword;
                ResourceQueryParams qryparas = ParamConvert.GetResourceQueryParams(paras, ResourcePosition.Remote);
                List<ResourceIndex> findResult = DataAccess_SearchView.SearchNet(ResourceCategory.Remote, qryparas, ref totalCount, SearchIndex, SearchHelper.LimitCount_DataBase);
                TotalCount = totalCount;
                aimList = SearchHelper.Convert2ResourceItems(findResult);
            }
            SearchHelper.SearchWithLimitCount(parasData, aimList, ref transData, this);
        }
        #endregion

        #region ISearchStep 成员...
        public override Steps step
        {
            get { return Steps.SearchRemoteView; }
        }
        #endregion
    }
}
