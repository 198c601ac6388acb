/*
 * Shows school-category resources for the demonstration view, one page at a time from the resource
 * store, with entry items placed ahead of the queried resources. Opening an item starts a file
 * import, raises an event for the read-track, KuDou or media-retrieval entry, expands a card
 * package, or raises the selection events. The constructor runs Init, which calls RefreshView: it
 * resets the directory history to the root, loads page 1 and rebuilds ResourceItems. HandlePager
 * loads later pages only while RemotePager is set, and ExpandCardPackage clears that flag while it
 * shows a package's contents. Sorting and filtering use this class's own logic unless the first
 * item wraps a ResourceObject, which is the case inside a package. Deletions run on ViewThread,
 * reload the root on the UI dispatcher and then raise DelCompleted.
 */
using Model;
using WhiteboardModel;
using ResourceIO;
using Dictionary;
using NewResourceThumbnail.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using ComponentBox;
using Utils;
using Microsoft.Win32;
using System.Windows.Input;
using DokanLib;
namespace NewResourceThumbnail.ViewModel
{
    /// <summary>
    /// The class shares ResourceItems, HistoryDirManager, PageIndex, RemotePager and ViewThread
    /// with its base class. Package expansion and deletion run on worker threads, so they send list
    /// and path updates through UIDispatcher or assign properties straight from the worker.
    /// </summary>
    internal sealed class DemoView : ResourceViewBase
    {
        #region Events

        #region ChangePage

        /// <summary>
        /// Raised with FirstPage after a successful import and after each delete batch, so the
        /// pager returns to page one once RefreshView has loaded page 1 again.
        /// </summary>
        public event EventHandler<ChangePageEventArgs> ChangePage;
        #endregion

        #region StartReadTrack

        /// <summary>
        /// Raised by OpenItem when the read-track entry item is opened. The arguments are created
        /// empty, and this class sets none of their properties.
        /// </summary>
        public event EventHandler<StartReadTrackArgs> StartReadTrack;
        #endregion

        #region StartKuDouGame

        /// <summary>
        /// Raised by OpenItem when the KuDou entry item is opened, with freshly created arguments.
        /// </summary>
        public event EventHandler<StartKuDouGameArgs> StartKuDouGame;
        #endregion

        #region StartMediaRetrieval

        /// <summary>
        /// Raised by OpenItem when the media-retrieval entry item is opened, with freshly created
        /// arguments.
        /// </summary>
        public event EventHandler<StartMediaRetrievalArgs> StartMediaRetrieval;
        #endregion

        #endregion

        #region override Properties

        /// <summary>
        /// The getter reads only _canFilter, which is set to true where it is declared and assigned
        /// nowhere else in this class, so it reports true.
        /// </summary>
        public override bool CanFilter
        {
            get { return _canFilter; }
        }

        /// <summary>
        /// Built on the first read and cached in _filterSource, so every later read returns the
        /// same collection. It offers four filters. HandleFilter also understands Dictionary and
        /// Poem, but they are not listed here.
        /// </summary>
        public override IEnumerable FilterSource
        {
            get
            {
                return _filterSource ?? (_filterSource = new ObservableCollection<ResourceItemFilter>()
                {
                    ResourceItemFilter.All,
                    ResourceItemFilter.Courseware,
                    ResourceItemFilter.CardPackage,
                    ResourceItemFilter.Material
                });
            }
        }
        /// <summary>
        /// Returns the constant true, independent of what the assignment in Init stores.
        /// </summary>
        public override bool CanSort
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region override Dispose()

        /// <summary>
        /// Adds no cleanup of its own. ViewThread and _importingWin are not touched here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        #endregion

        #region Methods

        /// <summary>
        /// ResourceItems gets an empty collection first, then Init loads the first page at once.
        /// Constructing the view therefore queries the resource store on the calling thread.
        /// </summary>
        public DemoView()
        {
            ResourceItems = new ObservableCollection<ResourceItem>();
            Init();
        }

        /// <summary>
        /// Backing value for the CanFilter getter.
        /// </summary>
        private bool _canFilter = true;

