/*
 * Network-drive browser view model that fetches resource lists on worker threads and hands the
 * results to the UI through UIDispatcher. The root listing, folder listings, expanded card
 * packages and the downloaded-resources list each reset HistoryDirManager or push entries onto it.
 * The current entry then decides how paging, filtering, sorting, refreshing and going back
 * re-query. Query parameters are rebuilt for every request from the current sort mode, direction
 * and filter. Both ShowDirectory overloads return at once while IsBusy is set, and each load
 * clears the flag on the UI thread when it ends.
 */
using Microsoft.Win32;
using Model;
using ResourceIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Collections;
using System.ComponentModel;
using WhiteboardModel;
using System.Windows;
using NewResourceThumbnail.Common;
using System.IO;

namespace NewResourceThumbnail.ViewModel
{
    /// <summary>
    /// Network-drive view: server pages hold PageSize items, while folders, card packages and the
    /// downloaded list are tracked on a history stack whose bottom entry is the root.
    /// </summary>
    sealed class NetworkDriveView : ResourceViewBase
    {
        CatalogInfo _catalogInfo;
        /// <summary>
        /// Built lazily by FilterSource; holds the four filter choices the UI offers, each mapped
        /// to resource usages by GetQueryParas.
        /// </summary>
        private ObservableCollection<ResourceItemFilter> _filterSource;

        #region NetworkDrive

        private ObservableCollection<ResourceItemSortMode> _sortConditionSource;

        public override bool CanFilter
        {
            get
            {
                return true;
            }
        }

        public override IEnumerable FilterSource
        {
            get
            {
                // Created on first read and reused afterwards, so every binding sees the same
                // collection, with All listed first.
                return _filterSource ?? (_filterSource = new ObservableCollection<ResourceItemFilter>()
                    { ResourceItemFilter.All, ResourceItemFilter.Courseware, ResourceItemFilter.CardPackage,
                        ResourceItemFilter.Material });
            }
        }

        public override bool CanSort
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Net

