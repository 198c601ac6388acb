/*
 * A view model for browsing the preset resource library as a breadcrumb hierarchy: a root list of
 * books, a book's units, a unit's paged resources, and the resources inside a card package, plus a
 * separate list of downloaded resources. Navigation state lives in HistoryDirManager. Opening or
 * going back pushes or pops a HistoryDirItem, then a ShowDirectory or Display method loads data on
 * a worker thread and hands the results to the UI through UIDispatcher. GetQueryParas reads the
 * book and unit codes from the top two history entries, so the history must be updated before a
 * unit page is queried. Each level switches CanSort, CanFilter and RemotePager to match whether
 * its list is paged on the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Controls;
using System.IO;
using NewModel = Model;
using WhiteboardModel;
using System.Collections;
using System.Windows;
using ResourceIO;
using ComponentBox;
using IconUtil;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Documents;



namespace NewResourceThumbnail.ViewModel
{
    /// <summary>
    /// 预置资源视图管理类
    /// </summary>
    internal class PresetResourcesView : ResourceViewBase
    { 
        /// <summary>
        /// The course catalog selection that the root level is built from; it is set in InitView
        /// and replaced by ChangeCourse.
        /// </summary>
        private CatalogInfo _catalogInfo;

        /// <summary>
        /// 筛选条件，仅支持全部、课件、卡包、素材类型
        /// </summary>
        private ObservableCollection<ResourceItemFilter> _filterSource;
        /// <summary>
        /// Created on first read with four fixed filters; later reads return the same collection
        /// instance.
        /// </summary>
        public override IEnumerable FilterSource
        {
            get
            {
                if (_filterSource == null)
                {
                    _filterSource = new ObservableCollection<ResourceItemFilter> { ResourceItemFilter.All, ResourceItemFilter.Courseware, ResourceItemFilter.CardPackage, ResourceItemFilter.Material };
                }

                return _filterSource;
            }
        }

        private ObservableCollection<ResourceItemSortMode> _sortConditionSource;

        private bool _canSort = true;
        /// <summary>
        /// The setter raises the change notification on every assignment, even when the value does
        /// not change.
        /// </summary>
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
                NotifyPropertyChanged("CanFilter");
            }
        }


        /// <summary>
        /// 预置资源
        /// </summary>
        public PresetResourcesView()
        {
            // The flags are set before InitView runs, because InitView may start loading
            // immediately and the levels it reaches change these flags again.
            CanFilterByPinYin = false;
            CanFilter = true;
            CanSort = true;
            ShowCureentPath = true;
            CanManageResource = true;
            Filter = ResourceItemFilter.All;
            InitView();
        }

        /// <summary>
        /// 预置资源目前显示班级区域
        /// </summary>
        private void InitView()
        {
            // PushFullUnitDirToHistory has to run before ShowDirectory: ShowDirectory jumps
            // straight to the unit resources only when the current history entry is already a
            // unit.
            _catalogInfo = CourseCatalogManager.CourseCatalog.CurrentCourseCatalogInfo;
            PushFullUnitDirToHistory(_catalogInfo);
            ShowDirectory(_catalogInfo);
        }

        /// <summary>
        /// Shows a unit's resources when the history ends at a unit and the catalog carries both a
        /// book and a unit code; otherwise it resets the history to a single root entry and lists
        /// books on a worker thread.
        /// </summary>
        private void ShowDirectory(CatalogInfo catalogInfo)
        {
            ContentType = ViewContentType.AllResouces;
            // Both codes are compared against string.Empty only, so a code must differ from the
            // empty string for the unit shortcut to be taken.
            if (HistoryDirManager.CurrentDir != null && HistoryDirManager.CurrentDir.DirType == DirType.UnitDir && catalogInfo != null && catalogInfo.BookInfo != null && catalogInfo.Unit != null
                && catalogInfo.BookInfo.Code != string.Empty && catalogInfo.Unit.Code != string.Empty)
            {
                DisplayUnitResources(catalogInfo);
                return;
            }

            // The book list at the root is loaded in full, so sorting, filtering and server paging
            // are switched off.
            CanSort = false;
            CanFilter = false;
            RemotePager = false;
            HistoryDirManager.ClearHistory();
            HistoryDirItem rootDirItem = new HistoryDirItem(string.Empty, catalogInfo, DirType.RootDir, PageIndex);
            HistoryDirManager.PushDir(rootDirItem);
            RefleshCurrentPath();

            // IsBusy is set on the calling thread and is cleared in the finally block on the UI
            // thread, whether the load succeeds or throws.
            IsBusy = true;

            ViewThread = new Thread(() =>
            {
                try
                {
                    // When grade, subject and volume IDs are all empty, the whole preset library
                    // book list is shown; otherwise books are queried for that grade, subject and
                    // volume.
                    if (catalogInfo == null || (catalogInfo.Grade.ID == string.Empty && catalogInfo.Subject.ID == string.Empty && catalogInfo.Volumn.ID == string.Empty))
                    {
                        DisplayBooks(DataAccess.Instance.PresetResourcesLibrary.Books);
                    }
                    else
                    {
                        List<NewModel.BookIndex> books = DataAccess.Instance.GetBooks(Model.ResourceCategory.mileFen, catalogInfo.Grade.ID, catalogInfo.Subject.ID, catalogInfo.Volumn.ID);
                        DisplayBooks(books);
                    }

                }
                catch (Exception ex)
                {
                    // Errors are only logged, so the view keeps whatever items it showed before.
                    Logger.Log.Error("ShowDirectory(catogory) Error", ex);
                }
                finally
                {
                    UIDispatcher.Invoke(new Action(() =>
                    {
                        IsBusy = false;
                    }));
                }
            });

            ViewThread.Start();
        }

        /// <summary>
        /// 显示年级科目下面的所有单元（当做课本）
        /// </summary>
        /// <param name="books"></param>
        private void DisplayBooks(List<NewModel.BookIndex> books)
        {
            // Walks the list backwards, so the result is in reverse order, and drops books whose
            // ResourceCount is 0. For example, [A(3), B(0), C(5)] becomes [C, A].
            List<NewModel.BookIndex> noEmptyBooks = new List<NewModel.BookIndex>();
            for (int count = books.Count - 1; count > -1; count--)
            {
                if (books[count].ResourceCount > 0)
                {
                    noEmptyBooks.Add(books[count]);
                }
            }
            // The items are built on the worker thread; only the assignment to the view is
            // dispatched to the UI.
            ObservableCollection<ResourceItem> items = GetResoruceItems(noEmptyBooks);

            UIDispatcher.Invoke(new Action(() =>
            {
                RemotePager = false;
                RefleshView(items);
            }));
        }

        /// <summary>
        /// Loads page 1 of the current unit. The book and unit codes come from the history entries,
        /// through GetQueryParas, and not from the catalog argument.
        /// </summary>
        private void DisplayUnitResources(CatalogInfo catalogInfo)
        {
            RefleshCurrentPath();
            IsBusy = true;
            DisplayUnitContent(1, PageSize);
        }

        /// <summary>
        /// Wraps each book index in a ResourceItem and keeps the input order.
        /// </summary>
        private ObservableCollection<ResourceItem> GetResoruceItems(List<NewModel.BookIndex> books)
        {
            ObservableCollection<ResourceItem> items = new ObservableCollection<ResourceItem>();
            foreach (NewModel.BookIndex bookIndex in books)
            {
                ResourceItem item = new ResourceItem(bookIndex);
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// 选中班级区域历史记录项时候，刷新显示
        /// </summary>
        /// <param name="dirItem"></param>
        private void ShowDirectory(HistoryDirItem dirItem)
        {
            ObservableCollection<ResourceItem> items = new ObservableCollection<ResourceItem>();

            switch (dirItem.DirType)
            {
                case DirType.RootDir:       //根目录（选中班级区域）
                    {
                        // Goes back through ShowDirectory(CatalogInfo). Unless the current entry
                        // is a unit, this clears the history down to a fresh root entry.
                        ShowDirectory(_catalogInfo);
                    }
                    break;
                case DirType.BookDir:       //书本目录（所有单元）
                    {
                        NewModel.BookIndex book = dirItem.RealDir as NewModel.BookIndex;
                        DisplayBookContent(book);
                    }
                    break;
                case DirType.UnitDir:       //单元目录(单元下面资源列表)
                    {
                        var unit = dirItem.RealDir as NewModel.Unit;
                        // The unit code for the query is read from the current history entry by
                        // GetQueryParas, so this entry must be on top of the history.
                        DisplayUnitContent(1, PageSize);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 资料库面包屑导航显示完整单元列表
        /// </summary>
        /// <param name="catalogInfo"></param>
        private void PushFullUnitDirToHistory(CatalogInfo catalogInfo)
        {
            if (catalogInfo != null && catalogInfo.BookInfo != null && catalogInfo.Unit != null && catalogInfo.BookInfo.Code != string.Empty && catalogInfo.Unit.Code != string.Empty)
            {
                HistoryDirManager.ClearHistory();
                HistoryDirItem rootDirItem = new HistoryDirItem(string.Empty, catalogInfo, DirType.RootDir, PageIndex);
                HistoryDirManager.PushDir(rootDirItem);

                //将书本压入栈
                HistoryDirItem bookDirItem = new HistoryDirItem(catalogInfo.BookInfo.Title, catalogInfo.BookInfo, DirType.BookDir, PageIndex);
                HistoryDirManager.PushDir(bookDirItem);

                //将单元压入栈
                HistoryDirItem unitDirItem = new HistoryDirItem(catalogInfo.Unit.Name, catalogInfo.Unit, DirType.UnitDir, PageIndex);
                HistoryDirManager.PushDir(unitDirItem);
                RefleshCurrentPath();
            }
        }

        /// <summary>
        /// 资料库面包屑导航后退到单元列表的最后一级，即名称为"单元"的面包屑被点击
        /// </summary>
        private void PopHistoryDir()
        {
            HistoryDirManager.PopDir();
            RefleshCurrentPath();
        }

        /// <summary>
        /// 根据指定的课本显示里面的所有单元
        /// </summary>
        /// <param name="bookIndexInfo">指定的课本</param>
        private void DisplayBookContent(NewModel.BookIndex bookIndexInfo)
        {
            //书本资源控制不可排序、筛选
            CanSort = false;
            CanFilter = false;
            ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
            RemotePager = false;
            Model.Book book = null;
            IsBusy = true;
            ViewThread = new Thread(delegate()
            {

                try
                {
                    book = ResourceIO.ResourceAccess.GetBookInfo(Model.ResourceCategory.mileFen, bookIndexInfo.Code, true, false);
                }
                catch (Exception)
                {
                    Logger.Log.Error("DisplayBookContent 显示所有单元列表  book = ResourceAccess.GetBookInfo(Model.ResourceCategory.mileFen, bookIndexInfo.Code) Error.");
                }
                // A caught exception leaves book null, so both failure paths end here and display
                // the empty collection.
                if (book == null)
                {
                    Logger.Log.Error("DisplayBookContent 显示所有单元列表  book = ResourceAccess.GetBookInfo(Model.ResourceCategory.mileFen, bookIndexInfo.Code) Error.");
                }
                else
                {
                    foreach (Model.Unit unit in book.Units)
                    {
                        ResourceItem item = new ResourceItem(unit);
                        resourceItems.Add(item);
                    }
                }
                UIDispatcher.Invoke(new Action(() =>
                {
                    RefleshView(resourceItems);
                    IsBusy = false;
                }));
            });
            ViewThread.Start();
        }

        /// <summary>
        /// 根据当前单元显示对应的资源列表
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页显示的数量</param>
        private void DisplayUnitContent(int pageIndex = 1, int pageSize = 15)
        {
            CanSort = true;
            CanFilter = true;
            RemotePager = true;
            ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
            Model.ResourceQueryParams paras = GetQueryParas();
            int totlaCount = 0;

            IsBusy = true;
            new Thread(delegate()
            {
                List<Model.ResourceIndex> resources = null;
                try
                {
                    resources = ResourceIO.ResourceAccess.QueryResourceListByPage(Model.ResourceCategory.mileFen, paras, ref totlaCount, pageIndex, pageSize);
                }
                catch (Exception)
                {
                }
                // A null result, whether from an exception or from the call itself, leaves the
                // previous items and count on screen and only clears IsBusy.
                if (resources == null)
                {
                    IsBusy = false;
                    Logger.Log.Error("ResourceAccess.QueryResourceListByPage(ResourceCategory.mileFen, paras, ref totlaCount, -1, 15) 异常!");
                    return;
                }
                foreach (Model.ResourceIndex resource in resources)
                {
                    // Null entries are skipped with a log line, so a page can hold fewer items
                    // than pageSize.
                    if (resource == null)
                    {
                        Logger.Log.Error("DisplayUnitContent item 值为NULL！");
                        continue;
                    }
                    ResourceItem item = new ResourceItem(resource);
                    resourceItems.Add(item);
                }
                UIDispatcher.Invoke(new Action(() =>
                {
                    RemotePager = true;
                    // The total from the query, not this page's length, is what the pager is
                    // given.
                    ResourceItemsCount = totlaCount;//每次需要即刻更新分页控件
                    RefleshView(resourceItems);
                    IsBusy = false;
                    // Makes WPF re-evaluate command CanExecute states, such as back and paging,
                    // now that the background load has changed the view.
                    CommandManager.InvalidateRequerySuggested();
                }));
            }).Start();
        }

        /// <summary>
        /// 用指定的资源列表更新视图
        /// </summary>
        /// <param name="resourceItems"></param>
        private void RefleshView(ObservableCollection<ResourceItem> resourceItems)
        {
            ResourceItems = resourceItems;
        }

        /// <summary>
        /// 获取查询条件
        /// </summary>
        /// <returns>查询条件对象</returns>
        private Model.ResourceQueryParams GetQueryParas()
        {
            Model.ResourceQueryParams paras = new Model.ResourceQueryParams();

            HistoryDirItem currentDirItem = HistoryDirManager.CurrentDir;
            HistoryDirItem preDirItem = HistoryDirManager.PreviousDir;
            if (preDirItem != null && preDirItem.RealDir is NewModel.BookIndex)
            {
                paras.Book = (preDirItem.RealDir as NewModel.BookIndex).Code;
            }
            if (currentDirItem != null && currentDirItem.RealDir is NewModel.Unit)
            {
                paras.Unit = (currentDirItem.RealDir as NewModel.Unit).Code;
            }

            List<NewModel.ResourceUsage> usages = new List<Model.ResourceUsage>();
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
                    break;
            }
            //筛选条件常规资源与互动课堂
            usages.Add(Model.ResourceUsage.CardPackage);
            usages.Add(Model.ResourceUsage.Courseware);
            usages.Add(Model.ResourceUsage.TeachMaterial);

            paras.Usages = usages;
            return paras;
        }

        /// <summary>
        /// 响应课程目录切换事件
        /// </summary>
        /// <param name="args"></param>
        public void ChangeCourse(CourseCatalogChangedEventArgs args)
        {
            if (_catalogInfo == null)
            {
                _catalogInfo = new CatalogInfo();
            }
            _catalogInfo = args.CatalogInfo;

            PushFullUnitDirToHistory(_catalogInfo);
            CourseCatalogManager.CourseCatalog.ReCheckdItems();
            ShowDirectory(_catalogInfo);
        }

        /// <summary>
        /// 资料库后退操作
        /// </summary>
        public override void BackDir()
        {
            try
            {
                int pageIndex = HistoryDirManager.CurrentDir.PageIndex;
                HistoryDirItem preShowDirInfo = HistoryDirManager.Previous();
                // The content type is switched back to all resources unless the target is the root
                // or a downloaded-resources entry is still in the history.
                if (preShowDirInfo.DirType != DirType.RootDir && !HistoryDirManager.Exist(DirType.DownloadedDir))
                {
                    ContentType = ViewContentType.AllResouces;
                }
                ShowDirectory(preShowDirInfo);
                RefleshCurrentPath();
                PageIndex = pageIndex;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("预置 public override void BackDir(),Error[{0}].", ex.Message);
                PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
            }
        }

        /// <summary>
        /// 打开资源条目操作
        /// </summary>
        /// <param name="item"></param>
        public override void OpenItem(ResourceItem item)
        {
            HistoryDirItem nextDir = null;
            if (item.SourceData is NewModel.BookIndex)
            {
                //展开书本节点显示单元列表
                NewModel.BookIndex indexInfo = item.SourceData as NewModel.BookIndex;
                // Stores the current PageIndex so that BackDir can restore it when leaving this
                // new level.
                nextDir = new HistoryDirItem(indexInfo.Title, indexInfo, DirType.BookDir, PageIndex);
            }
            else if (item.SourceData is Model.Unit)
            {
                var unitInfo = item.SourceData as Model.Unit;
                nextDir = new HistoryDirItem(unitInfo.Name, unitInfo, DirType.UnitDir, PageIndex);
            }
            else if (item.SourceData is Model.ResourceIndex)
            {
                try
                {
                    //打开资源列表中的资源项，处理已经包含本地资源一级的情形（应不会有）
                    OpenResourceIndex(item);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("预置 public override void BackDir(),Error[{0}].", ex.Message);
                    PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
                }
            }
            else if (item.SourceData is Model.ResourceObject)
            {
                //向上传递属性面板
                ResourceItemsSelectedEventArgs args = new ResourceItemsSelectedEventArgs(new List<ResourceItem> { item }, WhiteboardModel.FileSource.Phytium);
                OnResourceItemsSelected(args);

                UnSelectedResourceItemEventArgs unselectArgs = new UnSelectedResourceItemEventArgs(item);
                OnUnSelectedResourceItem(unselectArgs);
            }
            // The entry is pushed before ShowDirectory because the unit query reads the codes from
            // the history. PageIndex starts at 0 for the new level. Only exceptions thrown before
            // the worker thread starts reach this catch, which pops the entry again.
            if (nextDir != null)
            {
                IsBusy = true;
                try
                {
                    HistoryDirManager.PushDir(nextDir);
                    ShowDirectory(nextDir);
                    RefleshCurrentPath();
                    PageIndex = 0;
                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    Logger.Log.Error("预置 展开目录 ShowDirectory(dir) ,Error[{0}].", ex.Message);
                    PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
                    PopHistoryDir();
                }
            }
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// 打开资源条目，显示属性面板信息
        /// </summary>
        /// <param name="item">资料库条目</param>
        private void OpenResourceIndex(ResourceItem item)
        {
            NewModel.ResourceIndex index = item.SourceData as NewModel.ResourceIndex;

            string resourceFile = index.ResourceFile;
            if (!string.IsNullOrEmpty(resourceFile) && File.Exists(resourceFile))
            {
                FileInfo fileInfo = new FileInfo(resourceFile);
                if (index.ResourceType == Model.ResourceType.CARD)
                {
                    //卡包展开卡包下的资源条目显示
                    ExpandCardPackage(index);
                    
                }
                else
                {
                    item.FilePath = resourceFile;
                    ResourceItemsSelectedEventArgs args = new ResourceItemsSelectedEventArgs(new List<ResourceItem> { item }, WhiteboardModel.FileSource.Phytium);
                    OnResourceItemsSelected(args);

                    UnSelectedResourceItemEventArgs unselectArgs = new UnSelectedResourceItemEventArgs(item);
                    OnUnSelectedResourceItem(unselectArgs);
                }
            }
            else
            {
                UnSelectedResourceItemEventArgs unselectArgs = new UnSelectedResourceItemEventArgs(item);
                OnUnSelectedResourceItem(unselectArgs);

                string message = GlobalVariables.GetResourceByConfig("MessageBoxTip", "fileNotExist").ToString();
                string content = index!=null && !string.IsNullOrEmpty(index.Title) ? StringHelper.ShortedStr(index.Title, 28) : string.Empty;
                content = string.IsNullOrEmpty(content) ? string.Empty : string.Format("{0}", content);
                message = string.Format(message, content);
                MessageBoxEx.Show(message);
            }
        }

        /// <summary>
        /// 展开卡包
        /// </summary>
        /// <param name="indexInfo"></param>
        private void ExpandCardPackage(NewModel.ResourceIndex indexInfo)
        {
            IsBusy = true;
            HistoryDirItem cardDirItem = new HistoryDirItem(indexInfo.Title, indexInfo, DirType.LocalDir, PageIndex);
            HistoryDirManager.PushDir(cardDirItem);
            RefleshCurrentPath();

            Thread th = new Thread(() =>
            {
                try
                {
                    // RemotePager is set to false because the package contents are shown in full,
                    // not paged on the server.
                    RemotePager = false;
                    ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
                    NewModel.ResourcePackage resourcePackage = ResourceIO.ResourceAccess.GetResourcePackage(indexInfo, null, true, null);
                    if (resourcePackage != null)
                    {
                        foreach (NewModel.ResourceObject resource in resourcePackage.Resources)
                        {
                            //获取卡包中的资源内容
                            ResourceItem item = new ResourceItem(resource);
                            resourceItems.Add(item);
                        }

                        UIDispatcher.Invoke(new Action(() =>
                        {
                            ResourceItems = resourceItems;
                            PageIndex = 0;
                            IsBusy = false;
                        }));
                    }
                    else
                    {
                        MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());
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
                    MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());
                }             
            }
            );
            th.Start();
        }

        /// <summary>
        /// 更新面包屑导航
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
                    CurrentPath = "预置资源";
                }
            }));
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// 判断当前视图是否可以执行资料库的后退操作
        /// </summary>
        /// <returns>True:可以执行后退操作|false：不可以执行后退操作</returns>
        public override bool CanBackDir()
        {
            // True only when a previous entry exists, meaning the history holds at least two
            // levels.
            bool canBack = !(HistoryDirManager.PreviousDir == null);
            return canBack;
        }

        /// <summary>
        /// 弹出系统错误消息提示框
        /// </summary>
        /// <param name="msg">需要显示的消息内容</param>
        private void PopErrMsg(string msg)
        {
            // IsBusy is cleared before the message box is shown.
            IsBusy = false;
            MessageBoxEx.Show(msg);
        }

        /// <summary>
        /// 显示下载到本机的资源
        /// </summary>
        public override void DisplayDownloadedResouces()
        {
            // The history is reset to a root entry with no data plus a downloaded-resources entry,
            // so going back reaches RootDir and rebuilds the book list from _catalogInfo.
            ContentType = ViewContentType.LocalResouces;
            RemotePager = false;
            /**** 清除历史记录，并且存储当前显示的一级目录 */
            HistoryDirManager.ClearHistory();
            HistoryDirItem rootDirItem = new HistoryDirItem("预置资源", null, DirType.RootDir, PageIndex);
            HistoryDirManager.PushDir(rootDirItem);
            HistoryDirItem downloadDirItem = new HistoryDirItem("已下载资源", null, DirType.DownloadedDir, PageIndex);
            HistoryDirManager.PushDir(downloadDirItem);
            RefleshCurrentPath();
            // With this history, GetQueryParas finds no BookIndex or Unit entry, so only the sort
            // settings and usages are filled in.
            Model.ResourceQueryParams paras = GetQueryParas();
            int totalCount = 0;
            IsBusy = true;
            new Thread(() =>
            {
                List<NewModel.ResourceIndex> lstIndex = null;
                try
                {
                    lstIndex = ResourceIO.ResourceAccess.GetDownloadedResource(Model.ResourceCategory.mileFen, paras, ref totalCount, -1, 20);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("云 DisplayDownloadedResoucesError[{0}].", ex.Message);
                    MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "accessServerResFailed").ToString());
                }
                // An exception also leaves lstIndex null, so that case clears the list and shows
                // the access-failed message here as well.
                if (lstIndex == null)
                {
                    ResourceItems = new ObservableCollection<ResourceItem>();
                    UIDispatcher.Invoke(new Action(() => { IsBusy = false; }));
                    MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "accessServerResFailed").ToString());
                    return;
                }

                ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
                // GetResourceItems skips null entries, so the list can be shorter than the count
                // reported in totalCount.
                resourceItems = GetResourceItems(lstIndex);
                UIDispatcher.Invoke(new Action(() =>
                {
                    RemotePager = false;
                    ResourceItemsCount = totalCount;//每次需要即刻更新分页控件
                    RefleshView(resourceItems);
                    IsBusy = false;
                    CommandManager.InvalidateRequerySuggested();
                }));
            }).Start();
        }

        /// <summary>
        /// 获取指定资源索引在视图中用于显示的资源条目对象
        /// </summary>
        /// <param name="lstIndex">指定的资源索引</param>
        /// <returns>显示用的资源条目对象</returns>
        private ObservableCollection<ResourceItem> GetResourceItems(List<NewModel.ResourceIndex> lstIndex)
        {
            ObservableCollection<ResourceItem> rltItems = new ObservableCollection<ResourceItem>();
            if (lstIndex != null)
            {
                foreach (NewModel.ResourceIndex index in lstIndex)
                {
                    if (index == null)
                    {
                        Logger.Log.Error("Remote GetResourceItems item 值为NULL！");
                        continue;
                    }
                    ResourceItem item = new ResourceItem(index);
                    rltItems.Add(item);
                }
            }
            return rltItems;
        }

        /// <summary>
        /// 分页切换
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页数量</param>
        public override void HandlePager(int pageIndex, int pageSize)
        {
            if (RemotePager)
            {
                DisplayUnitContent(pageIndex + 1, pageSize);
            }
        }
        public override void Dispose()
        {
        }
    }
}