        /// <summary>
        /// Sets the display flags and then loads the root list. ContentType marks the view as
        /// showing local resources.
        /// </summary>
        private void Init()
        {
            ShowCureentPath = true;
            CanSort = true;//显示排序
            CanFilter = true;//显示过滤器
            CanManageResource = true;//显示新建文件夹

            ContentType = ViewContentType.LocalResouces; //内容为本地资源
            RefreshView();
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        /// <param name="importResources">引入的文件集合（如果不为null,则需要把引进的文件展示在最前边，用于导入文件）</param>
        private void RefreshView(List<ResourceIndex> importResources = null)
        {
            // Clearing the history and pushing a single root item leaves PreviousDir null.
            // CanBackDir then returns false, and RefleshCurrentPath shows the fixed root caption.
            HistoryDirManager.ClearHistory();

            // The root entry has an empty title and no source data. It records the current
            // PageIndex.
            var dirItem = new HistoryDirItem(string.Empty, null, DirType.RootDir, PageIndex);
            HistoryDirManager.PushDir(dirItem);

            //刷新当前目录
            RefleshCurrentPath();

            // Set so that the pager's page changes reach HandlePager, which queries that page.
            RemotePager = true; //sql分页
            List<ResourceIndex> resourceIndexItems = new List<ResourceIndex>();
            // RefreshView and HandlePager both use this same usage filter, so every page comes
            // from the same result set.
            ResourceQueryParams queryParams = GetQueryParas();
            int totlaCount = -1;
            // The first page; the total count written back gives the pager its pages.
            resourceIndexItems = ResourceAccess.QueryResourceListByPage(ResourceCategory.School, queryParams, ref totlaCount, 1, PageSize);
            // The total from the query becomes the item count the pager uses for its page count.
            // If the query leaves it unchanged, the count is -1.
            ResourceItemsCount = totlaCount;
            // Imported resources are passed on so that any of them found on this first page are
            // moved to the front.
            RefleshResourceItems(resourceIndexItems, importResources);
        }

        /// <summary>
        /// Builds a new query object on each call that limits results to three usages: courseware,
        /// teaching material and card packages. No other criteria are set.
        /// </summary>
        private ResourceQueryParams GetQueryParas()
        {
            ResourceQueryParams queryParams = new ResourceQueryParams();
            List<ResourceUsage> usages = new List<ResourceUsage>();

            usages.Add(ResourceUsage.Courseware);
            usages.Add(ResourceUsage.TeachMaterial);
            usages.Add(ResourceUsage.CardPackage);

            queryParams.Usages = usages;
            return queryParams;
        }

        /// <summary>
        /// Builds the import entry item. Its ID is the literal OpenItem checks to start an import.
        /// The theme is lowercased before the check, so "Default" also counts as the default theme.
        /// With the default theme the display name goes into Title. With any other theme Title
        /// stays empty, and the name is set afterwards through ResetNameAndShortName with an empty
        /// short name.
        /// </summary>
        private ResourceItem GetAddingResourceItem()
        {
            ResourceIndex addResource = new ResourceIndex();
            addResource.ID = "IMPORT_NEW_RESOURCE_ID";
            addResource.ResourceType = ResourceType.LocalDir;
            string theme = ApplicationConfig.Theme.ToLower();
            addResource.Title = theme == "default" ? DataAccess.IMPORT_NEW_RESOURCE_NAME : string.Empty;
            ResourceItem addResourceItem = new ResourceItem(addResource);
            if (!theme.Equals("default"))
            {
                addResourceItem.ResetNameAndShortName(DataAccess.IMPORT_NEW_RESOURCE_NAME, string.Empty);
            }
            return addResourceItem;
        }
        /// <summary>
        /// Same pattern as the import entry, for the read-track entry. OpenItem maps its ID to the
        /// StartReadTrack event.
        /// </summary>
        private ResourceItem GetReadTrackPassageResourceItem()
        {
            ResourceIndex addResource = new ResourceIndex();
            addResource.ID = "IMPORT_READTRACKPASSAGE_ID";
            addResource.ResourceType = ResourceType.LocalDir;
            string theme = ApplicationConfig.Theme.ToLower();
            addResource.Title = theme == "default" ? DataAccess.READTRACKPASSAGE_NAME : string.Empty;
            ResourceItem addResourceItem = new ResourceItem(addResource);
            if (!theme.Equals("default"))
            {
                addResourceItem.ResetNameAndShortName(DataAccess.READTRACKPASSAGE_NAME, string.Empty);
            }
            return addResourceItem;
        }
        /// <summary>
        /// Same pattern, for the KuDou entry. Its ID is the literal OpenItem maps to
        /// StartKuDouGame.
        /// </summary>
        private ResourceItem GetKuDouPassageResourceItem()
        {
            ResourceIndex addResource = new ResourceIndex();
            addResource.ID = "KUDOU_ID";
            addResource.ResourceType = ResourceType.LocalDir;
            string theme = ApplicationConfig.Theme.ToLower();
            addResource.Title = theme == "default" ? DataAccess.KUDOU_NAME : string.Empty;
            ResourceItem addResourceItem = new ResourceItem(addResource);
            if (!theme.Equals("default"))
            {
                addResourceItem.ResetNameAndShortName(DataAccess.KUDOU_NAME, string.Empty);
            }
            return addResourceItem;
        }
        /// <summary>
        /// Same pattern, for the media-retrieval entry. Its ID is the literal OpenItem maps to
        /// StartMediaRetrieval.
        /// </summary>
        private ResourceItem GetMediaRetrievalPassageResourceItem()
        {
            ResourceIndex addResource = new ResourceIndex();
            addResource.ID = "MediaRetrieval_ID";
            addResource.ResourceType = ResourceType.LocalDir;
            string theme = ApplicationConfig.Theme.ToLower();
            addResource.Title = theme == "default" ? DataAccess.MediaRetrieval_NAME : string.Empty;
            ResourceItem addResourceItem = new ResourceItem(addResource);
            if (!theme.Equals("default"))
            {
                addResourceItem.ResetNameAndShortName(DataAccess.MediaRetrieval_NAME, string.Empty);
            }
            return addResourceItem;
        }
        /// <summary>
        /// Builds a new list in this order: the import entry, the optional entries that are
        /// switched on, imported resources found in lstIndex, and then the rest of lstIndex. The
        /// result becomes ResourceItems and is also returned. For example, a page [A, B, C] with
        /// imports [C] and all optional entries off gives [import, C, A, B]. A null page throws
        /// before anything is built.
        /// </summary>
        private ObservableCollection<ResourceItem> RefleshResourceItems(List<ResourceIndex> lstIndex, List<ResourceIndex> importResources = null)
        {
            ObservableCollection<ResourceItem> tempObCollection = new ObservableCollection<ResourceItem>();
            if (lstIndex == null)
            {
                throw new NullReferenceException(@"ResourceAccess.QueryResourceListByPage(ResourceCategory.School, paras, ref totlaCount, -1, 15) 异常!");
            }

            //增加 “添加”项
            tempObCollection.Add(GetAddingResourceItem());

            // Each optional entry appears only while its GlobalVariables switch is on, and always
            // in this order: read track, KuDou, media retrieval.
            if (GlobalVariables.ReadTrackEnabled)
            {
                tempObCollection.Add(GetReadTrackPassageResourceItem());//朗读轨迹
            }
            if (GlobalVariables.KuDouEnabled)
            {
                tempObCollection.Add(GetKuDouPassageResourceItem());//酷豆
            }
            if (GlobalVariables.MediaRetrievalEnabled)
            {
                tempObCollection.Add(GetMediaRetrievalPassageResourceItem());//智绘寻
            }

            // An import is moved forward only if ResourceIndexComparer finds a match on the
            // current page. The break takes at most one page entry per import. The page object is
            // stored, not the import object, so the check against the page below matches it.
            ResourceIndexComparer resIndexCompare = new ResourceIndexComparer();
            List<ResourceIndex> tempImportResources = new List<ResourceIndex>();
            if (importResources != null)
            {
                foreach (ResourceIndex importIndex in importResources)
                {
                    foreach (ResourceIndex srcIndex in lstIndex)
                    {
                        if (resIndexCompare.Equals(importIndex, srcIndex))
                        {
                            tempImportResources.Add(srcIndex);
                            break;
                        }
                    }
                }
            }

            // Entries here are objects taken from lstIndex, so a null can only appear when the
            // page itself contained nulls. Nulls are logged and skipped.
            foreach (ResourceIndex importIndex in tempImportResources)
            {
                if (importIndex == null)
                {
                    Logger.Log.Error(@"资源接口返回数据列表包含NULL值![DemoView]");
                    continue;
                }
                ResourceItem resourceItem = new ResourceItem(importIndex);
                tempObCollection.Add(resourceItem);
            }
            foreach (ResourceIndex resourceIndex in lstIndex)
            {
                if (resourceIndex == null)
                {
                    Logger.Log.Error(@"资源接口返回数据列表包含NULL值![DemoView]");
                    continue;
                }
                // Contains uses the default equality of ResourceIndex, not the comparer. Because
                // each promoted entry is the same object that came from lstIndex, it matches
                // itself here and is not added a second time.
                if (!tempImportResources.Contains(resourceIndex))
                {
                    ResourceItem resourceItem = new ResourceItem(resourceIndex);
                    tempObCollection.Add(resourceItem);
                }
            }
            ResourceItems = tempObCollection;
            return tempObCollection;
        }
        /// <summary>
        /// Rebuilds ResourceItems from items that were already built, as HandleSort does. The entry
        /// items are created fresh at the top. Any incoming item whose index IsOperationPassageLink
        /// recognises is dropped, so entries from the previous list do not appear twice. A null
        /// list throws, and null items are logged and skipped.
        /// </summary>
        private void RefleshResourceItems(List<ResourceItem> lstResourceItem)
        {
            ObservableCollection<ResourceItem> tempObCollection = new ObservableCollection<ResourceItem>();
            if (lstResourceItem == null)
            {
                throw new NullReferenceException(@"ResourceAccess.QueryResourceListByPage(ResourceCategory.School, paras, ref totlaCount, -1, 15) 异常!");
            }

            //增加 “添加”项
            tempObCollection.Add(GetAddingResourceItem());

            if (GlobalVariables.ReadTrackEnabled)
            {
                tempObCollection.Add(GetReadTrackPassageResourceItem());//朗读轨迹
            }
            if (GlobalVariables.KuDouEnabled)
            {
                tempObCollection.Add(GetKuDouPassageResourceItem());//酷豆
            }
            if (GlobalVariables.MediaRetrievalEnabled)
            {
                tempObCollection.Add(GetMediaRetrievalPassageResourceItem());//智绘寻
            }

            foreach (ResourceItem resourceItem in lstResourceItem)
            {
                if (resourceItem == null)
                {
                    Logger.Log.Error(@"lstResourceItem存在NULL值项![DemoView]");
                    continue;
                }
                // The as cast gives null when SourceData is not a ResourceIndex, and that null is
                // handed to IsOperationPassageLink unchanged.
                ResourceIndex indexItem = resourceItem.SourceData as ResourceIndex;
                if (DataAccess.Instance.IsOperationPassageLink(indexItem))
                {
                    continue;//说明是入口项
                }
                tempObCollection.Add(resourceItem);
            }


            ResourceItems = tempObCollection;
        }
        /// <summary>
        /// Shows a multi-select file dialog, keeps only paths that fit the length limits, then
        /// opens a modal ImportingWindow for those files. On success ImportCompletedHandler reloads
        /// the list. Any exception on this path is logged and goes no further.
        /// </summary>
        private void ImportResources()
        {
            try
            {
                OpenFileDialog dig = new OpenFileDialog();
                dig.Title = "导入";

                // The filter list depends on the owning application. Teach includes web pages and
                // archives. Edit accepts .scard under cards and leaves out web pages and archives.
                // Any other owner gets the dialog's default filter. string.Format has no arguments
                // here, so it returns the text unchanged.
                if (GlobalVariables._resExlporerOwner == EnumApplicationId.Teach)
                {
                    dig.Filter = string.Format("所有(*.*)|*.*|授课记录文件|*.page|教学卡片|*.card|视频|*.rmvb;*.mp4;*.mpeg;*.wmv;*.3gp;*.asf;*.avi;*.flv;*.mpg|动画|*.swf|音频|*.mp3;*.wma;*.wav|图片|*.jpg;*.jpeg;*.bmp;*.png;*.gif|文档|*.doc;*.docx;*.ppt;*.pptx;*.xls;*.xlsx;*.txt;*.rtf;*.pdf;*.chm;*.pps;*.ppsx;*.gsp|网页文件|*.html;*.htm;*.mht|压缩包|*.zip;*.rar");
                }
                else if (GlobalVariables._resExlporerOwner == EnumApplicationId.Edit)
                {
                    dig.Filter = string.Format("所有(*.*)|*.*|授课记录文件|*.page|教学卡片|*.card;*.scard|视频|*.rmvb;*.mp4;*.mpeg;*.wmv;*.3gp;*.asf;*.avi;*.flv;*.mpg|动画|*.swf|音频|*.mp3;*.wma;*.wav|图片|*.jpg;*.jpeg;*.bmp;*.png;*.gif|文档|*.doc;*.docx;*.ppt;*.pptx;*.xls;*.xlsx;*.txt;*.rtf;*.pdf;*.chm;*.pps;*.ppsx;*.gsp");
                }
                dig.ShowReadOnly = true;
                dig.Multiselect = true;
                //设置支持快捷方式
                dig.DereferenceLinks = false;

                //禁用Dll中文件夹和文件夹中文件的打开
                DokanFile.GetDokanDll().DisableIsoFileBrowsing();

                // ISO browsing is turned off only for as long as the dialog is open and turned
                // back on right after it returns.
                var dialogResult = dig.ShowDialog();

                //恢复被禁用的功能
                DokanFile.GetDokanDll().EnableIsoFileBrowsing();

                // ShowDialog returns a nullable bool. Cancelling gives false, so this check treats
                // both false and null as "nothing chosen".
                if (dialogResult != true)
                {
                    return;
                }

                //为了防止downloadImage覆盖从其它地方复制过来的文件，所以选择文件的时候进行一次复制把文件都复制到download目录下，然后再进行判断
                List<string> allowImportedFiles = new List<string>();
                List<string> forbidImportedFiles = new List<string>();

                // Paths that break a length limit are reported one by one in a message box and
                // left out. Every other path is added to allowImportedFiles in the order the
                // dialog returned them.
                CheckImportedFiles(dig.FileNames,ref allowImportedFiles,ref forbidImportedFiles);

                bool isGoOn = false;
                // isGoOn comes back false only when no file passed the check, and then the import
                // stops without any further message.
                PopImportedMessage(allowImportedFiles, forbidImportedFiles,ref isGoOn);
                if (!isGoOn) { return; }
                
                // Any earlier importing window is closed and dropped first, so _importingWin
                // refers to at most one window.
                if (_importingWin != null)
                {
                    _importingWin.Close();
                    _importingWin = null;
                }
                _importingWin = new ImportingWindow(CreateImportedFileItems(allowImportedFiles));
                // Removing the handler before adding it keeps it from being attached twice. On a
                // newly created window the removal does nothing.
                _importingWin.ImportCompleted -= new ImportCompletedEventHandler(ImportCompletedHandler);
                _importingWin.ImportCompleted += new ImportCompletedEventHandler(ImportCompletedHandler);
                // The owner is set before ShowDialog. ShowDialog then blocks until the window
                // closes, and ImportCompletedHandler reports the outcome.
                SetWindowOwner(_importingWin);
                _importingWin.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Error(string.Format("ImportResources Error{0}", ex.Message));
            }
        }
        /// <summary>
        /// FindWindow is called with a null class name and the process name as the window title. It
        /// finds a top-level window only if its caption equals that name. When none is found the
        /// handle is IntPtr.Zero, and the dialog is left without an owner.
        /// </summary>
        private void SetWindowOwner(ImportingWindow importingWin)
        {
            IntPtr hWndFather = NativeMethods.FindWindow(null, Process.GetCurrentProcess().ProcessName);//查找父窗口
            // hWndMessageWin is passed as hWndInsertAfter in SetWindowPos. Win32 then places the
            // parent window directly below the import window in the Z order.
            IntPtr hWndMessageWin = importingWin.Handle;//子窗口

            WindowInteropHelper helper = new WindowInteropHelper(importingWin);//导入对话框是窗口（WinForm）的Modal Dialog
            if (hWndFather != IntPtr.Zero)
            {
                helper.Owner = hWndFather;//设置与父窗口的关系
                //调整子窗口的位置顺序（强制使子窗口位于父窗口的Z顺序），SWP_NOSIZE | SWP_NOMOVE
                NativeMethods.SetWindowPos(hWndFather, hWndMessageWin, 0, 0, 0, 0, 3u);
            }
        }
        /// <summary>
        /// For each path, checks three lengths measured by StringHelper.GetStrLen: the source
        /// directory (limit 248), the full source path (limit 260), and the path the file would
        /// have once copied into a fixed folder under the parent of BinPath (limit 260). For
        /// example, with BinPath "C:\App\bin" the copy lands under "C:\App\resources\demo\...", so
        /// a long file name can fail the copy check even when its source path is short.
        /// </summary>
        private void CheckImportedFiles(string[] files, ref List<string> allowImportedFiles, ref List<string> forbidImportedFiles)
        {
            string attention = string.Empty;
            foreach (string file in files)
            {
                //获得文件的目录，并返回目录长度（因为需要拷贝到临时目录下）
                string dir = Path.GetDirectoryName(file);
                int dirLen = StringHelper.GetStrLen(dir);
                int fileLen = StringHelper.GetStrLen(file);

                //临时下载目录的长度
                int lastIndex = DirectoryStructure.BinPath.LastIndexOf("\\");
                string root = DirectoryStructure.BinPath.Substring(0, lastIndex);
                string tempPath = Path.Combine(root, "resources\\demo\\00\\00\\00\\4c123f43-a06f-44af-920f-6ac167794f38\\4c123f43-a06f-44af-920f-6ac167794f38");
                string fileName = Path.GetFileName(file);
                string copyFullPath = Path.Combine(tempPath, fileName);
                int copyFullNameLen = StringHelper.GetStrLen(copyFullPath);

                // Any one length over its limit rejects the file. A message box naming the file is
                // shown for each rejected file, and the loop moves on to the next path.
                if (dirLen > 248 || fileLen > 260 || copyFullNameLen > 260)
                {
                    string res = GlobalVariables.GetResourceByConfig("MessageBoxTip", "importFailFullPathToLong").ToString();
                    string resName = string.IsNullOrEmpty(fileName) ? string.Empty : fileName;
                    attention = string.Format(res, resName);
                    MessageBoxEx.Show(attention);
                    continue;
                }

                var type = DataAccess.Instance.GetFileExtensionType(file);
                allowImportedFiles.Add(file);
            }
        }
        /// <summary>
        /// Reports through isGoOn whether the import should go ahead: false only when no file is
        /// allowed, true otherwise. When forbidden files exist as well, their names are joined with
        /// '、' and logged, so "a\x.doc" and "b\y.pdf" give "x.doc、y.pdf". No message is shown to
        /// the user.
        /// </summary>
        private void PopImportedMessage(List<string> allowImportedFiles, List<string> forbidImportedFiles,ref bool isGoOn)
        {
            if (allowImportedFiles.Count == 0)
            {
                Logger.Log.Error(string.Format("PopImportedMessage allowImportedFiles.Count == 0!"));
                isGoOn = false;
                return;
            }

            if (allowImportedFiles.Count > 0 && forbidImportedFiles.Count > 0)
            {
                StringBuilder fileNameBulider = new StringBuilder();
                for (int i = 0, len = forbidImportedFiles.Count; i < len; i++)
                {
                    if (i == 0)
                    {
                        fileNameBulider.Append(Path.GetFileName(forbidImportedFiles[i]));
                    }
                    else
                    {
                        fileNameBulider.Append(string.Format("{0}{1}", '、', Path.GetFileName(forbidImportedFiles[i])));
                    }
                }
                Logger.Log.Error(string.Format("PopImportedMessage fileNameBulider={0}!", fileNameBulider.ToString()));
            }
            isGoOn = true;
        }
        /// <summary>
        /// Turns each path into a FileItemInfo through FileInfoHelper, keeping the order the paths
        /// came in, for the importing window.
        /// </summary>
        private List<FileItemInfo> CreateImportedFileItems(List<string> files)
        {
            List<FileItemInfo> resList = new List<FileItemInfo>();
            foreach (var file in files)
            {
                var itemInfo = FileInfoHelper.FileConvertByFilePath(file);
                resList.Add(itemInfo);
            }
            return resList;
        }
        /// <summary>
        /// The most recent importing window. It is kept so that the next import can close it before
        /// opening a new one.
        /// </summary>
        private ImportingWindow _importingWin;
        /// <summary>
        /// Copies the handler into a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        private void OnChangePage(ChangePageEventArgs e)
        {
            EventHandler<ChangePageEventArgs> handler = ChangePage;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// On success, the filter, sort mode and direction are reset first so that the reloaded
        /// root list is neither filtered nor sorted. RefreshView gets no import list here, so the
        /// new files are not moved forward. Error and Fail show the same message, and Cancel does
        /// nothing.
        /// </summary>
        private void ImportCompletedHandler(object sender, ImportCompletedArgs args)
        {
            switch (args.Result)
            {
                case DialogResultState.Success:
                    Filter = ResourceItemFilter.All;
                    SortMode = ResourceItemSortMode.Default;
                    SortDirection = SortDirection.ASC;
                    RefreshView();
                    ChangePageEventArgs eArgs = new ChangePageEventArgs();
                    eArgs.ChangePageCmd = WhiteboardModel.ChangePageCmdType.FirstPage;
                    OnChangePage(eArgs);
                    break;
                case DialogResultState.Error:
                case DialogResultState.Fail:
                    MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "importFileFailed1").ToString());
                    break;
                case DialogResultState.Cancel:
                    break;
            }
        }

