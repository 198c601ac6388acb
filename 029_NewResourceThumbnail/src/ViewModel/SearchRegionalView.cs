/*
 * Regional step of the search chain: when the network check for the regional category passes, it
 * fetches one page of regional results starting at SearchIndex and limited to LimitCount_DataBase,
 * records the reported TotalCount and converts the results to ResourceItems.
 */
using System.Collections.Generic;
using Model;
using WhiteboardModel;

namespace NewResourceThumbnail.ViewModel
{
    public class SearchRegionalView : SearchElementViewBase
    {
        public override void Search(object parasData, object transData)
        {
            List<ResourceItem> resourceItems = new List<ResourceItem>();
            if (SearchHelper.GetNetAvailable(transData as SearchResultData, ResourceCategory.Regional))
            {
                int count = 0;
                SearchParamsData paras = parasData as SearchParamsData;
                ResourceQueryParams resourcesQueryParams =
                    ParamConvert.GetResourceQueryParams(paras, ResourcePosition.Regional);
                List<ResourceIndex> resourceIndexs = DataAccess_SearchView.SearchNet(ResourceCategory.Regional, resourcesQueryParams, ref count, this.SearchIndex, SearchHelper.LimitCount_DataBase);
                this.TotalCount = count;
                resourceItems = SearchHelper.Convert2ResourceItems(resourceIndexs);
            }
            // Called in both cases; with no network the list is empty and TotalCount keeps its
            // previous value.
            SearchHelper.SearchWithLimitCount(parasData, resourceItems, ref transData, this);
        }

        public override Steps step
        {
            get
            {
                return Steps.SearchRegionalView;
            }
        }   
    }
}
