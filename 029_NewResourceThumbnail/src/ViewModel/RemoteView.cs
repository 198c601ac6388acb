/*
 * View model for the cloud resource panel. It browses remote textbooks as a tree of books, units
 * and paged resource lists, and also shows downloaded resources and expanded card packages.
 * Navigation state lives in the base class's HistoryDirManager stack: OpenItem pushes entries,
 * BackDir steps back, and ShowDirectory(HistoryDirItem) picks a Display method by the entry's
 * DirType. Each Display method starts a background thread, stored in ViewThread, that fetches data
 * through ResourceAccess or DataAccess, builds ResourceItem collections, and hands the results and
 * the IsBusy flag back through UIDispatcher.Invoke. Entries must be pushed before loading, because
 * GetQueryParas and RefleshCurrentPath read the history.
 */
using System;
using System.Collections.Generic;

using Model;
using ResourceIO;
using System.Threading;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ComponentBox;
using System.Windows.Documents;
using System.IO;
using NewResourceThumbnail.Common;
using WhiteboardModel;

///<summary>
///云资源视图的viewmodel
///</summary>
namespace NewResourceThumbnail.ViewModel
{
    /// <summary>
    /// 云资源视图的viewmodel
    /// </summary>
    internal sealed class RemoteView : ResourceViewBase
    {
        #region 变量
        /// <summary>
        /// Catalog selection (grade, subject, volume, book, unit) last applied by InitView or
        /// ChangeCourse. The RootDir case of ShowDirectory(HistoryDirItem) reloads from it when the
        /// user steps back to the top.
        /// </summary>
        private CatalogInfo _catalogInfo = null;
        #endregion


        #region ResourceViewBase成员
        /// <summary>
        /// Backing field for CanFilter. The setter raises PropertyChanged so bound filter controls
        /// update. The root and book levels turn it off; unit and downloaded lists turn it on.
        /// </summary>
        bool _canFilter = true;
        public override bool CanFilter
        {
            get
            {
                return _canFilter;
            }
            set
            {
                _canFilter = value;
                this.NotifyPropertyChanged("CanFilter");
            }
        }

        /// <summary>
        /// Backing field for CanSort, with the same notification rule and the same on/off pattern
        /// as CanFilter.
        /// </summary>
        bool _canSort = true;
        public override bool CanSort
        {
            get
            {
                return _canSort;
            }
            set
            {
                _canSort = value;
                this.NotifyPropertyChanged("CanSort");
            }
        }
        #endregion



        /// <summary>
        /// Pinyin filtering is off for this view, while the path bar and resource management are
        /// on. InitView runs here, so constructing the view immediately starts loading the first
        /// directory.
        /// </summary>
        public RemoteView()
        {
            this.CanFilterByPinYin = false;
            this.CanFilter = true;
            this.CanSort = true;
            this.ShowCureentPath = true;
            this.CanManageResource = true;
            this.InitView();
            this.Filter = ResourceItemFilter.All;
        }


        #region  方法