        /// <summary>
        /// Unselect is raised before anything else. Entry items are told apart by their ID. The ifs
        /// are separate, but the IDs are all different, so at most one branch runs. Other
        /// ResourceIndex items either expand as a card package or get a file path and are then
        /// selected. ResourceObject items, which appear inside an expanded package, are selected
        /// and then unselected again.
        /// </summary>
        public override void OpenItem(ResourceItem item)
        {
            CommandManager.InvalidateRequerySuggested();//清除失效的命令，刷新控件的UI
            //先发布事件取消上一个资源的选择事件，如果控件当前状态还在编辑状态，可以让控件保存上一次选择的资源项数据
            UnSelectedResourceItemEventArgs unSelectedArgs = new UnSelectedResourceItemEventArgs(item);
            OnUnSelectedResourceItem(unSelectedArgs);
            if (item.SourceData is ResourceIndex)
            {
                ResourceIndex resourceIndex = item.SourceData as ResourceIndex;
                if (DataAccess.Instance.IsOperationPassageLink(resourceIndex))
                {
                    if (resourceIndex.ID == @"IMPORT_NEW_RESOURCE_ID")
                    {
                        ImportResources();
                    }
                    if (resourceIndex.ID == @"IMPORT_READTRACKPASSAGE_ID")
                    {
                        //朗读轨迹
                        StartReadTrackArgs eArgs = new StartReadTrackArgs();
                        this.OnStartReadTrack(eArgs);
                    }
                    if (resourceIndex.ID == @"KUDOU_ID")
                    {
                        //酷豆
                        StartKuDouGameArgs eArgs = new StartKuDouGameArgs();
                        this.OnStartKuDouGame(eArgs);
                    }
                    if (resourceIndex.ID == @"MediaRetrieval_ID")
                    {
                        //智绘寻
                        StartMediaRetrievalArgs eArgs = new StartMediaRetrievalArgs();
                        this.OnStartMediaRetrieval(eArgs);
                    }
                }
                else
                {
                    ResourceType resType = resourceIndex.ResourceType;

                    if (resType == ResourceType.Package)
                    {
                        ExpandCardPackage(resourceIndex);
                    }
                    else
                    {
                        // FilePath is filled in before the selection event is raised, so handlers
                        // receive the local file for the index ID.
                        item.FilePath = ResourceAccess.GetResourceFile(ResourceCategory.School, resourceIndex.ID, String.Empty, null, null);
                        //保证资源下载下来才打开
                        OnResourceItemsSelected(new ResourceItemsSelectedEventArgs(new List<ResourceItem> { item }, FileSource.LocalImport));
                    }
                }
            }
            else if (item.SourceData is ResourceObject)
            {
                //本地库
                ResourceItemsSelectedEventArgs selectArgs = new ResourceItemsSelectedEventArgs(new List<ResourceItem> { item }, FileSource.LocalImport);
                OnResourceItemsSelected(selectArgs);

                //发布选中前，先发布未选中的资源，目的是保存当前选中的资源项
                UnSelectedResourceItemEventArgs UnSelectedArgs = new UnSelectedResourceItemEventArgs(item);
                OnUnSelectedResourceItem(UnSelectedArgs);
            }
        }