        /// <summary>
        /// Sets the capability flags and starts loading the first root page, so a worker thread is
        /// already running when construction returns.
        /// </summary>
        public NetworkDriveView()
        {
            CanFilterByPinYin = false;
            CanFilter = true;
            CanSort = true;
            ShowCureentPath = true;
            CanManageResource = true;
            InitView();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitView()
        {
            // Server page numbers are one-based, so 1 asks for the first page; the bound PageIndex
            // property is zero-based.
            ShowDirectory(1, PageSize);
        }

        /// <summary>
        /// 展示目录
        /// </summary>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">每页数量</param>
        private void ShowDirectory(int pageIndex = 1, int pageSize = 15)
        {
            // A request made while a load is still running is dropped, not queued.
            if (IsBusy) return;
            RemotePager = true;
            // Showing the root restarts navigation: the history is cleared and only a root entry
            // is pushed, saving the PageIndex that is current at call time.
            HistoryDirManager.ClearHistory();

            HistoryDirItem hisDirItem = new HistoryDirItem(string.Empty, null, DirType.RootDir, PageIndex);
            HistoryDirManager.PushDir(hisDirItem);
            RefleshCurrentPath();
            // 构造查询条件参数
            ResourceQueryParams paras = GetQueryParas(null);
            
            //每次查询完成之后的 result count
            int totalCount = 0;

            // Set before the thread starts so that the guard above sees it for any request made in
            // the meantime.
            IsBusy = true;

            // The query runs off the UI thread, and the results and flags are handed back through
            // UIDispatcher.Invoke.
            ViewThread = new Thread(() =>
            {
                List<ResourceIndex> lstIndex = null;
                try
                {
                    // The proxy's user name is set to the current account before each query.
                    NetDriveResourceProxy.CurrentUserName = GlobalVariables.Instance.UserAccount;
                    // totalCount comes back by reference and becomes ResourceItemsCount, which the
                    // pager uses.
                    lstIndex = ResourceAccess.QueryResourceListByPage(ResourceCategory.NetDrive, paras, ref totalCount, pageIndex, pageSize);
                }
                catch (Exception e)
                {
                    Logger.Log.Error("网盘资源接口服务异常或者数据异常ResourceIndex.Title=Null!(可能原因下游客户端异常,上游网盘资源访问服务崩溃,网盘服务器崩溃,上游资源中心服务器异常.)" +
                        " private void ShowDirectory(int pageIndex = 1, int pageSize = 15) Error[{0}].", e.Message);
                    // After a failed query the flag is cleared here and lstIndex stays null, so
                    // the null branch below also runs and empties the view.
                    UIDispatcher.Invoke(new Action(() =>
                    {
                        IsBusy = false;
                    }));
                }

                // Both a thrown exception and a null result end here: the list is emptied, and the
                // pager is reset to zero items on page 0.
                if (null == lstIndex)
                {
                    ResourceItems = new ObservableCollection<ResourceItem>();
                    Logger.Log.Error("ResourceAccess.QueryResourceListByPage(ResourceCategory.NetDrive, paras, ref totalCount, pageIndex, pageSize) 返回值为NULL,请检查网盘资源访问服务器！");
                    
                    UIDispatcher.Invoke(new Action(() =>
                    {
                        RemotePager = true;
                        ResourceItemsCount = 0;
                        PageIndex = 0;
                        IsBusy = false;
                        CommandManager.InvalidateRequerySuggested();
                    }));

                    return;
                }
                
                //遍历返回的资源列表，替换成新的自定义 item
                ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
                // GetResourceItems skips null entries, so the page shown can hold fewer items than
                // the server returned.
                resourceItems = GetResourceItems(lstIndex);

                UIDispatcher.Invoke(new Action(() =>
                {
                    RemotePager = true;
                    ResourceItemsCount = totalCount;
                    RefleshView(resourceItems);
                    IsBusy = false;
                    // pageIndex is one-based here while PageIndex is zero-based, so a request for
                    // page 1 stores 0.
                    PageIndex = pageIndex - 1;
                    // Makes WPF re-evaluate command CanExecute now that the busy state and the
                    // history have changed.
                    CommandManager.InvalidateRequerySuggested();
                }), null);
            });
            ViewThread.Start();
        }

        /// <summary>
        /// Wraps each non-null ResourceIndex in a new ResourceItem and keeps server order; a null
        /// list gives an empty collection, and null entries are logged and skipped.
        /// </summary>
        private ObservableCollection<ResourceItem> GetResourceItems(List<ResourceIndex> lstIndex)
        {
            ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
            if (lstIndex != null)
            {
                foreach (var item in lstIndex)
                {
                    if(null == item)
                    {
                        Logger.Log.Error("NetDrive GetResourceItems item 值为NULL！");
                        continue;
                    }
                    //根据 resourceindex 生成自定义的resource item 类
                    ResourceItem resourceItem = new ResourceItem(item);
                    resourceItems.Add(resourceItem);
                }
            }
            return resourceItems;
        }

        /// <summary>
        /// 展示目录
        /// </summary>
        /// <param name="dirItem">目录</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">每页数量</param>
        private void ShowDirectory(HistoryDirItem dirItem, int pageIndex = 1, int pageSize = 15)
        {
            // Lists one page of a folder without touching the history, so callers push or pop the
            // entry first. A RealDir that is not a ResourceIndex becomes null and sends the same
            // directory parameter as the root listing.
            if (IsBusy) return;
            ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();

            ResourceIndex dirIndex = dirItem.RealDir as ResourceIndex;

            // 构造查询条件参数
            ResourceQueryParams paras = GetQueryParas(dirIndex);
            //每次查询完成之后的 result count
            int totalCount = 0;

            IsBusy = true;

            ViewThread = new Thread(() =>
            {
                NetDriveResourceProxy.CurrentUserName = GlobalVariables.Instance.UserAccount;
                List<ResourceIndex> lstIndex = null;
                try
                {
                    lstIndex = ResourceAccess.QueryResourceListByPage(ResourceCategory.NetDrive, paras, ref totalCount, pageIndex, pageSize);
                }
                catch (Exception)
                {
                }

                // When the query threw or returned null, the flag is cleared here. The update
                // below still runs with lstIndex null, which GetResourceItems turns into an empty
                // list with a count of 0.
                if (null == lstIndex)
                {
                    UIDispatcher.Invoke(new Action(() =>
                    {
                        IsBusy = false;
                    }));
                    Logger.Log.Error("ResourceAccess.QueryResourceListByPage(ResourceCategory.School, paras, ref totlaCount, -1, 15) 异常!");
                }
                UIDispatcher.Invoke(new Action(() =>
                {
                    RemotePager = true;
                    ResourceItemsCount = totalCount;
                    // Unlike the root listing, this overload builds the items on the UI thread.
                    resourceItems = GetResourceItems(lstIndex);
                    RefleshView(resourceItems);
                    PageIndex = pageIndex - 1;
                    IsBusy = false;
                    CommandManager.InvalidateRequerySuggested();
                }), null);
            });
            ViewThread.Start();
        }

        /// <summary>
        /// 构造查询参数
        /// </summary>
        /// <param name="indexInfo">目录Index</param>
        private ResourceQueryParams GetQueryParas(ResourceIndex indexInfo)
        {
            // Builds a request from the current state: the owner account, the parent folder, the
            // sort order and the usages.
            ResourceQueryParams paras = new ResourceQueryParams();
            paras.User = GlobalVariables.Instance.UserAccount;
            // A folder is identified by its ResourceFile; null, as passed by the root and
            // downloaded listings, sends an empty directory.
            if (null != indexInfo)
            {
                paras.BelongToDirectory = indexInfo.ResourceFile;
            }
            else
            {
                paras.BelongToDirectory = "";
            }

            List<ResourceUsage> resUsages = new List<ResourceUsage>();

            // Only ASC sorts ascending; any other direction sends desc.
            if (SortDirection == SortDirection.ASC)
            {
                paras.OrderBy = "asc";
            }
            else
            {
                paras.OrderBy = "desc";
            }
            // Creation time and modification time both sort by upload time on the server, and an
            // unlisted mode falls back to title.
            switch (SortMode)
            {
                case ResourceItemSortMode.ByCreationTime:
                case ResourceItemSortMode.ByModifyTime:
                    paras.OrderField = "uploadtime";
                    break;
                case ResourceItemSortMode.ByExtension:
                    paras.OrderField = "resourcetype";
                    break;
                case ResourceItemSortMode.BySize:
                    paras.OrderField = "size";
                    break;
                case ResourceItemSortMode.ByName:
                    paras.OrderField = "title";
                    break;
                default:
                    paras.OrderField = "title";
                    break;
            }
           
            // Filter is cast to ResourceItemFilter, so it must hold one. All asks for all three
            // usages, and an unlisted value sends an empty usage list.
            switch ((ResourceItemFilter)this.Filter)
            {
                case ResourceItemFilter.All:
                    resUsages.Add(ResourceUsage.CardPackage);
                    resUsages.Add(ResourceUsage.Courseware);
                    resUsages.Add(ResourceUsage.TeachMaterial);
                    break;
                case ResourceItemFilter.CardPackage:
                    resUsages.Add(ResourceUsage.CardPackage);
                    break;
                case ResourceItemFilter.Material:
                    resUsages.Add(ResourceUsage.TeachMaterial);
                    break;
                case ResourceItemFilter.Courseware:
                    resUsages.Add(ResourceUsage.Courseware);
                    break;
                default:
                    break;
            }
            paras.Usages = resUsages;
            return paras;
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        /// <param name="resourceItems">资源列表</param>
        private void RefleshView(ObservableCollection<ResourceItem> resourceItems)
        {
            ResourceItems = resourceItems;
        }

        /// <summary>
        /// Moves back one history level and reloads the entry that is now current. Each entry saves
        /// the PageIndex its parent showed when the entry was pushed, so the PageIndex of the entry
        /// being left is read before Previous() and restored afterwards. Example: an entry pushed
        /// while its parent was on page 2 restores PageIndex 2 on the way back.
        /// </summary>
        public override void BackDir()
        {
            int index = HistoryDirManager.CurrentDir.PageIndex;
            HistoryDirItem item = HistoryDirManager.Previous();
            if (item.DirType == DirType.RootDir)
            {
                // Returning to the root also switches ContentType back to the remote listing, and
                // the root reloads on the page it saved, converted to one-based.
                ContentType = ViewContentType.AllResouces;
                ShowDirectory(item, item.PageIndex + 1, PageSize);
                RefleshCurrentPath();
                return;
            }
            if (item.DirType == DirType.DownloadedDir)
            {
                // DisplayDownloadedResouces rebuilds the root and downloaded entries itself before
                // the saved page is restored.
                DisplayDownloadedResouces();
                RefleshCurrentPath();
                PageIndex = index;
                return;
            }
            // A folder entry is re-listed starting from its first page.
            ShowDirectory(item, 1, PageSize);
            RefleshCurrentPath();
            PageIndex = index;
        }

        /// <summary>
        /// 打开资源（当前目录或者资源文件）
        /// </summary>
        /// <param name="item">资源（当前目录或者资源文件）</param>
        public override void OpenItem(ResourceItem item)
        {
            CommandManager.InvalidateRequerySuggested();
            HistoryDirItem dirItem = null;
            
            // Decides for each item whether to enter a folder, expand a downloaded card package,
            // pass a downloaded file to listeners, or queue a download.
            if (item.SourceData is ResourceIndex)
            {
                var indexInfo = item.SourceData as ResourceIndex;
                //如果是文件夹,点击Item事件，转到相应目录,没有对应的文件就算了
                // The disk's folders come as type Other with no extension, and so the default usage
                // (NetDriveResourceProxy, ResourceIndex.AutoFixInfor).
                if (indexInfo.ResourceType.Equals(ResourceType.Other) && item.Extension.Equals("")&&indexInfo.Usage.Equals(ResourceUsage.TeachMaterial))
                {
                    // The folder is only noted here. It is pushed and listed at the end, after the
                    // download checks below, which neither open nor queue it.
                    dirItem = new HistoryDirItem(indexInfo.Title, indexInfo, DirType.LocalDir, PageIndex);
                }

                // In the School host, .tebk files are refused with a message before any open or
                // download.
                if ((GlobalVariables._resExlporerOwner == EnumApplicationId.School) && (item.Extension.Equals(".tebk")))
                {
                    ComponentBox.MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "ResDownLoadFail").ToString());
                    return;
                }

                // 如果文件已经下载,那么获取到本地文件返回
                if (ResourceAccess.IsResourceDownloaded(indexInfo.ID, indexInfo.Category))
                {
                    // The cached path is used only if it is non-empty and the file still exists on
                    // disk.
                    string filePath = ResourceAccess.GetResourceFile(indexInfo.Category, indexInfo.ID, string.Empty, null);

                    if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                    {
                        FileInfo fileInfo = new FileInfo(filePath);

                        // A downloaded package is opened as a browsable level of its contained
                        // resources instead of being passed on.
                        if (indexInfo.ResourceType == ResourceType.Package)
                        {
                            ExpandCardPackage(indexInfo);
                        }
                        else
                        {
                            // Listeners receive the item with FilePath set to the local copy, and
                            // the unselect event is then raised for it.
                            item.FilePath = filePath;
                            ResourceItemsSelectedEventArgs args = new ResourceItemsSelectedEventArgs(new List<ResourceItem>() { item }, FileSource.Net);
                            OnResourceItemsSelected(args);

                            UnSelectedResourceItemEventArgs e = new UnSelectedResourceItemEventArgs(item);
                            OnUnSelectedResourceItem(e);
                        }
                    }
                    else
                    {
                       //文件不存在,提示用户
                        UnSelectedResourceItemEventArgs ex = new UnSelectedResourceItemEventArgs(item);
                        // A download record whose file is missing raises the unselect event and
                        // reports the missing file, using the title shortened by
                        // StringHelper.ShortedStr to 28 characters.
                        OnUnSelectedResourceItem(ex);
                        string strMessage = GlobalVariables.GetResourceByConfig("MessageBoxTip", "fileNotExist").ToString();
                        string strTitle = indexInfo != null && !string.IsNullOrEmpty(indexInfo.Title) ? StringHelper.ShortedStr(indexInfo.Title, 28) : string.Empty;
                        strTitle = string.IsNullOrEmpty(strTitle) ? string.Empty : string.Format("{0}", strTitle);
                        strMessage = string.Format(strMessage, strTitle);
                        ComponentBox.MessageBoxEx.Show(strMessage);
                    }
                }
                else //未下载,加入下载队列
                {
                    // Queued when not of type Other, or of type Other with an extension; plain
                    // folders are never queued. Type Other with no extension and another usage
                    // is neither queued nor opened.
                    if ((indexInfo.ResourceType == ResourceType.Other && !string.IsNullOrEmpty(item.Extension))||
                        indexInfo.ResourceType != ResourceType.Other)
                    {
                        // Queuing counts as handling the click, so the item is unselected at once.
                        // A later OpenItem after the download finishes takes the downloaded branch
                        // above.
                        DownloadManager.Instance.AddDownloadItem(new DownloadItem(item));
                        UnSelectedResourceItemEventArgs e = new UnSelectedResourceItemEventArgs(item);
                        OnUnSelectedResourceItem(e);
                    }
                } 
            }
            else if (item.SourceData is ResourceObject)
            {
                // 如果文件肯定已下载,
                ResourceItemsSelectedEventArgs args = new ResourceItemsSelectedEventArgs(new List<ResourceItem>() { item }, FileSource.Net);
                // ResourceObject data is passed to listeners directly, without any download check.
                OnResourceItemsSelected(args);

                UnSelectedResourceItemEventArgs e = new UnSelectedResourceItemEventArgs(item);
                OnUnSelectedResourceItem(e);
            }
            if (dirItem != null)
            {
                // Entering a folder pushes it with the current PageIndex saved, so that BackDir
                // can return to that page, and then loads the folder's first page.
                this.HistoryDirManager.PushDir(dirItem);
                RefleshCurrentPath();
                ShowDirectory(dirItem, 1, PageSize);
                PageIndex = 0;
            }
        }