        /// <summary>
        /// 初始化视图界面
        /// </summary>
        private void InitView()
        {
            // The view opens on the course currently selected in the shared CourseCatalogManager.
            _catalogInfo = CourseCatalogManager.CourseCatalog.CurrentCourseCatalogInfo;//得到当前的年级学科册（）
            this.PushFullUnitDirToHistory(_catalogInfo);   //如果是UnitDir则创建完整的历史目录树，否则创建Root目录作为开始的目录
            try
            {
                // Only exceptions thrown while starting the load reach the catch below; errors
                // inside the worker thread are handled there. The catch clears IsBusy and logs.
                this.ShowDirectory(_catalogInfo);
            }
            catch (Exception ex)
            {
                this.IsBusy = false;
                Logger.Log.Error(string.Format("RemoteView InitView Error ex.Message[{0}],ex.StackTrace[{1}].", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// 根据年级学科册显示对应的资源信息（间接方法）
        /// </summary>
        /// <param name="catalogInfo"></param>
        private void ShowDirectory(CatalogInfo catalogInfo)
        {
            // Any call resets the content type to remote resources, leaving the downloaded-list
            // mode.
            this.ContentType = ViewContentType.AllResouces;
            //只有当点击了2级菜单（单元 ）的时候，这里面的判断才会成立，就会进入DisplayUnitResources，使得区域5能更改成“仅显示下载的资源”的选项卡
            if (this.HistoryDirManager.CurrentDir != null && ((this.HistoryDirManager.CurrentDir.DirType == DirType.UnitDir) && (catalogInfo != null && catalogInfo.BookInfo != null && catalogInfo.Unit != null && catalogInfo.BookInfo.Code != string.Empty && catalogInfo.Unit.Code != string.Empty)))
            {
                // Taken only when the top of the history is a UnitDir and the catalog names a book
                // and a unit with non-empty codes. PushFullUnitDirToHistory uses the same test, so
                // after it builds Root > Book > Unit this goes straight to the unit's resource
                // list.
                DisplayUnitResources(catalogInfo);
            }
            else//否则一直停留在云资源的第一层目录中
            {
                // At the root the list holds books, not resources, so sorting, filtering and
                // server paging are all disabled.
                this.CanSort = false;
                this.CanFilter = false;
                this.RemotePager = false;
                // The history is reset to a single RootDir entry. It is pushed before the worker
                // starts, so anything reading the history during the load already sees the root.
                this.HistoryDirManager.ClearHistory();

                //在加载线程前添加，避免加载整理封面图片时找不到历史路径
                HistoryDirItem dirItem = new HistoryDirItem(string.Empty, catalogInfo, DirType.RootDir, this.PageIndex);
                this.HistoryDirManager.PushDir(dirItem);

                //单元排序提示信息的消除
                base.OnSortDesRefreshed(new EventArgs());
                this.RefleshCurrentPath();
                this.IsBusy = true;
                //新开线程加载书本资源等
                this.ViewThread = new Thread(new ThreadStart(
                    () =>
                    {
                        try
                        {
                            // A missing catalog, or one whose grade, subject and volume IDs are
                            // all empty, lists every book in the remote library. Otherwise the
                            // books are fetched for that grade, subject and volume.
                            if (catalogInfo == null || (catalogInfo.Grade.ID == string.Empty && catalogInfo.Subject.ID == string.Empty && catalogInfo.Volumn.ID == string.Empty))
                            {
                                this.DisplayBooks(DataAccess.Instance.RemoteLibrary.Books);
                            }
                            else
                            {
                                List<Model.BookIndex> books = DataAccess.Instance.GetBooks(ResourceCategory.Remote, catalogInfo.Grade.ID, catalogInfo.Subject.ID, catalogInfo.Volumn.ID);
                                this.DisplayBooks(books);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are only logged. The finally block still clears IsBusy on the
                            // UI thread, so the busy state ends even after a failed load.
                            Logger.Log.Error("ShowDirectory(catorgory) Error", ex);
                        }
                        finally
                        {
                            this.UIDispatcher.Invoke(new Action(() =>
                                {

                                    this.IsBusy = false;


                                }));
                        }
                    }));
                // The new thread is stored in ViewThread, replacing the reference to any earlier
                // loader.
                this.ViewThread.Start();
            }

        }

        /// <summary>
        /// 显示资源标题（一级目录（不同年级的教材）的标题）
        /// </summary>
        /// <param name="books"></param>
        private void DisplayBooks(List<BookIndex> books)
        {
            // Walks the source from the end backwards and keeps only books with at least one
            // resource, so the shown order is the reverse of the source. Example: [A(3), B(0),
            // C(5)] gives [C, A].
            var newbooks = new List<BookIndex>();
            for (int i = books.Count - 1; i > -1; i--)
            {
                if (books[i].ResourceCount > 0)
                {
                    newbooks.Add(books[i]);
                }
            }
            // Items are created on the worker thread. Only the pager flag and the swap of the list
            // are marshalled to the UI thread.
            ObservableCollection<ResourceItem> items = this.GetResoruceItems(newbooks);
            this.UIDispatcher.Invoke(new Action(() =>
                {
                    this.RemotePager = false;
                    this.RefleshView(items);
                }));
        }

        /// <summary>
        /// 显示资源单元（单元 ）
        /// </summary>
        /// <param name="catalogInfo"></param>
        private void DisplayUnitResources(CatalogInfo catalogInfo)
        {
            // Relies on the history already ending in the unit entry, because DisplayUnitContent
            // reads the book and unit codes from it. The load always starts at server page 1.
            this.RefleshCurrentPath();
            this.IsBusy = true;

            //显示资源内容
            this.DisplayUnitContent(1, PageSize);
        }

        /// <summary>
        /// 封装非threadAction的处理
        /// </summary>
        /// <param name="books"></param>
        /// <returns></returns>
        private ObservableCollection<ResourceItem> GetResoruceItems(List<BookIndex> books)
        {
            // Wraps each book in a ResourceItem, keeping input order. An empty list yields an
            // empty collection.
            ObservableCollection<ResourceItem> items = new ObservableCollection<ResourceItem>();
            ResourceItem resourceItem;
            foreach (BookIndex book in books)
            {
                resourceItem = new ResourceItem(book);
                items.Add(resourceItem);
            }
            return items;
        }

        /// <summary>
        /// 显示目录内容
        /// </summary>
        /// <param name="dirItem"></param>
        private void ShowDirectory(HistoryDirItem dirItem)
        {
            ObservableCollection<ResourceItem> items = new ObservableCollection<ResourceItem>();
            // Picks the loader for the entry's level. Each loader manages IsBusy and its own
            // thread.
            switch (dirItem.DirType)
            {
                case DirType.BookDir:
                    BookIndex bookIndexInfo = dirItem.RealDir as BookIndex;
                    this.DisplayBookContent(bookIndexInfo);
                    break;
                case DirType.UnitDir:
                    {
                        // Re-entering a unit always fetches server page 1. BackDir restores
                        // PageIndex after this returns.
                        this.DisplayUnitContent(1, PageSize);
                        break;
                    }
                case DirType.RootDir:
                    // Returning to the root reloads from the stored catalog. That path also resets
                    // the history to a single root entry.
                    this.ShowDirectory(_catalogInfo);
                    break;
                case DirType.DownloadedDir:
                    this.DisplayDownloadedResouces();
                    break;
                // Expanded card packages and card package entries have no loader here, so showing
                // them leaves ResourceItems unchanged.
                case DirType.LocalDir:
                    break;
                case DirType.CardPackage:
                    break;
                default:
                    break;
            }


        }

        /// <summary>
        /// PushFull单元Dir历史目录
        /// </summary>
        /// <param name="catalogInfo"></param>
        private void PushFullUnitDirToHistory(CatalogInfo catalogInfo)
        {
            // The history is rebuilt as Root, Book, Unit only when the catalog names a book and a
            // unit with non-empty codes. Each entry records the current PageIndex. Otherwise the
            // history is left as is, and ShowDirectory creates the root entry.
            if ((catalogInfo != null && catalogInfo.BookInfo != null && catalogInfo.Unit != null && catalogInfo.BookInfo.Code != string.Empty && catalogInfo.Unit.Code != string.Empty))
            {
                this.HistoryDirManager.ClearHistory();
                //初始化Dir的内容
                HistoryDirItem dirItem = new HistoryDirItem(string.Empty, catalogInfo, DirType.RootDir, this.PageIndex);
                this.HistoryDirManager.PushDir(dirItem);

                // The BookDir entry must sit directly beneath the UnitDir entry, because
                // GetQueryParas takes the book code from PreviousDir and the unit code from
                // CurrentDir.
                HistoryDirItem dirItem1 = new HistoryDirItem(catalogInfo.BookInfo.Title, catalogInfo.BookInfo, DirType.BookDir, this.PageIndex);
                this.HistoryDirManager.PushDir(dirItem1);

                HistoryDirItem dirItem2 = new HistoryDirItem(catalogInfo.Unit.Name, catalogInfo.Unit, DirType.UnitDir, this.PageIndex);
                this.HistoryDirManager.PushDir(dirItem2);

                //单元排序提示信息的消除
                base.OnSortDesRefreshed(new EventArgs());

                //刷新当前路径
                this.RefleshCurrentPath();
            }
        }

        /// <summary>
        /// Pop当前目录
        /// </summary>
        private void PopHistoryDir()
        {
            // OpenItem uses this to undo a push when loading the pushed directory fails. The path
            // bar is then refreshed to match.
            this.HistoryDirManager.PopDir();
            this.RefleshCurrentPath();
        }

        /// <summary>
        /// 显示课本内容（首次进入资源中心的第一层目录，带单元）
        /// </summary>
        /// <param name="bookIndexInfo"></param>
        private void DisplayBookContent(BookIndex bookIndexInfo)
        {
            // The units under a book are neither sorted, filtered nor paged.
            this.CanSort = false;
            this.CanFilter = false;
            ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
            this.RemotePager = false;

            Book book = null;
            this.IsBusy = true;
            this.ViewThread = new Thread(new ThreadStart(
                () =>
                {
                    try
                    {

                        // Fetches the book's unit structure from the remote source. A failure,
                        // often network related, is logged and leaves book null.
                        book = ResourceAccess.GetBookInfo(ResourceCategory.Remote, bookIndexInfo.Code, true, false);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error(string.Format("book = ResourceAccess.GetBookInfo(Model.ResourceCategory.Remote, bookIndexInfo.Code) 可能网络连接失败导致从服务端获取最新的同步课本信息失败,Error{0}", ex.Message));
                    }
                    // A null result is replaced by an empty book with no units, so the view shows
                    // an empty list instead of stopping.
                    if (book == null)
                    {
                        book = new Book();
                        book.IndexInfo = bookIndexInfo;
                        book.Units = new List<Model.Unit>();
                        Logger.Log.Error("RemoteView book = ResourceAccess.GetBookInfo(Model.ResourceCategory.Remote, bookIndexInfo.Code) =null ！");

                    }
                    // Each unit becomes a ResourceItem whose SourceData is the Model.Unit.
                    // OpenItem recognizes that type to drill into the unit.
                    foreach (Model.Unit unit in book.Units)
                    {
                        ResourceItem resourceItem = new ResourceItem(unit);
                        resourceItems.Add(resourceItem);
                    }
                    // The list and IsBusy are updated together in one UI-thread call.
                    this.UIDispatcher.Invoke(new Action(() =>
                        {
                            this.RefleshView(resourceItems);
                            this.IsBusy = false;
                        }));
                }));
            this.ViewThread.Start();

        }

        /// <summary>
        /// 显示单元内容（课时）
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        private void DisplayUnitContent(int pageIndex = 1, int pageSize = 15)
        {
            // Unit lists are sorted and filtered by the server, so both controls are enabled.
            this.CanSort = true;
            this.CanFilter = true;
            ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
            // Query parameters are built on the calling thread before the worker starts. They
            // capture the history, sort and filter as they stand at the time of the call.
            ResourceQueryParams paras = this.GetQueryParas();
            int totlaCount = 0;

            this.IsBusy = true;
            this.ViewThread = new Thread(new ThreadStart(
                () =>
                {
                    List<ResourceIndex> listIndex = null;
                    try
                    {
                        // pageIndex is 1-based for the server. totlaCount receives the number of
                        // matching resources across all pages, which the pager is given below.
                        listIndex = ResourceAccess.QueryResourceListByPage(ResourceCategory.Remote, paras, ref totlaCount, pageIndex, pageSize);
                    }
                    catch (Exception ex)
                    {

                    }
                    // An exception in the query above leaves listIndex null and lands here. The
                    // final dispatch below still runs, showing an empty list with server paging
                    // on.
                    if (listIndex == null)
                    {
                        this.UIDispatcher.Invoke(new Action(() =>
                        {

                            this.IsBusy = false;
                        }));
                        Logger.Log.Error("ResourceAccess.QueryResourceListByPage(ResourceCategory.Remote, paras, ref totlaCount, -1, 15) 异常!");
                    }
                    else
                    {
                        foreach (ResourceIndex item in listIndex)
                        {
                            // Null entries from the service are logged and skipped, so one bad
                            // record doesn't drop the whole page.
                            if (item == null)
                            {
                                Logger.Log.Error("DisplayUnitContent item 值为NULL！");
                                continue;
                            }
                            else
                            {
                                ResourceItem resourceItem = new ResourceItem(item);
                                resourceItems.Add(resourceItem);
                            }
                        }

                    }
                    // The total count feeds the pager. InvalidateRequerySuggested makes WPF
                    // re-query command availability, such as back navigation, now that loading has
                    // finished.
                    this.UIDispatcher.Invoke(new Action(() =>
                    {
                        this.RemotePager = true;
                        this.ResourceItemsCount = totlaCount;
                        this.RefleshView(resourceItems);

                        this.IsBusy = false;
                        CommandManager.InvalidateRequerySuggested();
                    }));

                }));
            this.ViewThread.Start();
        }

        /// <summary>
        /// 刷新视图
        /// </summary>
        /// <param name="resourceItems"></param>
        private void RefleshView(ObservableCollection<ResourceItem> resourceItems)
        {
            // Replaces the collection as a whole rather than editing the existing one.
            this.ResourceItems = resourceItems;


        }

        /// <summary>
        /// 得到查询条件
        /// </summary>
        /// <returns></returns>
        private ResourceQueryParams GetQueryParas()
        {
            // The book code comes from the entry just below the top of the history, and the unit
            // code from the top entry. Example: Root > Book > Unit sets both; Root > Downloaded
            // sets neither, since those entries carry no BookIndex or Unit.
            ResourceQueryParams queryParams = new ResourceQueryParams();
            var currentDir = this.HistoryDirManager.CurrentDir;
            var previousDir = this.HistoryDirManager.PreviousDir;
            if (previousDir != null && previousDir.RealDir is BookIndex)
            {
                queryParams.Book = (previousDir.RealDir as BookIndex).Code;
            }
            if (currentDir != null && currentDir.RealDir is Model.Unit)
            {
                queryParams.Unit = (currentDir.RealDir as Model.Unit).Code;
            }



            List<ResourceUsage> usages = new List<ResourceUsage>();

            // Any direction other than ASC is sent as descending.
            if (this.SortDirection == SortDirection.ASC)
            {
                queryParams.OrderBy = "asc";
            }
            else
            {
                queryParams.OrderBy = "desc";
            }
            switch (this.SortMode)
            {
                // Creation time and modification time both sort by upload time on the server.
                // Unknown modes fall back to title.
                case ResourceItemSortMode.ByCreationTime:
                case ResourceItemSortMode.ByModifyTime:
                    queryParams.OrderField = "uploadtime";
                    break;
                case ResourceItemSortMode.ByExtension:
                    queryParams.OrderField = "resourcetype";
                    break;
                case ResourceItemSortMode.BySize:
                    queryParams.OrderField = "size";
                    break;
                case ResourceItemSortMode.ByName:
                    queryParams.OrderField = "title";
                    break;
                default:
                    queryParams.OrderField = "title";
                    break;
            }

            // All requests card packages, courseware and teaching material; each single filter
            // requests one usage. An unrecognized filter leaves the usage list empty.
            switch ((ResourceItemFilter)this.Filter)
            {
                case ResourceItemFilter.All:
                    usages.Add(ResourceUsage.CardPackage);
                    usages.Add(ResourceUsage.Courseware);
                    usages.Add(ResourceUsage.TeachMaterial);
                    break;
                case ResourceItemFilter.CardPackage:
                    usages.Add(ResourceUsage.CardPackage);
                    break;
                case ResourceItemFilter.Material:
                    usages.Add(ResourceUsage.TeachMaterial);
                    break;
                case ResourceItemFilter.Courseware:
                    usages.Add(ResourceUsage.Courseware);
                    break;
                default: break;
            }

            queryParams.Usages = usages;
            queryParams.Usages = usages;
            return queryParams;
        }

        /// <summary>
        /// 切换课本单元
        /// </summary>
        /// <param name="args"></param>
        public void ChangeCourse(CourseCatalogChangedEventArgs args)
        {
            if (_catalogInfo == null)
            {
                _catalogInfo = new CatalogInfo();
            }
            // The new catalog replaces the stored one. The history is then rebuilt if the catalog
            // names a unit, ReCheckdItems is called on the shared catalog, and the matching
            // directory is shown.
            _catalogInfo = args.CatalogInfo;

            this.PushFullUnitDirToHistory(_catalogInfo);   //如果是UnitDir则创建完整的历史目录树，否则创建Root目录作为开始的目录
            try
            {
                CourseCatalogManager.CourseCatalog.ReCheckdItems();
                this.ShowDirectory(_catalogInfo);
            }
            catch (Exception ex)
            {

                // Only exceptions raised while starting the load reach here. IsBusy is cleared so
                // the panel stays usable.
                this.IsBusy = false;
                Logger.Log.Error(string.Format("RemoteView ChangeCourse Error ex.Message[{0}],ex.StackTrace[{1}].", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// 后退目录
        /// </summary>
        public override void BackDir()
        {
            try
            {
                //当回退的时候 保存page 的Index。解决前进后退 pageIndex 处理不一致的问题。
                var page = this.HistoryDirManager.CurrentDir.PageIndex;
                // Each entry stores the PageIndex in effect when it was pushed, which is the
                // parent list's page at the moment the user drilled in. Reading it from the entry
                // being left and assigning it after the load returns the user to that page.
                // Previous() steps the history back and returns the entry to load.
                HistoryDirItem dir = this.HistoryDirManager.Previous();   //回退到上一个
                // The content type switches back to remote resources only when the target is not
                // the root and the history holds no downloaded entry. Going back to the root keeps
                // the current content type.
                if (dir.DirType != DirType.RootDir && !this.HistoryDirManager.Exist(DirType.DownloadedDir))
                {

                    this.ContentType = ViewContentType.AllResouces;

                }
                //单元排序提示信息的消除
                base.OnSortDesRefreshed(new EventArgs());


                try
                {

                    // IsBusy is raised before dispatching. Loaders that start a thread clear it
                    // when they finish.
                    this.IsBusy = true;
                    this.ShowDirectory(dir);
                    this.RefleshCurrentPath();
                    this.PageIndex = page;
                }
                catch (Exception ex)
                {
                    this.IsBusy = false;
                    Logger.Log.Error(string.Format("RemoteView BackDir Error ex.Message[{0}],ex.StackTrace[{1}].", ex.Message, ex.StackTrace));
                }
            }
            catch (Exception ex)
            {

                // Failures outside the inner block, such as reading the history, are logged and
                // reported through PopErrMsg, which also clears IsBusy.
                Logger.Log.Error("云资源 public override void BackDir(),Error[{0}].", ex.Message);
                PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
            }

        }

        /// <summary>
        /// 打开目录
        /// </summary>
        /// <param name="item"></param>
        public override void OpenItem(ResourceItem item)
        {
            // Only book and unit items create a directory entry. Resource and package items are
            // opened or downloaded without changing the history.
            HistoryDirItem dir = null;
            //历史路径主要在DisplayResourceItem(item); 中进行调整，还有就是DisplayDownloadedResouce(item)
            if (item.SourceData is BookIndex)
            {
                //云资源面板的第一层目录
                BookIndex book = item.SourceData as BookIndex;
                dir = new HistoryDirItem(book.Title, book, DirType.BookDir, this.PageIndex);
            }
            else if (item.SourceData is Model.Unit)
            {
                //云资源面板的第二层目录
                Model.Unit unit = item.SourceData as Model.Unit;
                dir = new HistoryDirItem(unit.Name, unit, DirType.UnitDir, this.PageIndex);
            }
            else if (item.SourceData is ResourceIndex)
            {
                try
                {
                    this.OpenResourceIndex(item);//卡包和资源
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("云资源 public override void BackDir(),Error[{0}].", ex.Message);
                    PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
                }

            }
            else if (item.SourceData is ResourceObject)
            {
                // In this view, ResourceObject items come only from an expanded card package. The
                // item is raised as selected from local resources, then raised as unselected as
                // well.
                ResourceItemsSelectedEventArgs selectedArgs = new ResourceItemsSelectedEventArgs(new List<ResourceItem>() { item }, FileSource.LocalResources);
                base.OnResourceItemsSelected(selectedArgs);
                UnSelectedResourceItemEventArgs unSelectedArgs = new UnSelectedResourceItemEventArgs(item);
                base.OnUnSelectedResourceItem(unSelectedArgs);
            }
            if (dir != null)
            {
                this.IsBusy = true;
                try
                {
                    // The entry is pushed before loading because GetQueryParas and
                    // RefleshCurrentPath read the history. PageIndex then resets to 0 for the new
                    // list.
                    this.HistoryDirManager.PushDir(dir);
                    //单元排序提示信息的消除
                    base.OnSortDesRefreshed(new EventArgs());
                    this.ShowDirectory(dir);
                    this.RefleshCurrentPath();
                    this.PageIndex = 0;
                }
                catch (Exception ex)
                {
                    // If starting the load throws, the pushed entry is popped again so the history
                    // matches what is shown.
                    this.IsBusy = false;
                    Logger.Log.Error("云资源 展开目录 ShowDirectory(dir) ,Error[{0}].", ex.Message);
                    PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
                    this.PopHistoryDir();
                }
            }
            // Command availability is re-queried, since back navigation may now be possible.
            CommandManager.InvalidateRequerySuggested();
        }

        private void OpenResourceIndex(ResourceItem item)
        {
            // There are three outcomes. If the resource is downloaded and its file exists, it is
            // opened; if it is downloaded but the file is missing, an open-failed message is
            // shown; if it is not downloaded, a download is queued. Every path except card package
            // expansion raises the item as unselected.
            ResourceIndex indexInfo = item.SourceData as ResourceIndex;
            //判断资源或卡包是否已下载
            if (ResourceAccess.IsResourceDownloaded(indexInfo.ID, ResourceCategory.Remote))
            {
                string path = ResourceAccess.GetResourceFile(indexInfo.Category, indexInfo.ID, string.Empty, null);
                FileInfo fileInfo = new FileInfo(path);
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    // ZBP resources are card packages and are expanded into the panel instead of
                    // being handed on.
                    if (indexInfo.ResourceType == ResourceType.ZBP)
                    {
                        this.ExpandCardPackage(indexInfo);
                    }
                    else
                    {
                        // The local file path is stored on the item before it is raised as
                        // selected, so the selection event carries it.
                        item.FilePath = path;
                        ResourceItemsSelectedEventArgs selectedArgs = new ResourceItemsSelectedEventArgs(new List<ResourceItem>() { item }, FileSource.LocalResources);
                        base.OnResourceItemsSelected(selectedArgs);
                        UnSelectedResourceItemEventArgs unSelectedArgs = new UnSelectedResourceItemEventArgs(item);
                        base.OnUnSelectedResourceItem(unSelectedArgs);
                    }
                }
                else
                {
                    MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());
                    UnSelectedResourceItemEventArgs unSelectedArgs = new UnSelectedResourceItemEventArgs(item);
                    base.OnUnSelectedResourceItem(unSelectedArgs);
                }
            }
            else
            {
                // A resource that is not yet downloaded is queued with the shared DownloadManager
                // and deselected.
                DownloadManager.Instance.AddDownloadItem(new DownloadItem(item));
                UnSelectedResourceItemEventArgs unSelectedArgs = new UnSelectedResourceItemEventArgs(item);
                base.OnUnSelectedResourceItem(unSelectedArgs);
            }
        }

        /// <summary>
        /// 展开卡包
        /// </summary>
        /// <param name="indexInfo"></param>
        private void ExpandCardPackage(ResourceIndex indexInfo)
        {
            // The package is pushed as a LocalDir entry before loading, so the path bar and back
            // navigation include it. ShowDirectory has no loader for LocalDir.
            this.IsBusy = true;

            HistoryDirItem dir = new HistoryDirItem(indexInfo.Title, indexInfo, DirType.LocalDir, this.PageIndex);  //添加到Dir历史目录中
            this.HistoryDirManager.PushDir(dir);
            //单元排序提示信息的消除
            base.OnSortDesRefreshed(new EventArgs());
            this.RefleshCurrentPath();
            this.ViewThread = new Thread(new ThreadStart(
                () =>
                {
                    try
                    {
                        this.RemotePager = false;
                        {
                            ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
                            // Loads the package contents. A null result shows the open-failed
                            // message and leaves the current list in place.
                            ResourcePackage pack = ResourceAccess.GetResourcePackage(indexInfo, null, true, null);
                            if (pack != null)
                            {
                                foreach (ResourceObject obj in pack.Resources)
                                {
                                    ResourceItem item = new ResourceItem(obj);
                                    // Resources flagged IsEBookNotSupportResource are left out of
                                    // the list.
                                    if (!item.IsEBookNotSupportResource)
                                        resourceItems.Add(item);
                                }
                                //在borderTools中唯一的地方展开卡包
                                this.UIDispatcher.Invoke(new Action(() =>
                                {

                                    this.ResourceItems = resourceItems;
                                    this.PageIndex = 0;   //将卡包内的资源页码从0开始
                                    this.IsBusy = false;
                                }));
                            }
                            else
                            {
                                MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());//申请失败
                                this.UIDispatcher.Invoke(new Action(() =>
                                {
                                    this.IsBusy = false;
                                }));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // On any exception the busy flag is cleared and the open-failed message is
                        // shown. The LocalDir entry stays in the history.
                        this.UIDispatcher.Invoke(new Action(() =>
                        {
                            this.IsBusy = false;
                        }));
                        Logger.Log.Error("展开卡包错误 private void ExpandCardPackage(ResourceIndex indexInfo) Error[{0}].", ex.Message);
                        MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());
                    }
                }));
            this.ViewThread.Start();
        }

        /// <summary>
        /// 刷新当前路径
        /// </summary>
        private void RefleshCurrentPath()
        {
            //主界面中用于初始化地址栏信息（当用户打开"云资源"的时候，会初始化）
            this.UIDispatcher.Invoke(new Action(() =>
                {
                    // With no previous entry the path shows the fixed root label; deeper in the
                    // tree it shows the history's CurrentShowDir text.
                    if (this.HistoryDirManager.PreviousDir != null)
                    {

                        this.CurrentPath = this.HistoryDirManager.CurrentShowDir;


                    }
                    else
                    {
                        this.CurrentPath = "资源云平台";
                    }

                }));
            // Called from both UI and worker threads. Invoke blocks until the path is set, and
            // then commands are re-queried.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// 是否能够后退目录
        /// </summary>
        /// <returns></returns>
        public override bool CanBackDir()
        {
            // Back is possible whenever the history has an entry below the current one.
            return !(this.HistoryDirManager.PreviousDir == null);
        }

        /// <summary>
        /// 提示错误消息
        /// </summary>
        /// <param name="msg"></param>
        private void PopErrMsg(string msg)
        {
            // Clears the busy flag so the panel is usable again, then shows the configured
            // server-access failure message.
            this.IsBusy = false;
            MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "accessServerResFailed").ToString());
        }

        /// <summary>
        /// 显示下载过的资源
        /// </summary>
        public override void DisplayDownloadedResouces()
        {
            // Downloaded resources are sorted and filtered by reloading, and server paging is
            // turned off.
            this.CanFilter = true;
            this.CanSort = true;
            this.ContentType = ViewContentType.LocalResouces;
            this.RemotePager = false;   //在显示已下载的内容的时候 禁用remote资源翻页

            // The history is reset to Root > Downloaded, so back returns to the root.
            // GetQueryParas then finds no book or unit and queries by sort order and usage only.
            this.HistoryDirManager.ClearHistory();   //这里是用来判断工具栏上是否显示前进、后退按钮
            HistoryDirItem dirItem = new HistoryDirItem("资源云平台", null, DirType.RootDir, this.PageIndex);

            this.HistoryDirManager.PushDir(dirItem);
            HistoryDirItem dirItem1 = new HistoryDirItem("已下载资源", null, DirType.DownloadedDir, this.PageIndex);
            this.HistoryDirManager.PushDir(dirItem1);

            //单元排序提示信息的消除
            base.OnSortDesRefreshed(new EventArgs());

            this.RefleshCurrentPath();



            ResourceQueryParams paras = this.GetQueryParas();
            int totalCount = 0;
            this.IsBusy = true;
            this.ViewThread = new Thread(new ThreadStart(() =>
            {
                List<ResourceIndex> downloadedResources = null;
                try
                {
                    // On failure the error is logged and shown, downloadedResources stays null,
                    // and the null branch below clears the list.
                    downloadedResources = ResourceAccess.GetDownloadedResource(ResourceCategory.Remote, paras, ref totalCount, -1, 20);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("云 DisplayDownloadedResoucesError[{0}].", ex.Message);
                    MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "accessServerResFailed").ToString());
                }
                if (downloadedResources == null)
                {
                    this.UIDispatcher.Invoke(new Action(() =>
                    {
                        this.ResourceItems = new ObservableCollection<ResourceItem>();
                        this.IsBusy = false;
                    }));
                    return;
                }
                // The service list is narrowed to entries that IsResourceDownloaded confirms.
                // ResourceItemsCount below still uses the service's totalCount, not the size of
                // this narrowed list.
                downloadedResources = this.GetDownloadResources(downloadedResources);
                ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
                resourceItems = this.GetResourceItems(downloadedResources);

                this.UIDispatcher.Invoke(new Action(() =>
                {
                    this.RemotePager = false;
                    this.ResourceItemsCount = totalCount;
                    this.RefleshView(resourceItems);
                    // PageIndex resets to 0 on every reload of the downloaded list.
                    this.PageIndex = 0;

                    this.IsBusy = false;
                    CommandManager.InvalidateRequerySuggested();
                }));
            }))
            ;
            this.ViewThread.Start();
        }
        /// <summary> 
        /// 通过ridx获取已下载的资源
        /// </summary>
        /// <param name="resources"></param>
        /// <returns></returns>
        public List<ResourceIndex> GetDownloadResources(List<ResourceIndex> resources)
        {
            // Keeps input order, and checks each entry against its own category. Example: from
            // three entries where only the second is downloaded, a one-element list holding it is
            // returned. An empty input gives an empty list.
            List<ResourceIndex> downResourceIndexs = new List<ResourceIndex>();
            foreach (ResourceIndex item in resources)
            {
                if (ResourceAccess.IsResourceDownloaded(item.ID, item.Category))
                {
                    downResourceIndexs.Add(item);
                }
            }
            return downResourceIndexs;
        }

        /// <summary>
        /// 封装非threadAction的处理
        /// </summary>
        /// <param name="lstIndex"></param>
        /// <returns></returns>
        private ObservableCollection<ResourceItem> GetResourceItems(List<ResourceIndex> lstIndex)
        {
            // A null list yields an empty collection. Null entries are logged and skipped.
            ObservableCollection<ResourceItem> items = new ObservableCollection<ResourceItem>();
            if (lstIndex != null)
            {
                ResourceItem resourceItem;
                foreach (ResourceIndex index in lstIndex)
                {
                    if (index == null)
                    {
                        Logger.Log.Error("Remote GetResourceItems item 值为NULL！");
                        continue;
                    }
                    else
                    {
                        resourceItem = new ResourceItem(index);
                        items.Add(resourceItem);
                    }
                }
            }
            return items;
        }






        /// <summary>
        /// 删除资源-用户控制删除
        /// </summary>
        /// <param name="resourceItemList"></param>
        public override void DeleteResources(List<ResourceItem> resourceItemList)
        {
            // Deletion runs on its own thread, which is not stored in ViewThread.
            Thread threadDel = new Thread(new ThreadStart(() =>
            {
                try
                {
                    foreach (ResourceItem item in resourceItemList)
                    {
                        // BusyMessage and IsBusy are set again for each item.
                        this.BusyMessage = "正在处理,请稍候...";

                        this.UIDispatcher.Invoke(new System.Action(() =>
                        {
                            this.IsBusy = true;
                        }));

                        ResourceIndex index = null;
                        // Only ResourceIndex items are deleted; other items are skipped.
                        if (item.SourceData is ResourceIndex)
                        {
                            index = item.SourceData as ResourceIndex;
                            try
                            {
                                // A resource that ResourceBeUsed reports as in use is not deleted,
                                // and ShowDelFailedMsg is called for it. Otherwise its remote
                                // cache and thumbnail cache are removed.
                                if (ResourceBeUsed(index))
                                {
                                    this.ShowDelFailedMsg(item);
                                }
                                else
                                {
                                    ResourceAccess.DeleteRemotalCache(index.ID, index.Category);
                                    DataAccess.Instance.DelThumbCache(index);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure on one item is reported and logged, and the loop goes
                                // on with the next item.
                                this.ShowDelFailedMsg(item);
                                Logger.Log.Error("RemoteView DeleteResources(List<ResourceItem> resourceItemList) 删除项 Error[{0}].", ex.Message);
                            }
                        }
                    }
                    // After the loop, the downloaded list is reloaded on the UI thread so it
                    // reflects the deletions.
                    this.UIDispatcher.Invoke(new Action(() =>
                    {
                        this.DisplayDownloadedResouces();
                        this.IsBusy = false;
                    }));
                    // DelCompleted is raised on the worker thread, both after normal completion
                    // and after an unexpected error.
                    if (this.DelCompleted != null)
                    {
                        this.DelCompleted(this, new DelCompletedArgs());
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Log.Error("NetwordDrive DeleteResources(List<ResourceItem> resourceItemList) Error[{0}].", ex.Message);
                    this.UIDispatcher.Invoke(new Action(() =>
                    {
                        this.IsBusy = false;
                    }));
                    if (this.DelCompleted != null)
                    {
                        this.DelCompleted(this, new DelCompletedArgs());
                    }
                }
            }));
            threadDel.Start();
        }

        /// <summary>
        /// 处理分页（实际上是对每一个单元的处理）
        /// </summary>
        public override void HandlePager(int pageIndex, int pageSize)
        {
            if (this.RemotePager)
            {
                // The pager counts pages from 0 and the server from 1, so pager page 0 loads
                // server page 1, with the pager's page size. Nothing happens unless RemotePager is
                // on, which only DisplayUnitContent sets.
                this.DisplayUnitContent(pageIndex + 1, pageSize);
            }
        }

        /// <summary>
        /// 处理过滤（筛选）
        /// </summary>
        /// <param name="selectionMode"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override System.Predicate<object> HandleFilter(NewResourceThumbnail.ResourceSelectionMode selectionMode, object filter)
        {
            // The list counts as server-loaded when it is empty or its first item is not a
            // ResourceObject. In this view, ResourceObject items come only from ExpandCardPackage.
            bool isUnLoadingSource = this.ResourceItems.Count > 0 ? (!(this.ResourceItems[0].SourceData is ResourceObject)) : true;
            // When the filter changes, pageIndex is 0, so the unit reload below fetches server
            // page 1.
            int pageIndex = (this.Filter == filter) ? this.PageIndex : 0;
            if (isUnLoadingSource || this.CurrentHistoryDir.DirType == DirType.UnitDir)
            {
                ResourceItemFilter currFilter = (ResourceItemFilter)this.Filter;
                ResourceItemFilter tmpFilter = (ResourceItemFilter)filter;
                {
                    // Choosing the filter that is already active does nothing.
                    if (this.Filter == filter)
                        return null;
                    this.Filter = filter;

                    // Unit lists are re-queried with the new filter, and the null return means no
                    // local filtering. Downloaded lists are reloaded and also get the base
                    // predicate. At root or book level only the new filter is stored.
                    if(this.HistoryDirManager.CurrentDir != null && this.HistoryDirManager.CurrentDir.DirType == DirType.UnitDir)
                    {
                        this.ReloadCurrentCourseResource(pageIndex);
                        this.PageIndex = pageIndex;
                        return null;
                    }
                    else if (this.HistoryDirManager.CurrentDir != null && this.HistoryDirManager.CurrentDir.DirType == DirType.DownloadedDir)
                    {
                        this.DisplayDownloadedResouces();
                        return base.HandleFilter(selectionMode, filter);
                    }
                }
            }
            else
            {
                // Card package contents are filtered locally by the base predicate.
                return base.HandleFilter(selectionMode, filter);
            }
            return null;
        }

        /// <summary>
        /// 处理资源排序
        /// </summary>
        /// <param name="sortMode"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public override SortDescriptionCollection HandleSort(ResourceItemSortMode sortMode, SortDirection direction)
        {
            // Uses the same server-loaded test as HandleFilter.
            bool isUnLoadingSource = this.ResourceItems.Count > 0 ? (!(this.ResourceItems[0].SourceData is ResourceObject)) : true;
            if (isUnLoadingSource || this.CurrentHistoryDir.DirType == DirType.UnitDir)
            {
                // Downloaded resources use the base class's local sort.
                if (this.ContentType == ViewContentType.LocalResouces)
                {
                    return base.HandleSort(sortMode, direction);
                }
                else
                {
                    //同一项时返回
                    if (SortMode == sortMode && this.SortDirection == direction)
                        return null;

                    // The new mode and direction are stored, then the unit list is reloaded from
                    // the server in that order. At non-unit levels the reload does nothing, and
                    // the stored settings apply to the next query.
                    SortMode = sortMode;
                    this.SortDirection = direction;
                    ReloadCurrentCourseResource();
                    return null;
                }
            }
            // Card package contents get no sort descriptions.
            return null;
        }

        /// <summary>
        /// 重新加载当前课程资源
        /// </summary>
        private void ReloadCurrentCourseResource(int pageIndex = -999)
        {


                // A reload requested while a load is running is dropped.
                if (this.IsBusy)
                {
                    return;
                }
                // The value -999 means use the current PageIndex. Example: PageIndex 2 with no
                // argument reloads server page 3, since the pager counts from 0 and the server
                // from 1.
                int currPage = (pageIndex == -999) ? this.PageIndex : pageIndex;
                // Also switches the content type back to remote resources, even when no unit is
                // shown.
                this.ContentType = ViewContentType.AllResouces;
                if (this.HistoryDirManager.CurrentDir != null && this.HistoryDirManager.CurrentDir.DirType == DirType.UnitDir)
                {
                    this.DisplayUnitContent(currPage + 1, PageSize);
                }

        }
        /// <summary>
        /// 释放资源
        /// </summary>
        public override void Dispose()
        {
            // Disposal is left entirely to the base class.
            base.Dispose();
        }


        #endregion
    }


}