        /// <summary>
        /// Runs on ViewThread with IsBusy set before the thread starts. When the package loads, its
        /// resources replace ResourceItems and a LocalDir history entry is pushed that records the
        /// PageIndex of that moment. PageIndex is then set to 0. When the package is null or an
        /// exception is thrown, CanManageResource goes back to true, IsBusy is cleared and a
        /// failure message is shown.
        /// </summary>
        private void ExpandCardPackage(ResourceIndex indexInfo)
        {
            IsBusy = true;
            ViewThread = new System.Threading.Thread(() =>
            {
                try
                {
                    ShowCureentPath = true;//展开卡包时，显示出目录路径
                    // Turning RemotePager off makes HandlePager ignore pager changes while the
                    // package contents are shown. RefreshView turns it back on after a return to
                    // the root.
                    RemotePager = false;
                    ObservableCollection<ResourceItem> tempObCollection = new ObservableCollection<ResourceItem>();
                    ResourcePackage package = ResourceAccess.GetResourcePackage(indexInfo, null);
                    if (package != null)
                    {
                        foreach (ResourceObject resourceObj in package.Resources)
                        {
                            var resourceItem = new ResourceItem(resourceObj);
                            tempObCollection.Add(resourceItem);
                        }
                        // The PageIndex recorded here is read back by BackDir. Expanding a package
                        // from page 3 stores 3, and going back sets PageIndex to 3 again after the
                        // root has been reloaded.
                        var DirItem = new HistoryDirItem(indexInfo.Title, indexInfo, DirType.LocalDir, PageIndex);
                        HistoryDirManager.PushDir(DirItem);
                        RefleshCurrentPath();
                        ResourceItems = tempObCollection;
                        PageIndex = 0;
                        CanManageResource = false;
                    }
                    else
                    {
                        CanManageResource = true;
                        Logger.Log.Error(@"展开卡包错误 private void ExpandCardPackage(ResourceIndex indexInfo): package == null");
                        MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());
                    }
                    IsBusy = false;
                    CommandManager.InvalidateRequerySuggested();//清除失效的命令，刷新控件的UI
                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    CanManageResource = true;
                    Logger.Log.Error(@"展开卡包错误 private void ExpandCardPackage(ResourceIndex indexInfo) Error[{0}].", ex.Message);
                    MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());
                }
            });
            ViewThread.Start();
        }

        /// <summary>
        /// The page index is read from the current entry before Previous moves the history back.
        /// ShowDirectory reloads the root through RefreshView, which also resets the history, and
        /// only after that is the saved page index restored and the path caption updated.
        /// </summary>
        public override void BackDir()
        {
            CanManageResource = true;//打开新建文件夹
            int pageIndex = HistoryDirManager.CurrentDir.PageIndex;
            HistoryDirItem previousDir = HistoryDirManager.Previous();
            ShowDirectory(previousDir);
            PageIndex = pageIndex;
            RefleshCurrentPath();
        }

        /// <summary>
        /// True only while a previous directory exists, that is, after a card package has been
        /// expanded from the root.
        /// </summary>
        public override bool CanBackDir()
        {
            bool res = !(HistoryDirManager.PreviousDir == null);
            return res;
        }

        /// <summary>
        /// 刷新目录路径
        /// </summary>
        private void RefleshCurrentPath()
        {
            // Runs through UIDispatcher because ExpandCardPackage calls this from its worker
            // thread. With no previous directory the fixed root caption is shown; otherwise the
            // history supplies the path text.
            UIDispatcher.Invoke(new Action(() =>
            {
                if (HistoryDirManager.PreviousDir != null)
                {
                    CurrentPath = HistoryDirManager.CurrentShowDir;
                }
                else
                {
                    CurrentPath = "演示资源";
                }
            }));
        }

        /// <summary>
        /// 展示目录
        /// </summary>
        /// <param name="dirItem"></param>
        private void ShowDirectory(HistoryDirItem dirItem)
        {
            ObservableCollection<ResourceItem> resItems = new ObservableCollection<ResourceItem>();
            switch (dirItem.DirType)
            {
                case DirType.RootDir:
                    RefreshView();
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// 处理sql查询分页
        /// </summary>
        public override void HandlePager(int pageIndex, int pageSize)
        {
            // Only server-paged lists are handled here. While a package is shown, RemotePager is
            // false and page changes have no effect in this method.
            if (RemotePager)
            {
                List<ResourceIndex> resourceIndexItems = new List<ResourceIndex>();
                ResourceQueryParams queryParams = GetQueryParas();
                int totlaCount = -1;
                // The pager passes a zero-based index while the query takes one based on 1, so
                // page 0 asks for page 1 and page 2 asks for page 3, at pageSize per page.
                resourceIndexItems = ResourceAccess.QueryResourceListByPage(ResourceCategory.School, queryParams, ref totlaCount, pageIndex + 1, pageSize);
                ResourceItemsCount = totlaCount;
                // This overload gets no import list, so pages after the first are never reordered
                // to put imports first.
                RefleshResourceItems(resourceIndexItems);
            }
        }

        /// <summary>
        /// 处理资源项排序
        /// </summary>
        /// <param name="sortMode"></param>
        /// <param name="direction"></param>
        public override SortDescriptionCollection HandleSort(ResourceItemSortMode sortMode, SortDirection direction)
        {
            if (!(ResourceItems.Count > 0 && ResourceItems[0].SourceData is ResourceObject))
            {
                SortMode = sortMode;
                SortDirection = direction;
                List<ResourceItem> lstResourceItem = new List<ResourceItem>();
                switch (sortMode)
                {
                    case ResourceItemSortMode.ByName:
                        lstResourceItem = direction == SortDirection.ASC ? ResourceItems.Where((resourceItem) => { return resourceItem.Type == ResourceItemType.File; }).OrderBy((resourceItem) => { return resourceItem.Name; }).ToList() :
                            ResourceItems.Where((resourceItem) => { return resourceItem.Type == ResourceItemType.File; }).OrderByDescending((resourceItem) => { return resourceItem.Name; }).ToList();
                        break;
                    case ResourceItemSortMode.BySize:
                        lstResourceItem = direction == SortDirection.ASC ? ResourceItems.Where((resourceItem) => { return resourceItem.Type == ResourceItemType.File; }).OrderBy((resourceItem) => { return resourceItem.Size; }).ToList() :
                            ResourceItems.Where((resourceItem) => { return resourceItem.Type == ResourceItemType.File; }).OrderByDescending((resourceItem) => { return resourceItem.Size; }).ToList();
                        break;
                    case ResourceItemSortMode.ByCreationTime:
                        lstResourceItem = direction == SortDirection.ASC ? ResourceItems.Where((resourceItem) => { return resourceItem.Type == ResourceItemType.File; }).OrderBy((resourceItem) => { return resourceItem.CreationTime; }).ToList() :
                            ResourceItems.Where((resourceItem) => { return resourceItem.Type == ResourceItemType.File; }).OrderByDescending((resourceItem) => { return resourceItem.CreationTime; }).ToList();
                        break;
                    case ResourceItemSortMode.ByModifyTime:
                        lstResourceItem = direction == SortDirection.ASC ? ResourceItems.Where((resourceItem) => { return resourceItem.Type == ResourceItemType.File; }).OrderBy((resourceItem) => { return resourceItem.ModifyTime; }).ToList() :
                            ResourceItems.Where((resourceItem) => { return resourceItem.Type == ResourceItemType.File; }).OrderByDescending((resourceItem) => { return resourceItem.ModifyTime; }).ToList();
                        break;
                    case ResourceItemSortMode.ByExtension:
                        lstResourceItem = direction == SortDirection.ASC ? ResourceItems.Where((resourceItem) => { return resourceItem.Type == ResourceItemType.File; }).OrderBy((resourceItem) => { return resourceItem.Extension; }).ToList() :
                            ResourceItems.Where((resourceItem) => { return resourceItem.Type == ResourceItemType.File; }).OrderByDescending((resourceItem) => { return resourceItem.Extension; }).ToList();
                        break;
                    default:
                        break;
                }
                // Default mode skips the in-memory result and reloads page 1 through RefreshView.
                if (sortMode == ResourceItemSortMode.Default)
                {
                    RefreshView();
                }
                else
                {
                    RefleshResourceItems(lstResourceItem);
                }
                return null;
            }
            return base.HandleSort(sortMode, direction);
        }

        /// <summary>
        /// 按选择模式处理资源项的过滤
        /// </summary>
        public override Predicate<object> HandleFilter(ResourceSelectionMode selectionMode, object filter)
        {
            if (!(ResourceItems.Count > 0 && ResourceItems[0].SourceData is ResourceObject))
            {
                Filter = filter;

                // A null filter, or one that does not parse to ResourceItemFilter, lets every item
                // through. Entry items are rejected in Multi and MultiDelete and accepted in
                // Single whatever the filter. In MultiOpen and MultiDownload they go on to the
                // extension checks.
                Func<object, ResourceItem, bool> filterFunc =
                    (itemFilter, item) =>
                    {
                        if (itemFilter == null)
                        {
                            return true;
                        }

                        ResourceItemFilter filterEnum;
                        bool success = Enum.TryParse(itemFilter.ToString(), out filterEnum);
                        if (!success)
                        {
                            return true;
                        }
                        //判断通道文件
                        if (item.SourceData is ResourceIndex)
                        {
                            ResourceIndex resourceIndex = item.SourceData as ResourceIndex;
                            if (DataAccess.Instance.IsOperationPassageLink(resourceIndex))
                            {
                                //多个资源的时候禁掉朗读轨迹入口
                                if (selectionMode == ResourceSelectionMode.Multi || selectionMode == ResourceSelectionMode.MultiDelete)
                                {
                                    return false;
                                }

                            }
                            if (DataAccess.Instance.IsOperationPassageLink(resourceIndex) && selectionMode == ResourceSelectionMode.Single)
                            {
                                return true;
                            }

                        }

                        switch (filterEnum)
                        {
                            case ResourceItemFilter.All:
                                return true;
                            case ResourceItemFilter.CardPackage:
                                // The leading "." in these patterns matches any one character, so
                                // an extension such as ".CARD" or ".scard" matches, with case
                                // ignored.
                                return new Regex(@"^.(card|scard)$", RegexOptions.IgnoreCase).IsMatch(item.Extension);
                            case ResourceItemFilter.Courseware:
                                return new Regex(@"^.(page|ppt|pptx|pps|ppsx)$", RegexOptions.IgnoreCase).IsMatch(item.Extension);
                            case ResourceItemFilter.Dictionary:
                                // Dictionary and Poem compare the exact runtime type of
                                // SourceData, so derived types do not match.
                                return item.SourceData.GetType() == typeof(WordItem);
                            case ResourceItemFilter.Poem:
                                return item.SourceData.GetType() == typeof(Poem);
                            case ResourceItemFilter.Material:
                                // IgnorePatternWhitespace drops the line breaks and spaces inside
                                // this pattern, so the lines form a single list of alternatives.
                                return new Regex(@"^.(txt|rtf|pdf|chm
                                            |zip|rar
                                            |doc|docx|xls|xlsx
                                            |swf
                                            |avi|mpg|mpeg|rmvb|mp4|flv|wmv|asf|3gp|rm|mpg|mpeg4|mov|vob|mkv
                                            |jpg|bmp|png|jpeg|gif
                                            |mp3|wav|wma|ogg|ape|mid|midi
                                            |html|htm|mht)$",
                                    RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace).IsMatch(item.Extension);
                            default:
                                return true;
                        }
                    };

                // isFilter and filterResources are captured by the returned predicate and shared
                // by all its calls. Each passing item is added once and is never removed, and
                // FilterItems is set to that same growing list on every call.
                bool isFilter = true;
                List<ResourceItem> filterResources = new List<ResourceItem>();
                switch (selectionMode)
                {
                    case ResourceSelectionMode.MultiOpen:
                    case ResourceSelectionMode.MultiDelete:
                    case ResourceSelectionMode.Multi:

                        // Multi modes accept only local non-folder items. Each item that passes is
                        // appended to filterResources once, and FilterItems refers to that same list.
                        return (object f) =>
                        {
                            isFilter = ((ResourceItem)f).Type != ResourceItemType.Directory && !((ResourceItem)f).IsNetworkResource && filterFunc(filter, (ResourceItem)f);
                            if (isFilter && !filterResources.Contains((ResourceItem)f))
                            {
                                filterResources.Add((ResourceItem)f);
                            }
                            FilterItems = filterResources;
                            return isFilter;
                        };

                    case ResourceSelectionMode.MultiDownload:

                        return (object f) =>
                        {
                            // Download mode keeps the opposite set from the Multi modes: only
                            // network, non-folder items that also pass the filter.
                            isFilter = ((ResourceItem)f).Type != ResourceItemType.Directory && ((ResourceItem)f).IsNetworkResource && filterFunc(filter, (ResourceItem)f);
                            if (isFilter && !filterResources.Contains((ResourceItem)f))
                            {
                                filterResources.Add((ResourceItem)f);
                            }
                            FilterItems = filterResources;
                            return isFilter;
                        };

                    case ResourceSelectionMode.Single:

                        return (object f) =>
                        {
                            // In Single mode directories always pass, whatever the filter.
                            isFilter = ((ResourceItem)f).Type == ResourceItemType.Directory || filterFunc(filter, (ResourceItem)f);
                            if (isFilter && !filterResources.Contains((ResourceItem)f))
                            {
                                filterResources.Add((ResourceItem)f);
                            }
                            FilterItems = filterResources;
                            return isFilter;
                        };

                    default:
                        return null;
                }
            }
            return base.HandleFilter(selectionMode, filter);
        }

        /// <summary>
        /// Runs on ViewThread. Each item that is a ResourceIndex and not an entry item is deleted
        /// in its own category. If ResourceBeUsed reports it in use, or the delete throws, a
        /// failure message is shown and the loop continues. Invoke waits for the UI-thread reload
        /// and page reset, so DelCompleted is raised on the worker thread only after the list has
        /// been refreshed.
        /// </summary>
        public override void DeleteResources(List<ResourceItem> resourceItemList)
        {
            ViewThread = new System.Threading.Thread(() =>
            {
                try
                {
                    foreach (ResourceItem item in resourceItemList)
                    {
                        // The busy message and flag are set once per item. With an empty list they
                        // are never set, but the reload below still runs.
                        BusyMessage = "正在处理,请稍候...";
                        IsBusy = true;
                        ResourceIndex resourceIndex = null;
                        if (item.SourceData is ResourceIndex)
                        {
                            resourceIndex = item.SourceData as ResourceIndex;
                            if (!DataAccess.Instance.IsOperationPassageLink(resourceIndex))
                            {
                                try
                                {
                                    if (ResourceBeUsed(resourceIndex))
                                    {
                                        ShowDelFailedMsg(item);
                                        continue;
                                    }
                                    ResourceAccess.DeleteResource(resourceIndex, resourceIndex.Category);
                                }
                                catch (Exception ex)
                                {
                                    ShowDelFailedMsg(item);
                                    Logger.Log.Error(@"DeleteResources(List<ResourceItem> resourceItemList) 删除项 Error[{0}].", ex.Message);
                                }
                            }
                        }
                    }
                    UIDispatcher.Invoke(new Action(() =>
                    {
                        RefreshView();
                        IsBusy = false;
                        ChangePageEventArgs eArgs = new ChangePageEventArgs();
                        eArgs.ChangePageCmd = WhiteboardModel.ChangePageCmdType.FirstPage;
                        OnChangePage(eArgs);
                    }));
                    if (DelCompleted != null)
                    {
                        DelCompleted(this, new DelCompletedArgs());
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(@"DeleteResources(List<ResourceItem> resourceItemList) Error[{0}].", ex.Message);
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
            ViewThread.Start();
        }

        /// <summary>
        /// Same flow as the list overload. Here the in-use decision for each item comes from the
        /// caller's occupyDic through ResourceBeUsed(item, occupyDic). The keys are copied into a
        /// list before the thread starts.
        /// </summary>
        public override void DeleteResources(Dictionary<ResourceItem, bool> occupyDic)
        {
            List<ResourceItem> resourceItemList = occupyDic.Keys.ToList();
            ViewThread = new System.Threading.Thread(() =>
            {
                try
                {
                    foreach (ResourceItem item in resourceItemList)
                    {
                        BusyMessage = "正在处理,请稍候...";
                        IsBusy = true;
                        ResourceIndex resourceIndex = null;
                        if (item.SourceData is ResourceIndex)
                        {
                            resourceIndex = item.SourceData as ResourceIndex;
                            if (!DataAccess.Instance.IsOperationPassageLink(resourceIndex))
                            {
                                try
                                {
                                    if (ResourceBeUsed(item, occupyDic))
                                    {
                                        ShowDelFailedMsg(item);
                                        continue;
                                    }
                                    ResourceAccess.DeleteResource(resourceIndex, resourceIndex.Category);
                                }
                                catch (Exception ex)
                                {
                                    ShowDelFailedMsg(item);
                                    Logger.Log.Error(@"DeleteResources(List<ResourceItem> resourceItemList) 删除项 Error[{0}].", ex.Message);
                                }
                            }
                        }
                    }

                    UIDispatcher.Invoke(new Action(() =>
                    {
                        RefreshView();
                        IsBusy = false;
                        ChangePageEventArgs eArgs = new ChangePageEventArgs();
                        eArgs.ChangePageCmd = WhiteboardModel.ChangePageCmdType.FirstPage;
                        OnChangePage(eArgs);
                    }));
                    if (DelCompleted != null)
                    {
                        DelCompleted(this, new DelCompletedArgs());
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(@"DeleteResources(List<ResourceItem> resourceItemList) Error[{0}].", ex.Message);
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
            ViewThread.Start();
        }

        #endregion

        #region OnEvent

        /// <summary>
        /// Copies the handler into a local before checking it, so a handler removed at the same
        /// moment cannot cause a null invocation.
        /// </summary>
        private void OnStartReadTrack(StartReadTrackArgs e)
        {
            EventHandler<StartReadTrackArgs> handler = this.StartReadTrack;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Same local-copy pattern as the read-track raiser, for the KuDou event.
        /// </summary>
        private void OnStartKuDouGame(StartKuDouGameArgs e)
        {
            EventHandler<StartKuDouGameArgs> handler = this.StartKuDouGame;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Same local-copy pattern, for the media-retrieval event.
        /// </summary>
        private void OnStartMediaRetrieval(StartMediaRetrievalArgs e)
        {
            EventHandler<StartMediaRetrievalArgs> handler = this.StartMediaRetrieval;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region 过滤类型数据源
        /// <summary>
        /// Cache behind FilterSource. It is null until the first read creates the four-item list.
        /// </summary>
        private ObservableCollection<ResourceItemFilter> _filterSource;
        private ObservableCollection<ResourceItemSortMode> _sortConditionSource;

        #endregion
    }
}