        /// <summary>
        /// 展开卡包
        /// </summary>
        /// <param name="indexInfo">资源信息</param>
        private void ExpandCardPackage(ResourceIndex indexInfo)
        {
            // 标志为正在读取
            IsBusy = true;
            // The package is unpacked on a worker thread and pushed as a history entry.
            // RemotePager is turned off because all of its resources are shown at once, so
            // HandlePager ignores page changes while it is open.
            ViewThread = new Thread(() =>
            {
                try
                {
                    HistoryDirItem dirItem = new HistoryDirItem(indexInfo.Title, indexInfo, DirType.LocalDir, PageIndex);

                    this.HistoryDirManager.PushDir(dirItem);
                    RefleshCurrentPath();

                    // 没有分页,
                    RemotePager = false;

                    // new一个资源列表,如果资源解包完成,把资源写入资源列表中
                    ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
                    // A null package shows the open-failed message and clears the busy flag,
                    // leaving the list unchanged.
                    ResourcePackage pak = ResourceAccess.GetResourcePackage(indexInfo, null);

                    if (null != pak)
                    {
                        foreach (var item in pak.Resources)
                        {
                            ResourceItem resourceItem = new ResourceItem(item);
                            resourceItems.Add(resourceItem);
                        }

                        // 解包完成
                        UIDispatcher.Invoke(new Action(() =>
                        {
                            ResourceItems = resourceItems;
                            PageIndex = 0;
                            IsBusy = false;
                        }), null);
                    }
                    else
                    {
                        // 如果打开失败
                        ComponentBox.MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());
                        UIDispatcher.Invoke(new Action(() =>
                        {
                            // 恢复标志
                            IsBusy = false;
                        }), null);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while unpacking clears the busy flag, is logged, and shows the
                    // same open-failed message.
                    UIDispatcher.Invoke(new Action(() =>
                    {
                        // 恢复标志
                        IsBusy = false;
                    }), null);
                    Logger.Log.Error("展开卡包错误 private void ExpandCardPackage(ResourceIndex indexInfo) Error[{0}].", ex.Message);
                    ComponentBox.MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());
                }
            });
            ViewThread.Start();
        }

