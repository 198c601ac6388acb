/*
 * A search step over downloaded school resources that queries on the first page and serves the
 * cached pages afterwards.
 */
using System.Collections.Generic;
using Model;
using System.Windows;
using CommonUtils;

namespace NewResourceThumbnail.ViewModel
{
    public class SearchDownloadedSchoolView : SearchElementViewBase
    {
        private List<List<ResourceItem>> DownloadedSchoolResWithPageIndex;

        public override void Search(object parasData, object transData)
        {
            if (this.SearchIndex == 1)
            {
                int tempCount = 0;
                SearchParamsData paras = parasData as SearchParamsData;
                string keyWord = paras.OriginalKeyword;
                ResourceQueryParams queryParams = ParamConvert.GetResourceQueryParams(paras, ResourcePosition.DownloadedSchool);
                // The count returned through tempCount is not used; TotalCount comes from the
                // converted items instead.
                List<ResourceIndex> resIndex = DataAccess_SearchView.SearchDownloaded(ResourceCategory.School, queryParams, ref tempCount, -1, 20);
                List<ResourceItem> milefenItems = SearchHelper.Convert2ResourceItems(resIndex);
                TotalCount = milefenItems.Count;
                DownloadedSchoolResWithPageIndex = SearchHelper.Convert2ItemsWithPageIndex(milefenItems);
            }

            // Later SearchIndex values read the cached page at SearchIndex - 1; past the last
            // page, or before any query, an empty list is passed on.
            if (DownloadedSchoolResWithPageIndex != null && DownloadedSchoolResWithPageIndex.Count > (this.SearchIndex - 1))
                SearchHelper.SearchWithLimitCount(parasData, DownloadedSchoolResWithPageIndex[this.SearchIndex - 1], ref transData, this);
            else
                SearchHelper.SearchWithLimitCount(parasData, new List<ResourceItem>(), ref transData, this);
        }

        public override Steps step
        {
            get { return Steps.SearchDownloadedSchoolView; }
        }

        public override void ClearState()
        {
            // Unlike SearchDemoView, this also drops the list, so the null check in Search sends
            // an empty list until page 1 queries again.
            base.ClearState();
            if (DownloadedSchoolResWithPageIndex != null)
            {
                DownloadedSchoolResWithPageIndex.Clear();
                DownloadedSchoolResWithPageIndex = null;
            }
        }
    }
}
