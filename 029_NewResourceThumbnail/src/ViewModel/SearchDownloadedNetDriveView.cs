/*
 * A search step for downloaded network-drive resources. Unlike the server-paged steps, it fetches
 * the whole matching set once, when SearchIndex is 1, splits it into pages, and serves later
 * SearchIndex values from that cached list. ClearState drops the cache together with the base
 * state.
 */
using System.Collections.Generic;
using Model;

namespace NewResourceThumbnail.ViewModel
{
    public class SearchDownloadedNetDriveView : SearchElementViewBase
    {
        /// <summary>
        /// Pages of the page-1 result; entry n-1 holds page n.
        /// </summary>
        private List<List<ResourceItem>> DownloadedNetDriveResWithPageIndex;

        public override void Search(object parasData, object transData)
        {
            if (SearchIndex == 1)
            {
                int totalCount = 0;
                ResourceQueryParams queryParams = ParamConvert.GetResourceQueryParams(parasData as SearchParamsData, ResourcePosition.DownloadedNetDrive);
                // TotalCount is taken from the number of items fetched, not from the totalCount
                // that the query fills in.
                List<ResourceItem> downloadedRes = SearchHelper.Convert2ResourceItems(DataAccess_SearchView.SearchDownloaded(ResourceCategory.NetDrive, queryParams, ref totalCount, -1, 20));
                TotalCount = downloadedRes.Count;
                DownloadedNetDriveResWithPageIndex = SearchHelper.Convert2ItemsWithPageIndex(downloadedRes);
            }
            // A page past the cached range, or a missing cache because page 1 never ran here,
            // passes an empty list to SearchWithLimitCount instead.
            if (DownloadedNetDriveResWithPageIndex != null && DownloadedNetDriveResWithPageIndex.Count > SearchIndex - 1)
                SearchHelper.SearchWithLimitCount(parasData, DownloadedNetDriveResWithPageIndex[SearchIndex - 1], ref transData, this);
            else
                SearchHelper.SearchWithLimitCount(parasData, new List<ResourceItem>(), ref transData, this);
        }

        public override Steps step
        {
            get { return Steps.SearchDownloadedNetDriveView; }
        }

        public override void ClearState()
        {
            base.ClearState();
            DownloadedNetDriveResWithPageIndex = null;
        }
    }
}
