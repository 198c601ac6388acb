/*
 * A search step over demo resources that queries once and then serves the results page by page.
 */
using System.Collections.Generic;
using Model;
using System.Windows;
using CommonUtils;

namespace NewResourceThumbnail.ViewModel
{
    public class SearchDemoView : SearchElementViewBase
    {
        private List<List<ResourceItem>> DemoResWithPageIndex;

        public override void Search(object parasData, object transData)
        {
            // Only the first page runs the query; it stores the total and splits the matches into
            // pages kept for later calls with a higher SearchIndex.
            if (this.SearchIndex == 1)
            {
                SearchParamsData paras = parasData as SearchParamsData;
                string keyWord = paras.OriginalKeyword;
                ResourceQueryParams queryParams = ParamConvert.GetResourceQueryParams(paras, ResourcePosition.Demo);
                List<ResourceItem> milefenItems = SearchHelper.Convert2ResourceItems(DataAccess_SearchView.SearchDemoRes(keyWord, queryParams));
                TotalCount = milefenItems.Count;
                DemoResWithPageIndex = SearchHelper.Convert2ItemsWithPageIndex(milefenItems);
            }

            // Serves page SearchIndex - 1 from the cache; a page past the end, or no cache, passes
            // an empty list, so with two cached pages SearchIndex 3 gets none.
            if (DemoResWithPageIndex != null && DemoResWithPageIndex.Count > (this.SearchIndex - 1))
                SearchHelper.SearchWithLimitCount(parasData, DemoResWithPageIndex[this.SearchIndex - 1], ref transData, this);
            else
                SearchHelper.SearchWithLimitCount(parasData, new List<ResourceItem>(), ref transData, this);
        }

        public override Steps step
        {
            get { return Steps.SearchDemoView; }
        }

        public override void ClearState()
        {
            base.ClearState();
            // Empties the page list but keeps the object, so every page is empty until the next
            // first-page query.
            if (DemoResWithPageIndex != null)
            {
                DemoResWithPageIndex.Clear();
            }
        }
    }
}