        private void RefleshCurrentPath()
        {
            // Runs synchronously on the UI thread, so workers may call this method. With no
            // previous entry the fixed root caption is shown; otherwise HistoryDirManager's text
            // for the current entry is shown.
            UIDispatcher.Invoke(new Action(() =>
            {
                if (this.HistoryDirManager.PreviousDir != null)
                {
                    CurrentPath = this.HistoryDirManager.CurrentShowDir;
                }
                else
                {
                    CurrentPath = "我的空间";
                }
            }), null);
        }

        public override bool CanBackDir()
        {
            // Going back is possible only when the history holds an entry before the current one.
            bool result = this.HistoryDirManager.PreviousDir != null;
            return result;
        }

        /// <summary>
        /// 处理翻页
        /// </summary>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">每页数量</param>
        public override void HandlePager(int pageIndex, int pageSize)
        {
            // Remote paging only; pageIndex is zero-based and becomes pageIndex + 1 for the query.
            if (this.RemotePager)
            {
                var currentDir = HistoryDirManager.CurrentDir;
                if (HistoryDirManager.CurrentDir.DirType == DirType.RootDir)
                {
                    // pageIndex is zero-based; e.g. moving to the third page passes 2, which
                    // queries server page 3.
                    ShowDirectory(pageIndex + 1, pageSize);
                }
                else if(RemotePager)
                {
                    // Any entry other than the root is re-listed as a folder with the requested
                    // page.
                    HistoryDirItem dirItem = HistoryDirManager.CurrentDir;
                    ShowDirectory(dirItem, pageIndex + 1, pageSize);
                }
            }
        }

