/*
 * Shared paging and display logic for the chained search steps. Each step feeds its current page
 * of results to SearchWithLimitCount, which removes items already searched and merges leftovers
 * from the previous call. It shows at most LimitMaxCountEachSearch new items per run, then picks
 * either this step's next page or the next step in the chain. State between calls lives in the
 * SearchResultData passed along (leftover items, display counter, displayed items, next step,
 * cached gateway checks) and in each step's SearchIndex and TotalCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;

namespace NewResourceThumbnail.ViewModel
{
    public class SearchHelper
    {
        public const int LimitMinCountEachSearch = 5;
        private static int? _LimitMaxCountEachSearch = null;

        /// <summary>
        /// Read from configuration once, defaulting to 40, then cached for the process. A value
        /// that is not an integer makes int.Parse throw.
        /// </summary>
        public static int LimitMaxCountEachSearch {
            get
            {
                if (_LimitMaxCountEachSearch == null)
                {
                    _LimitMaxCountEachSearch = int.Parse(WhiteboardModel.GlobalVariables.Instance.ReadConfig("LimitMaxCountEachSearch", 40).ToString());
                }
                return (int)_LimitMaxCountEachSearch;
            }
        }
        /// <summary>
        /// Page size used for database queries and for counting a step's pages; it equals the
        /// display limit.
        /// </summary>
        public static int LimitCount_DataBase
        {
            get
            {
                return LimitMaxCountEachSearch;
            }
        }
        #region 公开成员...
        //检查网环境
        public static bool CheckGatewayAvailable(ResourceCategory category)
        {
            bool result = false;
            try
            {
                // Any exception from the check or the log call yields false.
                result = ResourceIO.ResourceAccess.IsGatewayAvailable(category);
                Logger.Log.Info("检测{0}网络环境：{1} !!!", category.ToString(), result ? "可用" : "不可用");
            }
            catch (Exception)
            {
                Logger.Log.Error("检测{0}网络环境：{1} !!!", category.ToString(), result ? "可用" : "不可用");
                result = false;
            }
            return result;
        }

        //获取网络环境是否可用
        public static bool GetNetAvailable(SearchResultData data, ResourceCategory category)
        {
            bool result = false;
            // Each category is checked at most once per SearchResultData; later calls reuse the
            // stored answer.
            if (!data.IsNetAvailables.ContainsKey(category))
            {
                data.IsNetAvailables.Add(category, SearchHelper.CheckGatewayAvailable(category));
            }
            result = data.IsNetAvailables[category];
            return result;
        }

        //去掉已经搜索过的记录
        public static List<ResourceItem> RemoveHasSearchedRes(List<ResourceItem> resources, List<ResourceItem> searchedResultList)
        {
            List<ResourceItem> result = new List<ResourceItem>();
            // Items without a ResourceIndex source are always kept, and duplicates within
            // resources are not removed.
            foreach (var item in resources)
            {
                bool hasSearched = HasSearched(item, searchedResultList);
                if (!hasSearched)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        //将取出的资源转换成条目
        public static List<ResourceItem> Convert2ResourceItems(List<ResourceIndex> indexes)
        {
            List<ResourceItem> result = new List<ResourceItem>();
            // A null list gives an empty result.
            if (indexes != null)
            {
                foreach (var item in indexes)
                {
                    result.Add(new ResourceItem(item));
                }
            }
            return result;
        }

        //根据查询数据库获取的资源和搜索顺序进行资源分类并进行数据库查询翻页和显示刷新
        public static void SearchWithLimitCount(object parasData, List<ResourceItem> currentAccessDataBaseRes, ref object transData, SearchElementViewBase searchElem)
        {
            Logger.Log.Info("正在搜索 {0},SearchIndex = {1},在当前数据库中，本页搜索到[{2}]个资源，当前数据库总共有资源totalCount = {3} ", searchElem.step.ToString(), searchElem.SearchIndex, currentAccessDataBaseRes.Count, searchElem.TotalCount);
            SearchResultData data = transData as SearchResultData;
            List<ResourceItem> filterRes = SearchHelper.RemoveHasSearchedRes(currentAccessDataBaseRes, data.AllHasSearchedResult);
            // Leftovers from the previous call come first, so items cached earlier are shown
            // before this page.
            List<ResourceItem> SumList = data.RemainRes.Concat(filterRes).ToList();
            data.RemainRes.Clear();

            int i = 0;
            for (i = 0; i < SumList.Count; i++)
            {
                // HasNewDisplayedResCount counts across every step in one run (SearchSteps resets
                // it), so once earlier steps have shown the limit, everything here goes to
                // RemainRes. Example with limit 40 and 15 already shown: of 30 items, 25 are shown
                // and 5 are kept.
                if (i < SearchHelper.LimitMaxCountEachSearch && data.HasNewDisplayedResCount < SearchHelper.LimitMaxCountEachSearch)
                {
                    data.CurrentNeedDisplayRes.Add(SumList[i]);
                    data.HasNewDisplayedResCount++;
                }
                else
                {
                    data.RemainRes.Add(SumList[i]);
                }
            }

            // The page count is TotalCount divided by the page size, rounded up, with at least one
            // page. With page size 40, 85 gives 85/40+1 = 3; 80 gives 3 and then 2, because 80 %
            // 40 is 0; and 0 gives 1.
            int totalPageCount = searchElem.TotalCount / SearchHelper.LimitCount_DataBase + 1;
            if (searchElem.TotalCount != 0 && searchElem.TotalCount % SearchHelper.LimitCount_DataBase == 0)
            {
                totalPageCount--;
            }
            // hasNext is true once SearchIndex has reached this step's last page. The chain then
            // moves to the next step view, or to SearchEndView when there is none. Otherwise this
            // step stays next and its index advances.
            bool hasNext = ((totalPageCount <= searchElem.SearchIndex) ? true : false);
            if (hasNext)
            {
                if (searchElem.nextStepView != null)
                {
                    data.nextStep = searchElem.nextStepView.step;
                }
                else
                {
                    data.nextStep = Steps.SearchEndView;
                }
            }
            else
            {
                data.nextStep = searchElem.step;
                searchElem.SearchIndex++;
            }
            // The handler is called even when the list is empty.
            searchElem.RefreshItemsHandler(data.CurrentNeedDisplayRes);

            data.AllHasDisplayedRes = data.AllHasDisplayedRes.Concat(data.CurrentNeedDisplayRes).ToList();
            data.CurrentNeedDisplayRes.Clear();
            Logger.Log.Info("本次新展示出来的资源数：data.HasNewDisplayedResCount == {0}", data.HasNewDisplayedResCount);
            Logger.Log.Info("本次展示后缓存下来的资源数：data.RemainRes == {0}", data.RemainRes.Count);
            // Below the display limit the search continues at once, recursing into the next step
            // or into this step's next page. It stops when the limit is met or when a finished
            // step has no next view.
            if (data.HasNewDisplayedResCount < SearchHelper.LimitMaxCountEachSearch)
            {
                if (hasNext) { if (searchElem.nextStepView != null) { searchElem.nextStepView.Search(parasData, transData); } }
                else { searchElem.Search(parasData, transData); }
            }
        }

        public static List<List<ResourceItem>> Convert2ItemsWithPageIndex(List<ResourceItem> CurrentViewSearchedRes)
        {
            List<List<ResourceItem>> result = new List<List<ResourceItem>>();
            // The page count is the item count divided by the limit, rounded up. With limit 40, 85
            // items give 3 pages of 40, 40 and 5, and 0 items give no pages.
            int totalPageCount = CurrentViewSearchedRes.Count / SearchHelper.LimitMaxCountEachSearch + 1;
            if (CurrentViewSearchedRes.Count % SearchHelper.LimitMaxCountEachSearch == 0)
            {
                totalPageCount--;
            }
            for (int i = 0; i < totalPageCount; i++)
            {
                result.Add(new List<ResourceItem>());
            }
            int index = 0;

            foreach (var item in CurrentViewSearchedRes)
            {
                result[index].Add(item);
                if (result[index].Count >= SearchHelper.LimitMaxCountEachSearch)
                { index++; }
            }
            return result;
        }
        #endregion

        #region 私有方法...
        /// <summary>
        /// Matches by ResourceIndex.ID. An item without a ResourceIndex source is never treated as
        /// searched, and an error on one cached entry is logged and skipped.
        /// </summary>
        private static bool HasSearched(ResourceItem item, List<ResourceItem> searchedResultList)
        {
            try
            {
                ResourceIndex index = item.SourceData as ResourceIndex;
                if (index == null) return false;
                foreach (var cache in searchedResultList)
                {
                    try
                    {
                        ResourceIndex cacheIndex = cache.SourceData as ResourceIndex;
                        if (cacheIndex == null) continue;
                        if (cacheIndex.ID.Equals(index.ID))
                        {
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error("SearchHelper.HasSearched Error[{0}]", ex.Message);
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("SearchHelper.HasSearched Error[{0}]", ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Asks ResourceIO.ResourceAccess whether the resource with this ID and category is
        /// downloaded. A source that is not a ResourceIndex, or any exception, gives false.
        /// </summary>
        private static bool HasDownloaded(ResourceItem item, List<ResourceItem> searchedResultList)
        {
            try
            {
                ResourceIndex index = item.SourceData as ResourceIndex;
                if (index == null) return false;
                if (ResourceIO.ResourceAccess.IsResourceDownloaded(index.ID, index.Category)) return true;
                return false;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("SearchHelper.HasSearched Error[{0}]", ex.Message);
                return false;
            }
        }
        #endregion
    }
}
