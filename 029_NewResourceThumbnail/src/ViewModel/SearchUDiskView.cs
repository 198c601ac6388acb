/*
 * Search step over U-disk resources. On the first page it searches by keyword with a regex built
 * from the filter, records the total and splits the results into pages of LimitMaxCountEachSearch.
 * Each call then hands page SearchIndex to SearchHelper.SearchWithLimitCount, which may advance
 * SearchIndex and call back in. ClearState also drops the cached pages.
 */
using System.Collections.Generic;
using Model;

namespace NewResourceThumbnail.ViewModel
{
    public class SearchUDiskView : SearchElementViewBase
    {
        private List<List<ResourceItem>> UDiskResWithPageIndex = null;

        #region 重写方法...
        public override void Search(object parasData, object transData)
        {
            List<ResourceItem> currentViewSearchedRes = new List<ResourceItem>();
            if (SearchIndex == 1)
            {
                SearchParamsData paras = parasData as SearchParamsData;
                System.Text.RegularExpressions.Regex regex = ParamConvert.GetRegexByFilter(paras.Filter);
                currentViewSearchedRes = DataAccess_SearchView.SearchUDiskRes(paras.OriginalKeyword, regex);
                TotalCount = currentViewSearchedRes.Count;
                UDiskResWithPageIndex = SearchHelper.Convert2ItemsWithPageIndex(currentViewSearchedRes);
            }
            // With 85 results and limit 40 there are 3 pages, so SearchIndex 1 to 3 pick a page,
            // while SearchIndex 4, or an empty cache, passes an empty list.
            if (UDiskResWithPageIndex != null && UDiskResWithPageIndex.Count > SearchIndex - 1)
            {
                SearchHelper.SearchWithLimitCount(parasData, UDiskResWithPageIndex[SearchIndex - 1], ref transData, this);
            }else
            {
                SearchHelper.SearchWithLimitCount(parasData, new List<ResourceItem>(), ref transData, this);
            }
        }
        #endregion

        #region ISearchStep 成员...
        public override Steps step
        {
            get { return Steps.SearchUDiskView; }
        }
        public override void ClearState()
        {
            base.ClearState();
            if (UDiskResWithPageIndex != null)
            {
                UDiskResWithPageIndex.Clear();
                UDiskResWithPageIndex = null;
            }
        }
        #endregion
    }
}