        public override Predicate<object> HandleFilter(ResourceSelectionMode selectionMode, object filter)
        {
            // Changing the filter returns to the first page, while applying the filter that is
            // already current keeps the current page.
            int pageIndex = Filter != filter ? 0 : PageIndex;
            Filter = filter;
            if (null != HistoryDirManager.CurrentDir && HistoryDirManager.CurrentDir.RealDir as ResourceIndex != null)
            {
                ResourceIndex resIndex = HistoryDirManager.CurrentDir.RealDir as ResourceIndex;
                // Inside a card package nothing is re-queried; only the stored filter and the page
                // index change.
                if (resIndex.ResourceType!=ResourceType.Package)
                {
                    RefleshCurrentPathResources(pageIndex);
                }
            }
            else
            {
                RefleshCurrentPathResources(pageIndex);
            }
           
            // Set here at once; for root and folder entries the reload later sets the same value
            // again when its result arrives.
            PageIndex = pageIndex;
            return null;
        }

        /// <summary>
        /// The default -999 means no page was given and selects the current PageIndex. Root and
        /// folder entries convert this zero-based page to a one-based server page, while the
        /// downloaded list reloads without any page argument.
        /// </summary>
        private void RefleshCurrentPathResources(int pageIndex = -999)
        {
            int curPageIndex = -999 == pageIndex ? this.PageIndex : pageIndex;
            if (null != HistoryDirManager.CurrentDir)
            {
                switch (HistoryDirManager.CurrentDir.DirType)
                {
                    case DirType.RootDir:
                        ShowDirectory(curPageIndex + 1, PageSize);
                        break;
                    case DirType.LocalDir:
                        this.ShowDirectory(this.HistoryDirManager.CurrentDir, curPageIndex + 1, PageSize);
                        break;
                    case DirType.DownloadedDir:
                        DisplayDownloadedResouces();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 处理排序
        /// </summary>
        /// <param name="sortMode">排序方式</param>
        public override SortDescriptionCollection HandleSort(ResourceItemSortMode sortMode, SortDirection direction)
        {
            // The stored mode and direction are read by GetQueryParas on the next query.
            SortMode = sortMode;
            this.SortDirection = direction;
            if (null != HistoryDirManager.CurrentDir &&
               HistoryDirManager.CurrentDir.RealDir as ResourceIndex != null)
            {
                ResourceIndex curIndex = HistoryDirManager.CurrentDir.RealDir as ResourceIndex;
                // Inside a card package sorting is not applied and null is returned.
                if (curIndex.ResourceType == ResourceType.Package)
                {
                    return null;
                }
            }
            if (ContentType == ViewContentType.LocalResouces)
            {
                // The downloaded list is sorted by the base implementation, whose sort
                // descriptions are returned.
                return base.HandleSort(sortMode, direction);
            }
            // Remote listings are re-queried on the current page with the new order, and null is
            // returned.
            RefleshCurrentPathResources();
            return null;
        }

        public override void DisplayDownloadedResouces()
        {
            // The page is reset only when arriving from another content type; reopening the
            // downloaded list keeps the current page.
            if (ContentType != ViewContentType.LocalResouces)
            {
                PageIndex = 0;
            }
            ContentType = ViewContentType.LocalResouces;
            RemotePager = false;
            // Builds a two-level history, root then downloaded entry, so that BackDir returns to
            // the root listing.
            HistoryDirManager.ClearHistory();
            HistoryDirItem root = new HistoryDirItem("我的空间", null, DirType.RootDir, PageIndex);
            HistoryDirManager.PushDir(root);
            HistoryDirItem temp = new HistoryDirItem("已下载资源", null, DirType.DownloadedDir, PageIndex);
            HistoryDirManager.PushDir(temp);
            RefleshCurrentPath();

            // 构造查询条件参数
            ResourceQueryParams paras = GetQueryParas(null);
            //每次查询完成之后的 result count
            int totalCount = 0;

            IsBusy = true;

            ViewThread = new Thread(() =>
            {
                List<ResourceIndex> lstIndex = null;
                try
                {
                    NetDriveResourceProxy.CurrentUserName = GlobalVariables.Instance.UserAccount;
                    // The downloaded query is not paged through HandlePager, because RemotePager
                    // is off for this list.
                    lstIndex = ResourceAccess.GetDownloadedResource(ResourceCategory.NetDrive, paras, ref totalCount, -1, 20);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("网盘 DisplayDownloadedResoucesError[{0}].", ex.Message);
                    // A failed query is logged and reported with a message before the null branch
                    // below runs.
                    ComponentBox.MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "accessServerResFailed").ToString());
                }
                // On failure the list is emptied and the busy flag cleared; the count and the
                // pager are left unchanged.
                if (null == lstIndex)
                {
                    ResourceItems = new ObservableCollection<ResourceItem>();
                    UIDispatcher.Invoke(new Action(() =>
                    {
                        IsBusy = false;
                    }));
                    return;
                }
                // Records are filtered again here, so only those that ResourceAccess still reports
                // as downloaded are shown.
                lstIndex = GetDownloadResources(lstIndex);
                ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
                resourceItems = GetResourceItems(lstIndex);

                UIDispatcher.Invoke(new Action(() =>
                {
                    RemotePager = false;
                    // The count comes from the server total, which can exceed the number of items
                    // left after filtering.
                    ResourceItemsCount = totalCount;
                    RefleshView(resourceItems);
                    IsBusy = false;
                    CommandManager.InvalidateRequerySuggested();
                }), null);
            });

            ViewThread.Start();
        }
        /// <summary>
        /// Keeps, in their original order, only the records that ResourceAccess reports as
        /// downloaded; an empty input gives an empty list.
        /// </summary>
        public List<ResourceIndex> GetDownloadResources(List<ResourceIndex> resources)
        {
            List<ResourceIndex> lstIndex = new List<ResourceIndex>();
            foreach (var item in resources)
            {
                if (ResourceIO.ResourceAccess.IsResourceDownloaded(item.ID, item.Category))
                {
                        lstIndex.Add(item);
                    
                }
            }
            return lstIndex;
        }

        public override void RefreshResources()
        {
            // With ContentType AllResouces the view returns to the root's first page, even when a
            // folder is open.
            if (ContentType == ViewContentType.AllResouces)
            {
                ShowDirectory(1, PageSize);
            }
            else 
            {
                // In any other content type a reload happens only when the current entry is the
                // downloaded list.
                if (HistoryDirManager.CurrentDir.DirType == DirType.DownloadedDir)
                {
                    DisplayDownloadedResouces();
                }
            }
        }

        public override void DeleteResources(List<ResourceItem> resourceItemList)
        {
            // Processes the items one at a time on a worker thread. Items whose data is not a
            // ResourceIndex are passed over. An error on one item is shown and logged without
            // stopping the rest.
            Thread thread = new Thread(() =>
                {
                    try
                    {
                        foreach (var item in resourceItemList)
                        {
                            BusyMessage = "正在处理,请稍候...";
                            IsBusy = true;

                            ResourceIndex resource = null;
                            if (item.SourceData is ResourceIndex)
                            {
                                resource = item.SourceData as ResourceIndex;

                                try
                                {
                                    // Items for which ResourceBeUsed returns true get the failure
                                    // message and are skipped, with nothing deleted.
                                    if (ResourceBeUsed(resource))
                                    {
                                        ShowDelFailedMsg(item);
                                        continue;
                                    }

                                    // Calls DeleteRemotalCache for the record and then
                                    // DataAccess.DelThumbCache, in that order.
                                    ResourceIO.ResourceAccess.DeleteRemotalCache(resource.ID, resource.Category);
                                    DataAccess.Instance.DelThumbCache(resource);
                                }
                                catch (Exception exp)
                                {
                                    ShowDelFailedMsg(item);
                                    Logger.Log.Error("NetwordDrive DeleteResources(List<ResourceItem> resourceItemList) 删除项 Error[{0}].", exp.Message);
                                }
                            }
                        }
                        IsBusy = false;
                        DelCompletedArgs args = new DelCompletedArgs();
                        // DelCompleted is raised once, on the worker thread, so handlers that
                        // touch the UI must marshal to the dispatcher themselves.
                        if (DelCompleted != null)
                        {
                            DelCompleted(this, args);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error("NetwordDrive DeleteResources(List<ResourceItem> resourceItemList) Error[{0}].", ex.Message);
                        // An unexpected error still clears the busy flag and raises DelCompleted,
                        // so callers are notified in either case.
                        UIDispatcher.Invoke(new Action(() =>
                        {
                            IsBusy = false;
                        }));
                        if (DelCompleted != null)
                        {
                            DelCompleted(this, new DelCompletedArgs());
                        }
                    }
                });
            thread.Start();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        #endregion
    }
}
