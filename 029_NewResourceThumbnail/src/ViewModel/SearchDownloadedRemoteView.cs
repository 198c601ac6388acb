/*
 * Search view over remote resources that are already downloaded. A request with SearchIndex 1 runs
 * the query once and splits the results into pages. Each request then passes the page for its
 * SearchIndex, or an empty list, to SearchHelper.SearchWithLimitCount. ClearState drops the cached
 * pages, so paging must restart at index 1.
 */
using System.Collections.Generic;
using Model;

namespace NewResourceThumbnail.ViewModel
{
    public class SearchDownloadedRemoteView : SearchElementViewBase
    {
        // 保存当前搜索的资源

        private List<List<ResourceItem>> DownloadedRemoteResWithPageIndex;

        public override void Search(object parasData, object transData)
        {
            if (SearchIndex == 1)
            {
                int totalCount = 0;
                // 搜索的第一个视图的话 就进行本机资源数数量的查询
                SearchParamsData searchParamsData = parasData as SearchParamsData;
                string keyWords = searchParamsData.OriginalKeyword;
                ResourceQueryParams queryParams = ParamConvert.GetResourceQueryParams(searchParamsData, ResourcePosition.DownloadedRemote);
                List<ResourceIndex> downloadedIndex = DataAccess_SearchView.SearchDownloaded(ResourceCategory.Remote, queryParams, ref totalCount, -1, 20);
                // 转换并分页
                List<ResourceItem> downloadedRes = SearchHelper.Convert2ResourceItems(downloadedIndex);
                // TotalCount is the number of converted items, not the totalCount value returned
                // by the query.
                TotalCount = downloadedRes.Count;
                DownloadedRemoteResWithPageIndex = SearchHelper.Convert2ItemsWithPageIndex(downloadedRes);
            }

            // SearchIndex is 1-based: with 3 pages, index 2 reads the second page and index 4 gets
            // an empty list.
            if (DownloadedRemoteResWithPageIndex != null && DownloadedRemoteResWithPageIndex.Count > this.SearchIndex - 1)
            {
                // The ref here updates only this method's transData parameter, not the variable
                // held by whoever called Search.
                SearchHelper.SearchWithLimitCount(parasData, DownloadedRemoteResWithPageIndex[this.SearchIndex - 1], ref transData, this);
            }
            else
            {
                SearchHelper.SearchWithLimitCount(parasData, new List<ResourceItem>(), ref transData, this);
            }
        }

        public override Steps step
        {
            get { return Steps.SearchDownloadedRemoteView; }
        }

        public override void ClearState()
        {
            base.ClearState();

            if (this.DownloadedRemoteResWithPageIndex != null)
            {
                this.DownloadedRemoteResWithPageIndex.Clear();
                this.DownloadedRemoteResWithPageIndex = null;
            }
        }
    }
}
