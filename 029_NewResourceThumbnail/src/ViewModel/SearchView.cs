/*
 * Runs keyword resource searches on a background thread and feeds the results into the bound
 * ResourceItems list. As each search moves through Prepare, Searching and then Complete,
 * PartComplete, Error or Aborted, it raises ResourceSearchStateChanged. QueryResource resets
 * navigation history, the strategy and both search data objects, stops any previous search thread,
 * then starts DoResourceQuery; SearchMore later continues the same keyword through
 * DoSearchMoreResourceQuery. The strategy hands back batches through RefreshItems, which adds them
 * on the UI dispatcher only while the root search page is shown. searchParamsData,
 * searchResultData and searchStrategy are used by both the UI thread and the search thread, so
 * QueryResource resets them only after the old thread has been aborted and joined. OpenItem then
 * downloads the picked item, opens it as a card package, or raises it as selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using WhiteboardModel;
using NewResourceThumbnail.Common;
using NewResourceThumbnail.Event;
using IconUtil;
using ResourceIO;
using Model;

namespace NewResourceThumbnail.ViewModel
{
    internal sealed class SearchView : ResourceViewBase
    {
        private const int STEPWISE_SEARCH_PAGE_SIZE = 40;

        /// <summary>
        /// 资源搜索状态改变时触发
        /// </summary>
        public event EventHandler<ResourceSearchStateChangedEventArgs> ResourceSearchStateChanged;

        /// <summary>
        /// Created on the first read of FilterSource and reused afterwards.
        /// </summary>
        private ObservableCollection<ResourceItemFilter> _filterSource;
        /// <summary>
        /// Holds the search hits; the constructor, QueryResource and BackDir all point
        /// ResourceItems back at this list, so RefreshItems appends here whenever the root page is
        /// shown.
        /// </summary>
        private ObservableCollection<ResourceItem> _searchResultList;
        private readonly ObservableCollection<ResourceItem> _cardList;
        /// <summary>
        /// Keyword of the last QueryResource call, reused by SearchMore; it stays null until the
        /// first QueryResource.
        /// </summary>
        private string _originalKeyword;
        /// <summary>
        /// The single search thread tracked at a time: each query or more-query replaces it,
        /// AbortSearch clears it, and SearchMore reads its ThreadState to decide whether another
        /// may start.
        /// </summary>
        private Thread _searchThread;
        //搜索到的资源总个数
        private int _resTotalCount;
        /// <summary>
        /// The strategy is handed both objects on every query, and the search thread then reads
        /// searchResultData.nextStep and RemainRes to pick the final state; Dispose sets both to
        /// null.
        /// </summary>
        private SearchParamsData searchParamsData = new SearchParamsData();
        public SearchResultData searchResultData = new SearchResultData();

        private Model.ResourceQueryParams _queryParams;
        private readonly Dictionary<Model.ResourceCategory, SearchInfo> _searchInfos;

        //展示已搜索到个数
        private string txt_SearchingResources = "正在搜索资源";
        /// <summary>
        /// LoadThemes replaces the searching and no-result defaults from configuration, and every
        /// finished query overwrites txt_HasSearched with a formatted count.
        /// </summary>
        private string txt_HasSearched = "已搜索到大约";
        private string txt_Resources = "个资源";
        private string txt_CannotFindResources = "没有搜索到相关资源";

        #region SearchStrategy

        /// <summary>
        /// Performs the actual queries: QueryResources starts a fresh search and QueryMoreResources
        /// continues one. It reports SearchedResCount and delivers result batches through
        /// RefreshResourceItemsHandler.
        /// </summary>
        private StrategyQueryResourcesBase searchStrategy;

        #endregion

        public SearchView()
        {
            _searchResultList = new ObservableCollection<ResourceItem>();
            _cardList = new ObservableCollection<ResourceItem>();
            _searchInfos = new Dictionary<Model.ResourceCategory, SearchInfo>();

            // The bound list starts as the search result list, so batches arriving before any
            // navigation land in it.
            this.ResourceItems = _searchResultList;

            //默认使用单元和科目过滤策略
            searchStrategy = new Strategy_SearchView_WithUnitAndFilter();
            // Batches found by the strategy come back through RefreshItems, which moves them onto
            // the UI dispatcher; Dispose detaches this handler again.
            searchStrategy.RefreshResourceItemsHandler = new RefreshItemsEvent(this.RefreshItems);

            // Replaces the default searching and no-result texts from configuration; if reading
            // fails, the defaults above remain.
            LoadThemes();
        }

        public override IEnumerable FilterSource
        {
            get
            {
                // The seven filter choices are built once, and the same collection is returned on
                // every later call.
                _filterSource = _filterSource ?? new ObservableCollection<ResourceItemFilter>
                {
                   ResourceItemFilter.All,
                   ResourceItemFilter.Courseware,
                   ResourceItemFilter.CardPackage,
                   ResourceItemFilter.Material,
                   ResourceItemFilter.Dictionary,
                   ResourceItemFilter.Poem,
                   ResourceItemFilter.VirExpriment
                };
                return _filterSource;
            }
        }

        public string OriginalKeyword
        {
            get
            {
                return _originalKeyword;
            }
        }

        #region 展示功能

        protected override void ShowCardPackage(Model.ResourcePackage resPackage, bool isShowHistory = false)
        {
            base.ShowCardPackage(resPackage, isShowHistory);
        }

        private void SetResourceItems(ObservableCollection<ResourceItem> res)
        {
            // The bound list is swapped only while no previous directory exists, that is, while
            // the root search page is shown; inside an opened directory the call changes nothing.
            if (!this.CanBackDir())
            {
                //上一级不是资源搜索历史裁决它，
                this.ResourceItems = res;
            }
        }

        private void RefreshItems(List<ResourceItem> items)
        {
            // Appends through the UI dispatcher, since searches run off the UI thread and this
            // changes the collection bound to the view.
            UIDispatcher.Invoke(new Action(() =>
            {
                // Checked inside the dispatched call, so a batch arriving after the user has
                // entered a directory is dropped instead of being mixed into what that directory
                // shows.
                if (!this.CanBackDir())
                {
                    //上一级不是资源搜索历史裁决它，
                    foreach (var item in items)
                    {
                        this.ResourceItems.Add(item);
                    }
                }
            }));
        }

        /// <summary>
        /// Fills searchParamsData from the keyword, the current filter and the current book and
        /// unit. It then runs the strategy's first query on a new thread, raising Searching before
        /// the query and Complete, PartComplete or Error after it.
        /// </summary>
        private void DoResourceQuery(string keyword)
        {
            //返回到第一个页面
            BackDir();
            // BackDir above returns to the first page before the thread starts; the thread is
            // stored so QueryResource, SearchMore, AbortSearch and filter changes can reach it.
            _searchThread = new Thread(
                () =>
                {
                    SearchState r = SearchState.Prepare;
                    string strhint = string.Empty;
                    try
                    {
                        EventArgExtensions.Raise(new ResourceSearchStateChangedEventArgs(SearchState.Searching, txt_SearchingResources), this, ref ResourceSearchStateChanged);
                        searchParamsData.OriginalKeyword = keyword;
                        searchParamsData.Filter = (ResourceItemFilter)this.Filter;
                        // A missing book code becomes an empty string, which GetSubjectCode turns
                        // into an empty subject.
                        searchParamsData.Book = GlobalVariables.Instance.CurrentBookCode == null ? "" : GlobalVariables.Instance.CurrentBookCode;
                        //取书的科目代码
                        searchParamsData.Subject = GetSubjectCode(searchParamsData.Book);
                        // The unit code is read only when a book is set; with no book, Book and
                        // Unit both stay empty.
                        searchParamsData.Unit = string.IsNullOrEmpty(GlobalVariables.Instance.CurrentBookCode) ? "" : GlobalVariables.Instance.CurrentUnit.Code;
                        searchStrategy.QueryResources(searchParamsData, searchResultData);

                        // The configured txt_HasSearched text is used as a format string with
                        // SearchedResCount as argument 0; for example, a count of 25 replaces {0}
                        // with 25.
                        txt_HasSearched = string.Format(GlobalVariables.GetResourceByConfig("WordSearch", "txt_HasSearched").ToString(), searchStrategy.SearchedResCount);
                        // Complete once the chain is at its end with nothing left; the hint is empty whenever
                        // SearchedResCount is 0.
                        r = searchResultData.nextStep == Steps.SearchEndView && searchResultData.RemainRes.Count == 0 ? SearchState.Complete : SearchState.PartComplete;
                        strhint = searchStrategy.SearchedResCount == 0 ? string.Empty : txt_HasSearched;
                        EventArgExtensions.Raise(new ResourceSearchStateChangedEventArgs(r, strhint), this, ref ResourceSearchStateChanged);
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            // An abort from QueryResource, AbortSearch or a filter change is only
                            // logged at verbose level and raises no state event; AbortSearch
                            // raises Aborted itself.
                            if (ex is ThreadAbortException)
                            {
                                Logger.Log.Verbose("SearchView.DoResourceQuery Error[{0}]", ex.Message);
                            }
                            else
                            {
                                Logger.Log.Error("SearchView.DoResourceQuery Error[{0}]", ex.Message);
                                // Any other failure reports Error; the hint is non-empty only if
                                // the failure happened after the hint had been computed.
                                EventArgExtensions.Raise(new ResourceSearchStateChangedEventArgs(SearchState.Error, strhint), this, ref ResourceSearchStateChanged);
                            }
                        }
                        catch (Exception ex2)
                        {
                            // The nested catch keeps a failing handler or logger from escaping the
                            // thread, where an unhandled exception would end the process.
                            Logger.Log.Error("SearchView.DoResourceQuery Error2[{0}]", ex2.Message);
                        }
                    }
                });
            _searchThread.Start();
        }
        /// <summary>
        /// Follows the same thread flow as DoResourceQuery, but calls QueryMoreResources. That call
        /// continues from the strategy and result state left by earlier queries, which only
        /// QueryResource clears.
        /// </summary>
        private void DoSearchMoreResourceQuery(string keyword)
        {
            //返回到第一个页面
            BackDir();
            _searchThread = new Thread(
                () =>
                {
                    SearchState r = SearchState.Prepare;
                    string strhint = string.Empty;
                    try
                    {
                        EventArgExtensions.Raise(new ResourceSearchStateChangedEventArgs(SearchState.Searching, txt_SearchingResources), this, ref ResourceSearchStateChanged);

                        #region 组织资源搜索参数

                        searchParamsData.OriginalKeyword = keyword;
                        searchParamsData.Filter = (ResourceItemFilter)this.Filter;
                        searchParamsData.Book = GlobalVariables.Instance.CurrentBookCode == null ? "" : GlobalVariables.Instance.CurrentBookCode;
                        //取书的科目代码
                        searchParamsData.Subject = GetSubjectCode(searchParamsData.Book);
                        searchParamsData.Unit = string.IsNullOrEmpty(GlobalVariables.Instance.CurrentBookCode) ? "" : GlobalVariables.Instance.CurrentUnit.Code;

                        #endregion

                        searchStrategy.QueryMoreResources(searchParamsData, searchResultData);
                        txt_HasSearched = string.Format(GlobalVariables.GetResourceByConfig("WordSearch", "txt_HasSearched").ToString(), searchStrategy.SearchedResCount);
                        // Uses the same completion rule as the first query, so repeated SearchMore
                        // calls keep reporting PartComplete until the strategy reaches
                        // SearchEndView with no remaining resources.
                        r = searchResultData.nextStep == Steps.SearchEndView && searchResultData.RemainRes.Count == 0 ? SearchState.Complete : SearchState.PartComplete;
                        strhint = searchStrategy.SearchedResCount == 0 ? string.Empty : txt_HasSearched;
                        EventArgExtensions.Raise(new ResourceSearchStateChangedEventArgs(r, strhint), this, ref ResourceSearchStateChanged);
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            if (ex is ThreadAbortException)
                            {
                                Logger.Log.Verbose("SearchView.DoSearchMoreResourceQuery Error[{0}]", ex.Message);
                            }
                            else
                            {
                                Logger.Log.Error("SearchView.DoSearchMoreResourceQuery Error[{0}]", ex.Message);
                                // Unlike DoResourceQuery, the hint is recomputed here from
                                // SearchedResCount, so results counted before the failure are
                                // still reported together with the Error state.
                                strhint = searchStrategy.SearchedResCount == 0 ? string.Empty : txt_HasSearched;
                                r = SearchState.Error;
                                EventArgExtensions.Raise(new ResourceSearchStateChangedEventArgs(r, strhint), this, ref ResourceSearchStateChanged);
                            }
                        }
                        catch (Exception ex2)
                        {
                            Logger.Log.Error("SearchView.DoSearchMoreResourceQuery Error2[{0}]", ex2.Message);
                        }
                    }
                });
            _searchThread.Start();
        }

        //取书的科目代码,从每书的第三位开始，取两位字符串
        private string GetSubjectCode(string bookCode)
        {
            string ret = "";
            if (string.IsNullOrEmpty(bookCode))
            {
                return ret;
            }
            if (bookCode.Length != 12)
            {
                //书的编码不是12位，属于异常，给空，表示用所有科目进行搜索
                return ret;
            }
            // For a 12-character code such as ABCDEFGHIJKL, this returns CD.
            ret = bookCode.Substring(2, 2);
            return ret;
        }
        #endregion

        #region 界面配置文件主题内容
        /// <summary>
        /// 读取系统设置文件中的界面类容
        /// </summary>
        private void LoadThemes()
        {
            // Only the searching and no-result texts are read here. If the second read fails, the
            // first text is already updated and the second keeps its default; the failure is only
            // logged.
            try
            {
                //<WordSearch searching_txt="正在搜索资源" searched_txt="已搜索到" NoSearchResult_txt="没有搜索到相关资源" Resources_txt="个资源" />
                txt_SearchingResources = GlobalVariables.GetResourceByConfig("WordSearch", "searching_txt").ToString();
                txt_CannotFindResources = GlobalVariables.GetResourceByConfig("WordSearch", "NoSearchResult_txt").ToString();
            }
            catch (Exception ex)
            {
                Logger.Log.Error("SearchView.LoadThems Error[{0}]", ex.Message);
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// Starts a fresh search by raising Prepare, then rejects a null or empty keyword with
        /// ArgumentException after Prepare has already gone out. It then resets history and the
        /// bound list, stops the old thread, clears all search state and launches DoResourceQuery.
        /// </summary>
        public void QueryResource(string originalKeyword)
        {
            EventArgExtensions.Raise(new ResourceSearchStateChangedEventArgs(SearchState.Prepare), this, ref ResourceSearchStateChanged);

            if (string.IsNullOrEmpty(originalKeyword))
                throw new ArgumentException("originalKeyword is invalid!");

            _originalKeyword = originalKeyword;

            this.HistoryDirManager.ClearHistory();
            //存储一个空目录，当搜索到最后一个页面返回第一目录时，用来获取过滤条件，达到返回第一页面而保证过滤条件不变
            HistoryDirManager.PushDir(new HistoryDirItem(string.Empty, null, DirType.RootDir, this.PageIndex));
            this.ResourceItems.Clear();
            // The clear above empties whichever list was bound, possibly an opened directory's,
            // before the view is pointed back at the search list.
            this.ResourceItems = _searchResultList;

            // Per-category records and the total count start over with every new keyword.
            _searchInfos.Clear();
            _resTotalCount = 0;

            // The previous search is aborted, and waited for until it has ended, before the
            // strategy, parameter and result state are reset below, so two searches are not kept
            // running against the same state.
            if (_searchThread != null)
            {
                //放两线程存在
                _searchThread.Abort();
                _searchThread.Join();
            }

            searchStrategy.ClearState();
            searchParamsData.ClearState();
            searchResultData.ClearState();

            // Cleared again after the join, because batches the old thread handed to the
            // dispatcher could have been added after the first clear.
            this.ResourceItems.Clear();

            this.DoResourceQuery(originalKeyword);
        }

        /// <summary>
        /// Continues the current keyword only when the tracked thread is null, aborted, stopped or
        /// never started; while a thread is running or waiting, the call does nothing and raises no
        /// event.
        /// </summary>
        public void SearchMore()
        {
            if ((_searchThread == null)
                || ((_searchThread.ThreadState & ThreadState.Aborted) == ThreadState.Aborted)
                || ((_searchThread.ThreadState & ThreadState.Stopped) == ThreadState.Stopped)
                || ((_searchThread.ThreadState & ThreadState.Unstarted) == ThreadState.Unstarted))
                this.DoSearchMoreResourceQuery(_originalKeyword);
        }

        /// <summary>
        /// Aborts without joining, forgets the thread and raises Aborted at once; the thread's own
        /// catch stays silent on the abort. Does nothing when no thread is tracked.
        /// </summary>
        public void AbortSearch()
        {
            if (_searchThread != null)
            {
                _searchThread.Abort();
                _searchThread = null;
                EventArgExtensions.Raise(
                    new ResourceSearchStateChangedEventArgs(SearchState.Aborted), this, ref ResourceSearchStateChanged);
            }
        }

        #endregion

        #region 事件

        /// <summary>
        /// Stores the new filter and resets to page 0, and stops a running search without joining
        /// or raising an event. The thread reference is kept, so SearchMore can start once that
        /// thread reads Aborted or Stopped. No query starts here; the filter reaches the strategy
        /// when the next query copies Filter into searchParamsData.
        /// </summary>
        public void CmbFilterSelectionChanged(object filter)
        {
            this.Filter = filter;
            this.PageIndex = 0;
            if (_searchThread != null)
                _searchThread.Abort();
        }

        #endregion

        /// <summary>
        /// Returns no predicate, because search results are filtered through
        /// searchParamsData.Filter on each query rather than on the client side.
        /// </summary>
        public override Predicate<object> HandleFilter(ResourceSelectionMode selectionMode, object filter)
        {
            return null;
        }

        #region 可重载方法
        /*  搜索到的资源未下载时加入下载；已下载的卡包用展示卡片的方式打开，其他资源直接选中
         */
        public override void OpenItem(ResourceItem item)
        {
            // Chooses by the item's source: index entries are downloaded or opened, local
            // card-package files are read into a package, and anything else is raised as selected
            // directly. Every failure is logged rather than thrown.
            try
            {
                if (item.SourceData is Model.ResourceIndex)
                {
                    #region 资源搜索部分
                    Model.ResourceIndex resIndex = (Model.ResourceIndex)item.SourceData;

                    // Document and Mobilecoursware entries skip the download check and go straight
                    // to opening. Other categories are queued for download when not yet on disk,
                    // and in that case OpenItem returns without opening them.
                    if (resIndex.Category != Model.ResourceCategory.Document && resIndex.Category != Model.ResourceCategory.Mobilecoursware && !ResourceAccess.IsResourceDownloaded(resIndex.ID, resIndex.Category))
                    {
                        //未下载时下载（若下载完毕但未写入数据库或下载列表中也处于未下载状态）
                        DownloadItem di = new DownloadItem(item);
                        Common.DownloadManager.Instance.AddDownloadItem(di);
                    }
                    else
                    {
                        if (resIndex.ResourceType == Model.ResourceType.Package)
                        {
                            // IsBusy is set on the calling thread and cleared through the
                            // dispatcher on both the success and the failure path of the loader
                            // thread.
                            IsBusy = true;
                            ThreadStart ts = delegate
                            {
                                try
                                {
                                    // The package is loaded off the UI thread, and ShowCardPackage
                                    // is called from this worker thread.
                                    Model.ResourcePackage resPackage = ResourceAccess.GetResourcePackage(resIndex, null);
                                    ShowCardPackage(resPackage);

                                    UIDispatcher.Invoke(new Action(() =>
                                    {
                                        IsBusy = false;
                                    }));
                                }
                                catch (Exception ex)
                                {
                                    Logger.Log.Error("SearchView.OpenItem Error1[{0}]", ex.Message);
                                    UIDispatcher.Invoke(new Action(() =>
                                    {
                                        IsBusy = false;
                                    }));
                                }

                            };
                            new Thread(ts).Start();
                        }
                        else
                        {
                            try
                            {
                                //已下载时选中，向外部传参,隐藏界面
                                item.FilePath = ResourceAccess.GetResourceFile(resIndex.Category, resIndex.ID, string.Empty, null);
                                OnResourceItemsSelected(new ResourceItemsSelectedEventArgs(new List<ResourceItem> { item }, FileSource.LocalFolder));
                            }
                            catch (Exception ex)
                            {
                                Logger.Log.Error("SearchView.OpenItem Error2[{0}]", ex.Message);
                            }
                        }
                    } 
                    #endregion

                }
                else if (item.SourceData is FileSystemInfo && ItemIconHelper.GetIconType(item.Extension) == IconType.CardPackage)
                {
                    //本地卡包文件，展示卡包中的卡片
                    IsBusy = true;
                    ThreadStart ts = delegate
                    {
                        try
                        {
                            FileSystemInfo _resPath = (FileSystemInfo)item.SourceData;
                            if (_resPath == null) return;
                            Model.ResourcePackage resPackage = null;
                            try
                            {
                                // If reading throws, the file is unmounted and read once more; a
                                // second failure falls to the outer catch, which also clears
                                // IsBusy.
                                resPackage = ResourceAccess.GetResourcePackage(_resPath.FullName);
                            }
                            catch (Exception ex)
                            {
                                Logger.Log.Error("SearchView::OpenItem Error[{0}],展示卡包中的卡片失败，可能是资源挂接异常。需要取消挂接重新Mount", ex.Message);
                                ResourceAccess.UnmountFile(_resPath.FullName);
                                resPackage = ResourceAccess.GetResourcePackage(_resPath.FullName);
                            }

                            //如果卡包没有卡片，重新尝试挂卡
                            if (resPackage == null)
                            {
                                ResourceAccess.UnmountFile(_resPath.FullName);
                                resPackage = ResourceAccess.GetResourcePackage(_resPath.FullName);
                            }
                            resPackage = ResourceAccess.GetResourcePackage(_resPath.FullName);
                            ShowCardPackage(resPackage);

                            UIDispatcher.Invoke(new Action(() =>
                            {
                                IsBusy = false;
                            }));
                        }
                        catch (Exception ex2)
                        {
                            Logger.Log.Error("SearchView.OpenItem Error3[{0}]", ex2.Message);
                            UIDispatcher.Invoke(new Action(() =>
                            {
                                IsBusy = false;
                            }));
                        }
                    };
                    new Thread(ts).Start();
                }
                else
                {
                    try
                    {
                        // Items that are neither index entries nor local card packages are passed
                        // on as selected local files, with no download or path lookup.
                        OnResourceItemsSelected(new ResourceItemsSelectedEventArgs(new List<ResourceItem> { item }, FileSource.LocalFolder));
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error("SearchView.OpenItem Error4[{0}]", ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("SearchView.OpenItem Error[{0}]", ex.Message);
            }
        }


        #region 记录浏览历史信息
        public override bool CanBackDir()
        {
            // True only once a directory has been entered on top of the root that QueryResource
            // pushes; while it is true, RefreshItems and SetResourceItems leave the bound list
            // alone.
            return this.HistoryDirManager.PreviousDir != null;
        }



        /// <summary>
        /// Steps the history back one level and rebinds the search list. PageIndex is restored to
        /// the page stored on the directory being left; with no current directory, nothing changes.
        /// </summary>
        public override void BackDir()
        {
            if (this.HistoryDirManager.CurrentDir != null)
            {
                var curPageIndex = this.HistoryDirManager.CurrentDir.PageIndex;
                this.HistoryDirManager.Previous();
                this.ResourceItems = _searchResultList;
                this.PageIndex = curPageIndex;
            }
        }
        #endregion

        #endregion

        #region Dispose

        /// <summary>
        /// Empties every list, then disposes the result data, parameter data and strategy and sets
        /// them to null. RefreshItems is detached before the strategy is disposed, so the strategy
        /// no longer holds a callback into this view.
        /// </summary>
        public override void Dispose()
        {
            if (this._searchResultList != null)
            {
                _searchResultList.Clear();
            }
            if (this._cardList != null)
                _cardList.Clear();
            if (this._searchInfos != null)
                _searchInfos.Clear();
            if (this.ResourceItems != null)
                this.ResourceItems.Clear();
            if (searchResultData != null)
            {
                this.searchResultData.Dispose();
                this.searchResultData = null;
            }
            if (this.searchParamsData != null)
            {
                this.searchParamsData.Dispose();
                this.searchParamsData = null;
            }
            if (this.searchStrategy != null)
            {
                if (this.searchStrategy.RefreshResourceItemsHandler != null)
                {
                    searchStrategy.RefreshResourceItemsHandler -= this.RefreshItems;
                }
                this.searchStrategy.Dispose();
                this.searchStrategy = null;
            }
        }
        #endregion

        #region SeachInfo
        /// <summary>
        /// Per-category paging record kept in _searchInfos. Setting ResourceTotalCount also sets
        /// HasInitialized, so a total of 0 that was set can be told apart from one that was never
        /// set.
        /// </summary>
        private class SearchInfo
        {
            private int _esourceTotalCount;

            public int CurrentPageIndex { get; set; }

            public int HasAddCount { get; set; }

            public int ResourceTotalCount
            {
                get { return _esourceTotalCount; }
                set
                {
                    _esourceTotalCount = value;
                    this.HasInitialized = true;
                }
            }

            public bool HasInitialized { get; private set; }
        }
        #endregion
    }
}
