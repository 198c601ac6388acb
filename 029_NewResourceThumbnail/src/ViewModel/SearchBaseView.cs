/*
 * Search step over local base content. On the first page it queries poems, dictionary entries,
 * English words and virtual experiments, as the filter allows, then splits the combined list into
 * pages. Later calls hand these pages, one per SearchIndex, to SearchHelper.SearchWithLimitCount,
 * which shows up to the display limit and picks the next step. The dictionary filter skips paging
 * and passes all its results straight to the view and then to the next step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;

namespace NewResourceThumbnail.ViewModel
{
    public class SearchBaseView : SearchElementViewBase
    {
        /// <summary>
        /// Pages cached by the first-page query; null before that query and after ClearState.
        /// </summary>
        private List<List<ResourceItem>> BaseResWithPageIndex = null;

        #region 重写方法...
        public override void Search(object parasData, object transData)
        {
            List<ResourceItem> currentViewSearchedRes = new List<ResourceItem>();
            SearchParamsData data = parasData as SearchParamsData;
            // parasData must be a SearchParamsData. The keyword is read outside the try, so
            // another type throws to the caller rather than being logged.
            string originalKeyword = data.OriginalKeyword;
            try
            {
                if (SearchIndex == 1)
                {
                    ResourceItemFilter filter = data.Filter;
                    if (filter == ResourceItemFilter.Poem || filter == ResourceItemFilter.All)
                    {
                        currentViewSearchedRes = currentViewSearchedRes.Concat(DataAccess_SearchView.SearchPoems(originalKeyword)).ToList();
                    }
                    // The dictionary filter runs two queries, SearchMatts and then SearchEnWord,
                    // and appends their results in that order.
                    if (filter == ResourceItemFilter.Dictionary || filter == ResourceItemFilter.All)
                    {
                        currentViewSearchedRes = currentViewSearchedRes.Concat(DataAccess_SearchView.SearchMatts(originalKeyword)).ToList();
                    }
                    if (filter == ResourceItemFilter.Dictionary || filter == ResourceItemFilter.All)
                    {
                        currentViewSearchedRes = currentViewSearchedRes.Concat(DataAccess_SearchView.SearchEnWord(originalKeyword)).ToList();
                    }
                    if (filter == ResourceItemFilter.VirExpriment || filter == ResourceItemFilter.All)
                    {
                        currentViewSearchedRes = currentViewSearchedRes.Concat(DataAccess_SearchView.SearchVirExpriment(originalKeyword)).ToList();
                    }
                    TotalCount = currentViewSearchedRes.Count;
                    if (filter == ResourceItemFilter.Dictionary)
                    {
                        // All dictionary results go to the view at once. AllHasDisplayedRes is
                        // replaced, not appended to, and the next step is recorded before that
                        // step is searched.
                        RefreshItemsHandler(currentViewSearchedRes);

                        SearchResultData resultData = transData as SearchResultData;
                        resultData.nextStep = nextStepView.step;
                        resultData.AllHasDisplayedRes = currentViewSearchedRes;

                        nextStepView.Search(parasData, transData);
                        return;
                    }
                    BaseResWithPageIndex = SearchHelper.Convert2ItemsWithPageIndex(currentViewSearchedRes);
                }
                // Later calls reuse the cached pages. Past the last page, or with nothing cached,
                // an empty list is passed, which still runs the display and paging bookkeeping.
                if (BaseResWithPageIndex != null && BaseResWithPageIndex.Count > SearchIndex - 1)
                {
                    SearchHelper.SearchWithLimitCount(parasData, BaseResWithPageIndex[SearchIndex - 1], ref transData, this);
                }
                else
                {
                    SearchHelper.SearchWithLimitCount(parasData, new List<ResourceItem>(), ref transData, this);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("SearchBaseView.Search Error[{0}]", ex.Message);
            }
        }
        public override Steps step
        {
            get { return Steps.SearchBaseView; }
        }
        /// <summary>
        /// Also drops the cached pages, so the next first-page call queries again.
        /// </summary>
        public override void ClearState()
        {
            base.ClearState();
            if (BaseResWithPageIndex != null)
            {
                BaseResWithPageIndex.Clear();
                BaseResWithPageIndex = null;
            }
        }
        #endregion
    }
}
