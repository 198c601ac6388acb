/*
 * Presents the province resource library as a navigable tree in a WPF view model. The levels are a
 * root list of textbooks, the units of a chosen book, a server-paged list of resources in a unit,
 * the contents of an expanded courseware package, and a separate list of downloaded resources.
 * Navigation state lives in HistoryDirManager as a stack of HistoryDirItem entries: ShowDirectory,
 * OpenItem and BackDir push or pop entries and pick a loader from the entry's DirType, and
 * GetQueryParas later reads the book and unit codes back out of that stack. Each loader sets
 * IsBusy, runs the remote or disk query on a new ViewThread, and passes the resulting
 * ResourceItems, counts and busy flag back through UIDispatcher. While a unit is shown, filtering
 * and sorting go to the server as query parameters; for local lists they go to the base class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using ComponentBox;
using Model;
using NewResourceThumbnail.Common;
using ResourceIO;
using WhiteboardModel;

namespace NewResourceThumbnail.ViewModel
{
    /// <summary>
    /// Category-specific calls below use ResourceCategory.Provinces, except the downloaded-list
    /// check and the cache deletion, which use each resource's own Category.
    /// </summary>
    internal sealed class ProvinceView : ResourceViewBase
    {
        #region 属性
       
        /// <summary>
        /// Backing field for CanFilter. Loaders switch it off for book and unit-list views and on
        /// for unit resource pages and the downloaded list.
        /// </summary>
        private bool _canFilter = true;
        public override bool CanFilter
        {
            get
            {
                return _canFilter;
            }
            set
            {
                _canFilter = value;
                // The notification fires on every assignment, even when the value is unchanged, so
                // bindings refresh whenever a loader sets it.
                NotifyPropertyChanged("CanFilter");
            }
        }

        /// <summary>
        /// Backing field for CanSort, toggled in step with _canFilter by the same loaders.
        /// </summary>
        private bool _canSort = true;
        public override bool CanSort
        {
            get
            {
                return _canSort;
            }
            set
            {
                _canSort = value;
                NotifyPropertyChanged("CanSort");
            }
        }
        #endregion

        /// <summary>
        /// The flags set here are overwritten by whichever loader InitView reaches. For example,
        /// ShowDirectory clears CanSort and CanFilter when it falls back to the book list.
        /// </summary>
        public ProvinceView()
        {
            CanFilterByPinYin = false;
            CanFilter = true;
            CanSort = true;
            ShowCureentPath = true;
            CanManageResource = true;
            InitView();
            Filter = ResourceItemFilter.All;
        }

        /// <summary>
        /// Builds the root, book and unit history first, so ShowDirectory sees a UnitDir as current
        /// and loads that unit directly. Without a complete catalog selection, ShowDirectory
        /// instead takes the book-list path and resets history to a single root entry.
        /// </summary>
        private void InitView()
        {
            _catalogInfo = CourseCatalogManager.CourseCatalog.CurrentCourseCatalogInfo;
            PushFullUnitDirToHistory(_catalogInfo);
            try
            {
                ShowDirectory(_catalogInfo);
            }
            catch (Exception e)
            {
                // Only exceptions thrown on this thread land here. Errors inside the worker
                // started by ShowDirectory are logged there, so this catch just clears the busy
                // flag.
                IsBusy = false;
                Logger.Log.Error(string.Format("RemoteView InitView Error ex.Message[{0}],ex.StackTrace[{1}].", e.Message, e.StackTrace));
            }

        }

        /// <summary>
        /// Chooses between the unit's resource page and the book list. The unit path needs two
        /// things: the current history entry must be a UnitDir, and the catalog must carry
        /// non-empty book and unit codes. PushFullUnitDirToHistory sets up exactly that state.
        /// </summary>
        private void ShowDirectory(CatalogInfo catalogInfo)
        {
            ContentType = ViewContentType.AllResouces;

            if (HistoryDirManager.CurrentDir != null && HistoryDirManager.CurrentDir.DirType == DirType.UnitDir
                && catalogInfo != null && catalogInfo.BookInfo != null
                && catalogInfo.Unit != null && catalogInfo.BookInfo.Code != string.Empty && catalogInfo.Unit.Code != string.Empty)
            {
                DisplayUnitResources(catalogInfo);
                return;
            }

            // Book-list path: the list is local, so sorting, filtering and the server pager are
            // turned off, and history is reduced to one root entry holding the catalog.
            CanSort = false;
            CanFilter = false;
            RemotePager = false;
            HistoryDirManager.ClearHistory();
            var rootDir = new HistoryDirItem(string.Empty, catalogInfo, DirType.RootDir, PageIndex);
            HistoryDirManager.PushDir(rootDir);
            OnSortDesRefreshed(new EventArgs());
            RefleshCurrentPath();
            IsBusy = true;
            // The book query runs off the UI thread; ViewThread refers to the most recently
            // started worker.
            ViewThread = new Thread(() =>
                                        {
                                            try
                                            {
                                                // With no catalog, or with grade, subject and volume
                                                // IDs all empty, the whole province library book
                                                // list is shown. Otherwise the books are fetched for
                                                // that grade, subject and volume.
                                                if (catalogInfo == null || (catalogInfo.Grade.ID == string.Empty
                                                                            && catalogInfo.Subject.ID == string.Empty
                                                                            && catalogInfo.Volumn.ID == string.Empty))
                                                {
                                                    DisplayBooks(DataAccess.Instance.ProvinceLibrary.Books);
                                                }

                                                else
                                                {
                                                    var books = DataAccess.Instance.GetBooks(ResourceCategory.Provinces,
                                                                                         catalogInfo.Grade.ID,
                                                                                         catalogInfo.Subject.ID,
                                                                                         catalogInfo.Volumn.ID);
                                                    DisplayBooks(books);
                                                }
                                            }
                                            catch (Exception exErr)
                                            {
                                                Logger.Log.Error("ShowDirectory(catorgory) Error", exErr); 
                                            }
                                            finally
                                            {
                                                // Runs in finally so the busy indicator clears on
                                                // both success and error. Like the other view state,
                                                // IsBusy is set through the UI dispatcher.
                                                UIDispatcher.Invoke(
                                                    (Action) (() => IsBusy = false));
                                            }
                                        });
            ViewThread.Start();

        }
        /// <summary>
        /// Keeps only books with at least one resource. The input is walked from the end, so the
        /// shown order is the reverse of the source. Example: A(3), B(0), C(5) becomes C, A.
        /// </summary>
        private void DisplayBooks(List<BookIndex>books)
        {
            var newBooks = new List<BookIndex>();
            for (int i = books.Count - 1; i > -1; i--)
            {
                if (books[i].ResourceCount > 0)
                    newBooks.Add(books[i]);
            }
            var items = GetResoruceItems(newBooks);
            // Invoke is synchronous, so the view is updated before the worker's finally block
            // clears IsBusy.
            UIDispatcher.Invoke(new Action(() =>
                                               {
                                                   RemotePager = false;
                                                   RefleshView(items);
                                               }));

        }
        /// <summary>
        /// Unit path of the catalog load: history already ends in the unit entry, so only the path
        /// label is refreshed and page 1 is requested with the current PageSize.
        /// </summary>
        private void DisplayUnitResources(CatalogInfo catalogInfo)
        {
            RefleshCurrentPath();
            IsBusy = true;
            DisplayUnitContent(1, PageSize);
        }

        /// <summary>
        /// Wraps each book in a ResourceItem, keeping the input order.
        /// </summary>
        private ObservableCollection<ResourceItem> GetResoruceItems(List<BookIndex> books)
        {
            var resoruceItems = new ObservableCollection<ResourceItem>();
            foreach (var book in books)
            {
                var resourceItem = new ResourceItem(book);
                resoruceItems.Add(resourceItem);
            }
            return resoruceItems;
        }
        /// <summary>
        /// Reloads whatever a history entry points at, chosen by its DirType. Unit entries are not
        /// read here: DisplayUnitContent takes the book and unit codes from the history stack
        /// through GetQueryParas, so the entry must already be current. Root entries reload from
        /// the stored catalog. Other types, such as the LocalDir pushed for a package, match no
        /// case and load nothing.
        /// </summary>
        private void ShowDirectory(HistoryDirItem dirItem)
        {

            var resourceItems = new ObservableCollection<ResourceItem>();

            switch (dirItem.DirType)
            {
                case DirType.BookDir:
                    var book = dirItem.RealDir as BookIndex;
                    DisplayBookContent(book);
                    break;
                case DirType.UnitDir:
                    var unit = dirItem.RealDir as Model.Unit;
                    DisplayUnitContent(1, PageSize);
                    break;
                case DirType.RootDir:
                    ShowDirectory(_catalogInfo);
                    break;
                case DirType.DownloadedDir:
                    DisplayDownloadedResouces();
                    break;
            }

        }

        /// <summary>
        /// Replaces the history with root, book and unit entries for the catalog's selection, but
        /// only when book and unit are present with non-empty codes. The book entry then sits
        /// directly below the unit, which is where GetQueryParas looks for it.
        /// </summary>
        private void PushFullUnitDirToHistory(CatalogInfo catalogInfo)
        {
            if (catalogInfo != null && catalogInfo.BookInfo != null && catalogInfo.Unit != null)
            {
                if (catalogInfo.BookInfo.Code != string.Empty && catalogInfo.Unit.Code != string.Empty)
                {

                    HistoryDirManager.ClearHistory();
                    var rootDir = new HistoryDirItem(string.Empty, catalogInfo, DirType.RootDir, PageIndex);
                    HistoryDirManager.PushDir(rootDir);
                    var bookDir = new HistoryDirItem(catalogInfo.BookInfo.Title, catalogInfo.BookInfo, DirType.BookDir, PageIndex);
                    HistoryDirManager.PushDir(bookDir);
                    var unitDir = new HistoryDirItem(catalogInfo.Unit.Name, catalogInfo.Unit, DirType.UnitDir, PageIndex);
                    HistoryDirManager.PushDir(unitDir);
                    OnSortDesRefreshed(new EventArgs());
                    RefleshCurrentPath();
                }
            }
        }
        /// <summary>
        /// Drops the top history entry and refreshes the path label; used to undo a push whose load
        /// could not be started.
        /// </summary>
        private void PopHistoryDir()
        {
            HistoryDirManager.PopDir();
            RefleshCurrentPath();
        }

        /// <summary>
        /// Loads a book's units on a worker thread. If the server call throws or returns null, a
        /// Book built from the index with an empty Units list is used instead, so the view shows no
        /// units rather than failing.
        /// </summary>
        private void DisplayBookContent(BookIndex bookIndexInfo)
        {
            CanSort = false;
            CanFilter = false;
            var resourceItems = new ObservableCollection<ResourceItem>();
            RemotePager = false;
            Book book = null;
            IsBusy = true;

            ViewThread = new Thread((delegate()
                                         {
                                             try
                                             {
                                                 book = ResourceAccess.GetBookInfo(ResourceCategory.Provinces, bookIndexInfo.Code);
                                             }
                                             catch (Exception e)
                                             {
                                                 Logger.Log.Error(
                                                     string.Format(
                                                         "book = ResourceAccess.GetBookInfo(Model.ResourceCategory.School, bookIndexInfo.Code) 可能网络连接失败导致从服务端获取最新的同步课本信息失败,Error{0}",
                                                         e.Message));
                                             }
                                             if (book == null)
                                             {
                                                 book = new Book
                                                                {
                                                                    IndexInfo = bookIndexInfo,
                                                                    Units = new List<Model.Unit>()
                                                                };
                                                 Logger.Log.Error(
                                                     "RemoteView book = ResourceAccess.GetBookInfo(Model.ResourceCategory.Remote, bookIndexInfo.Code) =null ！");
                                             }

                                              // Each unit becomes a ResourceItem. The collection
                                              // is filled on the worker and assigned to
                                              // ResourceItems only on the dispatcher.
                                              foreach (var unit in book.Units)
                                              {
                                                  var resourceItem = new ResourceItem(unit);
                                                  resourceItems.Add(resourceItem);
                                              }

                                              UIDispatcher.Invoke(new Action(() =>
                                                                                 {
                                                                                     RefleshView(resourceItems);
                                                                                     IsBusy = false;
                                                                                 }));
                                         }));
            ViewThread.Start();
        }

        /// <summary>
        /// Loads one page of the current unit's resources from the server. pageIndex is 1-based
        /// here, so callers holding the 0-based PageIndex add one. The query parameters are built
        /// on the calling thread before the worker starts, so they capture the sort, filter and
        /// history at the moment of the call.
        /// </summary>
        private void DisplayUnitContent(int pageIndex = 1, int pageSize = 15)
        {
            CanSort = true;
            CanFilter = true;
            var resourceItems = new ObservableCollection<ResourceItem>();
            var paras = GetQueryParas();

            int totlaCount = 0;

            IsBusy = true;
            ViewThread = new Thread((delegate()
            {

                List<ResourceIndex> indexInfos = null;
                try
                {
                    // totlaCount is passed by ref and receives the server's total match count,
                    // which reaches the pager through ResourceItemsCount.
                    indexInfos = ResourceAccess.QueryResourceListByPage(ResourceCategory.Provinces, paras, ref totlaCount, pageIndex, pageSize);

                }
                catch (Exception)
                {
                }
                // On a null result the busy flag is cleared here. The final dispatcher block below
                // still runs, replacing the list with an empty collection.
                if (indexInfos == null)
                {
                    UIDispatcher.Invoke(new Action(() =>
                    {
                        IsBusy = false;
                    }));
                    Logger.Log.Error("ResourceAccess.QueryResourceListByPage(ResourceCategory.School, paras, ref totlaCount, -1, 15) 异常!");
                }
                else
                {
                    foreach (var indexInfo in indexInfos)
                    {
                        // Null entries in the server result are logged and skipped, so a
                        // ResourceItem is never built from null.
                        if (indexInfo == null)
                        {
                            Logger.Log.Error("DisplayUnitContent item 值为NULL！");
                            continue;
                        }
                        var resourceItem = new ResourceItem(indexInfo);
                        resourceItems.Add(resourceItem);
                    }
                }
                UIDispatcher.Invoke(new Action(() =>
                                                   {
                                                       // RemotePager is switched on only for unit listings;
                                                       // HandlePager ignores page changes while it is off.
                                                       RemotePager = true;
                                                       ResourceItemsCount = totlaCount;
                                                       RefleshView(resourceItems);
                                                       IsBusy = false;
                                                       // Asks WPF to re-evaluate command CanExecute now
                                                       // that the list and paging state have changed.
                                                       CommandManager.InvalidateRequerySuggested();
                                                   }));
            }));
            ViewThread.Start();
        }

        /// <summary>
        /// The single place where loaders swap in a new collection. It replaces ResourceItems
        /// rather than editing the existing collection.
        /// </summary>
        private void RefleshView(ObservableCollection<ResourceItem> resourceItems)
        {
            ResourceItems = resourceItems;
        }

        /// <summary>
        /// Builds the server query from view state: the book code from the parent history entry,
        /// the unit code from the current one, the order from SortDirection and SortMode, and the
        /// allowed usages from Filter. Example: in a unit under a book, with ByName, ASC and Filter
        /// Material, the query holds both codes, OrderField title, OrderBy asc and usage
        /// TeachMaterial.
        /// </summary>
        private ResourceQueryParams GetQueryParas()
        {
            ResourceQueryParams paras = new ResourceQueryParams();

            //获取当前类型
            var dirItem = HistoryDirManager.CurrentDir;
            // The book is looked for one level up because history is stacked root, book, unit.
            // Outside that shape, Book or Unit stays unset.
            var bookDir = HistoryDirManager.PreviousDir;
            if (bookDir != null && bookDir.RealDir is BookIndex)
            {
                paras.Book = (bookDir.RealDir as BookIndex).Code;
            }

            if (dirItem != null && dirItem.RealDir is Model.Unit)
            {
                paras.Unit = (dirItem.RealDir as Model.Unit).Code;
            }

            //使用类型
            var usages = new List<ResourceUsage>();
            
            // Any direction other than ASC is sent as descending.
            if (SortDirection == SortDirection.ASC)
            {
                paras.OrderBy = "asc";
            }
            else
            {
                paras.OrderBy = "desc";
            }
            switch (SortMode)
            {
                // Creation time and modify time both sort on the server's upload time field.
                case ResourceItemSortMode.ByCreationTime://本地资源暂无时间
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
                // Unknown sort modes fall back to title, the same as ByName.
                default:
                    paras.OrderField = "title";
                    break;
            }
            // All asks for the three usages together. A Filter value not listed here leaves the
            // usage list empty.
            switch ((ResourceItemFilter)Filter)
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
                case ResourceItemFilter.Courseware://课件类型

                    usages.Add(ResourceUsage.Courseware);
                    break;
            }
            paras.Usages = usages;
            paras.Usages = usages;
            return paras;

        }

        #region 成员
        /// <summary>
        /// Current catalog selection. It is set at start-up and by ChangeCourse, and reused when
        /// ShowDirectory returns to the root entry.
        /// </summary>
        private CatalogInfo _catalogInfo;

        #endregion

        /// <summary>
        /// Switches the view to a new course selection: the stored catalog is replaced, history is
        /// rebuilt for it, checked items are re-evaluated, and the matching book list or unit page
        /// is loaded.
        /// </summary>
        public void ChangeCourse(CourseCatalogChangedEventArgs args)
        {
            if (_catalogInfo == null)
            {
                _catalogInfo = new CatalogInfo();
            }
            _catalogInfo = args.CatalogInfo;
            PushFullUnitDirToHistory(_catalogInfo);
            try
            {
                CourseCatalogManager.CourseCatalog.ReCheckdItems();
                ShowDirectory(_catalogInfo);
            }
            catch (Exception e)
            {
                IsBusy = false;
                Logger.Log.Error(string.Format("RemoteView ChangeCourse Error ex.Message[{0}],ex.StackTrace[{1}].", e.Message, e.StackTrace));
            }

        }

        #region 重写实现ResourceViewBase方法
        /// <summary>
        /// Steps back one history level. The page index of the entry being left is read first and
        /// applied as PageIndex after the parent has started loading.
        /// </summary>
        public override void BackDir()
        {

            try
            {
                // If CurrentDir is null this line throws, and the outer catch shows the
                // server-access error message.
                int pIndex = HistoryDirManager.CurrentDir.PageIndex;
                var dirItem = HistoryDirManager.Previous();
                // ContentType returns to AllResouces unless the target is the root or a downloaded
                // entry is still in the history.
                if (dirItem.DirType != DirType.RootDir && !HistoryDirManager.Exist(DirType.DownloadedDir))
                {
                    ContentType = ViewContentType.AllResouces;
                }
                OnSortDesRefreshed(new EventArgs());
                try
                {
                    IsBusy = true;
                    // ShowDirectory only starts the load on a worker thread, so this catch covers
                    // starting it, not the loading itself.
                    ShowDirectory(dirItem);
                    RefleshCurrentPath();
                    PageIndex = pIndex;
                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    Logger.Log.Error(string.Format("RemoteView BackDir Error ex.Message[{0}],ex.StackTrace[{1}].", ex.Message, ex.StackTrace));
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("云资源 public override void BackDir(),Error[{0}].", ex.Message);
                PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
            } 
        }

        /// <summary>
        /// Handles activating an item according to its source data. Books and units open as child
        /// directories, and a server resource index is opened or queued for download. A resource
        /// inside an expanded package is passed on through the selected event, followed by the
        /// unselected event.
        /// </summary>
        public override void OpenItem(ResourceItem item)
        {

            HistoryDirItem dirItem = null;
            //如果是目录则展开目录
            if (item.SourceData is BookIndex)
            {
                BookIndex book = item.SourceData as BookIndex;
                dirItem = new HistoryDirItem(book.Title, book, DirType.BookDir, PageIndex);
            }
            else if (item.SourceData is Model.Unit)
            {
                Model.Unit unit = item.SourceData as Model.Unit;
                dirItem = new HistoryDirItem(unit.Name, unit, DirType.UnitDir, PageIndex);
            }
            else if (item.SourceData is ResourceIndex)
            {
                try
                {
                    OpenResourceIndex(item);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("云资源 public override void BackDir(),Error[{0}].", ex.Message);
                    PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
                } 
            }
            else if (item.SourceData is ResourceObject)
            {
                // Selection is raised and immediately followed by an unselect, so the item is
                // handed on without staying selected in this view.
                ResourceItemsSelectedEventArgs args = new ResourceItemsSelectedEventArgs(new List<ResourceItem> { item }, FileSource.NetworkDrive);
                OnResourceItemsSelected(args);
                UnSelectedResourceItemEventArgs paras = new UnSelectedResourceItemEventArgs(item);
                OnUnSelectedResourceItem(paras);

            }
            // Navigation pushes first and loads second. If starting the load throws, the push is
            // undone so the history matches what is shown.
            if (dirItem != null)
            {
                IsBusy = true;
                try
                {
                    HistoryDirManager.PushDir(dirItem);
                    OnSortDesRefreshed(new EventArgs());
                    ShowDirectory(dirItem);
                    RefleshCurrentPath();
                    // A newly opened directory starts at page index 0.
                    PageIndex = 0;
                }
                catch (Exception e)
                {
                    IsBusy = false;
                    Logger.Log.Error("云资源 展开目录 ShowDirectory(dir) ,Error[{0}].", e.Message);
                    PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
                    PopHistoryDir();

                }
            }
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Already downloaded resources are opened from the local file: courseware packages expand
        /// into their contents, and anything else is handed on with its FilePath set. A downloaded
        /// entry whose file is missing shows the open-failed message. A resource not yet downloaded
        /// is queued with DownloadManager. Every branch except package expansion ends by raising
        /// the unselect event.
        /// </summary>
        private void OpenResourceIndex(ResourceItem item)
        {
            var indexInfo = item.SourceData as ResourceIndex;
            //如果下载过
            if (ResourceAccess.IsResourceDownloaded(indexInfo.ID, ResourceCategory.Provinces))
            {
                string filePath = ResourceAccess.GetResourceFile(ResourceCategory.Provinces, indexInfo.ID, string.Empty, null, null);
                var fileInfo = new FileInfo(filePath);
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    if (indexInfo.ResourceType == ResourceType.CoursewarePackage)
                    {

                        ExpandCardPackage(indexInfo);
                    }
                    else
                    {

                        item.FilePath = filePath;
                        ResourceItemsSelectedEventArgs args = new ResourceItemsSelectedEventArgs(new List<ResourceItem> { item }, FileSource.NetworkDrive);
                        OnResourceItemsSelected(args);
                        UnSelectedResourceItemEventArgs paras = new UnSelectedResourceItemEventArgs(item);
                        OnUnSelectedResourceItem(paras);
                    }
                }
                else
                {
                    MessageBoxEx.Show(GlobalVariables.GetResourceByConfig(LocalizationNode.MESSAGEBOXTIP, "openFailed").ToString());
                    UnSelectedResourceItemEventArgs paras = new UnSelectedResourceItemEventArgs(item);
                    OnUnSelectedResourceItem(paras);
                }
            }
            else
            {
                // Queues the download; this method does not wait for it.
                DownloadManager.Instance.AddDownloadItem(new DownloadItem(item));
                UnSelectedResourceItemEventArgs paras = new UnSelectedResourceItemEventArgs(item);
                OnUnSelectedResourceItem(paras);
            }
        }

        /// <summary>
        /// Shows a courseware package's resources as a directory. A LocalDir entry is pushed, the
        /// package is read on a worker thread, and items flagged IsEBookNotSupportResource are left
        /// out.
        /// </summary>
        private void ExpandCardPackage(ResourceIndex indexInfo)
        {

            IsBusy = true;
            var cardPackageDir = new HistoryDirItem(indexInfo.Title, indexInfo, DirType.LocalDir, PageIndex);
            HistoryDirManager.PushDir(cardPackageDir);
            OnSortDesRefreshed(new EventArgs());
            RefleshCurrentPath();
            ViewThread = new Thread(() =>
                                        {
                                            try
                                            {
                                                RemotePager = false;
                                                var resourceItems = new ObservableCollection<ResourceItem>();
                                                var resourcePackage = ResourceAccess.GetResourcePackage(indexInfo, null);
                                                // A null package shows the open-failed message and
                                                // clears only the busy flag; ResourceItems is not
                                                // reassigned.
                                                if (resourcePackage != null)
                                                {
                                                   
                                                    foreach (var resource in resourcePackage.Resources)
                                                        
                                                    {
                                                        {
                                                            var resourceItem = new ResourceItem(resource);
                                                            
                                                            if (!resourceItem.IsEBookNotSupportResource)
                                                            {
                                                                resourceItems.Add(resourceItem);
                                                            }
                                                        }
                                                    }
                                                    UIDispatcher.Invoke(new Action(() =>
                                                                                       {
                                                                                           ResourceItems = resourceItems;
                                                                                           // An expanded package always opens at page index 0.
                                                                                           PageIndex = 0;
                                                                                           IsBusy = false;
                                                                                       }));
                                                }
                                                else
                                                {
                                                    MessageBoxEx.Show(GlobalVariables.GetResourceByConfig(LocalizationNode.MESSAGEBOXTIP, "openFailed").ToString());
                                                    UIDispatcher.Invoke(new Action(() =>
                                                    {
                                                        IsBusy = false;
                                                    }));
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                UIDispatcher.Invoke(new Action(() =>
                                                {
                                                    IsBusy = false;
                                                }));
                                                Logger.Log.Error("展开卡包错误 private void ExpandCardPackage(ResourceIndex indexInfo) Error[{0}].", ex.Message);
                                                MessageBoxEx.Show(GlobalVariables.GetResourceByConfig(LocalizationNode.MESSAGEBOXTIP, "openFailed").ToString());
                                            }
                                        });
            ViewThread.Start();
        }


        /// <summary>
        /// Sets CurrentPath from the history. At the root, with no parent entry, a fixed label is
        /// shown; otherwise it shows HistoryDirManager.CurrentShowDir. Invoke is synchronous, so
        /// the label is set before command states are requeried.
        /// </summary>
        private void RefleshCurrentPath()
        {

            UIDispatcher.Invoke(new Action(() =>
            {
                if (HistoryDirManager.PreviousDir != null)
                {
                    CurrentPath = HistoryDirManager.CurrentShowDir;
                }
                else
                {
                    CurrentPath = "省市资源";

                }

            }));

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Back is possible only while the current entry has a parent, so the root entry alone
        /// disables it.
        /// </summary>
        public override bool CanBackDir()
        {
            return HistoryDirManager.PreviousDir != null;
        }
        /// <summary>
        /// Clears the busy flag and shows the localized server-access-failed message.
        /// </summary>
        private void PopErrMsg(string msg)
        {
            IsBusy = false;
            MessageBoxEx.Show(
                GlobalVariables.GetResourceByConfig(LocalizationNode.MESSAGEBOXTIP, "accessServerResFailed").
                    ToString());
        }

        /// <summary>
        /// Switches to the downloaded-resources list. History is reset to a root entry and a
        /// downloaded entry, both without directory data, and the list is read with the current
        /// query parameters. Sorting and filtering stay enabled because HandleSort and HandleFilter
        /// treat this list through the base class.
        /// </summary>
        public override void DisplayDownloadedResouces()
        {
            CanFilter = true;
            CanSort = true;
            ContentType = ViewContentType.LocalResouces;
            RemotePager = false;
            HistoryDirManager.ClearHistory();
            var rootDir = new HistoryDirItem	("省市资源", null, DirType.RootDir, PageIndex);
            HistoryDirManager.PushDir(rootDir);
            var bookDir = new HistoryDirItem("已下载资源", null, DirType.DownloadedDir, PageIndex);
            HistoryDirManager.PushDir(bookDir);
            OnSortDesRefreshed(new EventArgs());
            RefleshCurrentPath();

            // Built after the history reset, so the current entry is the downloaded one and
            // neither Book nor Unit is set; only the order and usages apply.
            ResourceQueryParams paras = GetQueryParas();
            int totalCount = 0;
            IsBusy = true;
            ViewThread = new Thread(() =>
                                        {
                                            List<ResourceIndex> infos = null;
                                            try
                                            {
                                                infos = ResourceAccess.GetDownloadedResource(ResourceCategory.Provinces, paras, ref totalCount, -1, 20);
                                            }
                                            catch (Exception exErr)
                                            {
                                                Logger.Log.Error("云 DisplayDownloadedResoucesError[{0}].", exErr.Message); 
                                                MessageBoxEx.Show(GlobalVariables.GetResourceByConfig(LocalizationNode.MESSAGEBOXTIP, "accessServerResFailed").ToString());
                                            }
                                            // A failed or null query shows an empty list in place
                                            // of the previous one.
                                            if (infos == null)
                                            {
                                                UIDispatcher.Invoke(new Action(() =>
                                                                                {
                                                                                    ResourceItems = new ObservableCollection<ResourceItem>();
                                                                                    IsBusy = false;
                                                                                }));
                                                return;
                                            }
                                            // Keeps only entries that IsResourceDownloaded
                                            // confirms for their own category.
                                            infos = GetDownloadResources(infos);
                                            var resourceItems = new ObservableCollection<ResourceItem>();
                                            resourceItems  = GetResourceItems(infos);
                                            UIDispatcher.Invoke(new Action(() =>
                                                                               {
                                                                                   RemotePager = false;
                                                                                   ResourceItemsCount = totalCount;
                                                                                   RefleshView(resourceItems);
                                                                                   PageIndex = 0;
                                                                                   IsBusy = false;
                                                                                   CommandManager.InvalidateRequerySuggested();
                                                                               }));
                                        });
            ViewThread.Start();
        }

        /// <summary>
        /// Filters a list down to the resources reported as downloaded, preserving order. Each
        /// check uses the resource's own Category, and an empty input gives an empty list.
        /// </summary>
        public List<ResourceIndex> GetDownloadResources(List<ResourceIndex> resources)
        {
            var newIndexs = new List<ResourceIndex>();
            foreach (var resource in resources)
            {
                if (ResourceAccess.IsResourceDownloaded(resource.ID, resource.Category))
                {
                    newIndexs.Add(resource);
                }
            }
            return newIndexs;
        }

        /// <summary>
        /// Converts indexes into ResourceItems in order. A null list yields an empty collection,
        /// and null entries are logged and skipped.
        /// </summary>
        private ObservableCollection<ResourceItem> GetResourceItems(List<ResourceIndex> lstIndex)
        {
            var resourceItems = new ObservableCollection<ResourceItem>();
            if (lstIndex != null)
                foreach (var indexInfo in lstIndex)
                {
                    if (indexInfo == null)
                    {
                        Logger.Log.Error("Remote GetResourceItems item 值为NULL！");
                        continue;
                    }
                    var resourceItem = new ResourceItem(indexInfo);
                    resourceItems.Add(resourceItem);
                }
            return resourceItems;
        }


        /// <summary>
        /// Deletes the local cache and thumbnail of each selected server resource on a background
        /// thread. Items whose source is not a ResourceIndex are skipped, and items still in use
        /// are reported and skipped. After the loop, the downloaded list is reloaded on the
        /// dispatcher. DelCompleted is raised both when the loop finishes and when an unexpected
        /// exception ends it.
        /// </summary>
        public override void DeleteResources(List<ResourceItem> resourceItemList)
        {
            var deleteResourceTh = new Thread(delegate()
            {
                try
                {
                    foreach (var resourceItem in resourceItemList)
                    {
                        // The busy flag is set on the dispatcher for each item and cleared only
                        // after the whole list is processed.
                        BusyMessage = "正在处理,请稍候...";
                        UIDispatcher.Invoke((Action)(() =>
                            {
                                IsBusy = true;
                            }));
                        ResourceIndex indexInfo = null;
                        if (resourceItem.SourceData is ResourceIndex)
                        {
                            indexInfo = resourceItem.SourceData as ResourceIndex;
                            try
                            {
                                // A resource reported as in use is not deleted: the failure
                                // message is shown and the loop moves to the next item.
                                if (ResourceBeUsed(indexInfo))
                                {
                                    ShowDelFailedMsg(resourceItem);
                                    continue;
                                }

                                ResourceAccess.DeleteRemotalCache(indexInfo.ID, indexInfo.Category);
                                DataAccess.Instance.DelThumbCache(indexInfo);
                            }
                            catch (Exception errx)
                            {
                                // A failure on one item is reported and logged, and the remaining
                                // items are still processed.
                                ShowDelFailedMsg(resourceItem);
                                Logger.Log.Error("RemoteView DeleteResources(List<ResourceItem> resourceItemList) 删除项 Error[{0}].", errx.Message);
                            }
                        }
                    }
                    UIDispatcher.Invoke(new Action(() =>
                                                       {
                                                           // Reloading rebuilds the downloaded history and
                                                           // list, so deleted entries disappear from the view.
                                                           DisplayDownloadedResouces();
                                                           IsBusy = false;
                                                       }));
                    
                    if (DelCompleted != null)
                    {
                        DelCompleted(this,new DelCompletedArgs());
                    }
                   
                }
                catch (Exception exx)
                {

                    Logger.Log.Error("NetwordDrive DeleteResources(List<ResourceItem> resourceItemList) Error[{0}].", exx.Message);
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
            deleteResourceTh.Start();
        }

        #endregion

        #region 继承ResourceViewBase的方法

        /// <summary>
        /// Only a unit listing uses the server pager. The pager's 0-based page index becomes the
        /// 1-based page that DisplayUnitContent expects, so index 0 asks for page 1.
        /// </summary>
        public override void HandlePager(int pageIndex, int pageSize) // 处理目录的页码改变
        {
            if (RemotePager)
            {
                DisplayUnitContent(pageIndex + 1, pageSize);
            }
           
        }

        //处理视图过滤功能
        public override Predicate<object> HandleFilter(ResourceSelectionMode selectionMode, object filter) //处理目录的过滤
        {
            // Filtering is off when the list holds package contents, detected by the first item
            // wrapping a ResourceObject. While a unit is shown, a new filter is sent to the server
            // starting from page index 0, because pageIndex is 0 whenever the filter actually
            // changes. In the downloaded list, the list is reloaded and the base predicate also
            // filters locally. Package contents get only the base predicate, and other directories
            // return null.
            bool isFilterEnable = !(ResourceItems.Count > 0 && ResourceItems[0].SourceData is ResourceObject);
            int pageIndex = Filter == filter ? PageIndex : 0;
            if (isFilterEnable || CurrentHistoryDir.DirType == DirType.UnitDir)
            {
                var source = (ResourceItemFilter)Filter;
                var target = (ResourceItemFilter)filter;
                // Choosing the filter that is already active changes nothing.
                if (Filter == filter) return null;
                Filter = filter;
                if (HistoryDirManager.CurrentDir != null && HistoryDirManager.CurrentDir.DirType == DirType.UnitDir)
                {
                    // ReloadCurrentCourseResource adds one, so index 0 requests server page 1. It
                    // does nothing while a load is still busy.
                    ReloadCurrentCourseResource(pageIndex);
                    PageIndex = pageIndex;
                    return null;
                }

                if (HistoryDirManager.CurrentDir != null && HistoryDirManager.CurrentDir.DirType == DirType.DownloadedDir)
                {

                    DisplayDownloadedResouces();
                    return base.HandleFilter(selectionMode, filter);
                }
            }
            else
                return base.HandleFilter(selectionMode, filter);
            return null;
        }

        //处理视图排序功能
        public override SortDescriptionCollection HandleSort(ResourceItemSortMode sortMode, SortDirection direction)//处理目录的排序
        {
            // Package contents are not sorted here. Local lists use the base sort. Otherwise an
            // unchanged mode and direction are ignored, while a new one is stored and the unit
            // page is reloaded with server-side ordering. Outside a unit, the new order is only
            // stored and takes effect on the next unit load.
            bool isSortEnable = !(ResourceItems.Count > 0 && ResourceItems[0].SourceData is ResourceObject);
            if (isSortEnable || CurrentHistoryDir.DirType == DirType.UnitDir)
            {
                if (ContentType == ViewContentType.LocalResouces)
                    return  base.HandleSort(sortMode, direction);
                if (SortMode == sortMode && SortDirection == direction) return null;
                SortMode = sortMode;
                SortDirection = direction;
                ReloadCurrentCourseResource();
                return null;
            }

            return null;
        }
    

    /// <summary>
    /// Reloads the current unit page with the latest query parameters. The default -999 means keep
    /// the current PageIndex; any other value is the 0-based index to load. Example: PageIndex 2
    /// with no argument requests server page 3. Nothing is loaded while IsBusy is set or when the
    /// current entry is not a unit.
    /// </summary>
    private void ReloadCurrentCourseResource(int pageIndex = -999)
        {
            if (!IsBusy)
            {
                int pIndex = pageIndex == -999 ? PageIndex : pageIndex;
                ContentType = ViewContentType.AllResouces;
                //如果当前目录不为空
                if (HistoryDirManager.CurrentDir != null && HistoryDirManager.CurrentDir.DirType == DirType.UnitDir)
                {
                    DisplayUnitContent(pIndex + 1, PageSize);
                }
            }
        }

        #endregion

        /// <summary>
        /// Adds nothing of its own; cleanup is left to ResourceViewBase.
        /// </summary>
        public override void Dispose()
        {
          
           
            base.Dispose();
        }



    }
}
