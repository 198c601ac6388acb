/*
 * Queues resource downloads in one lazily created instance and reports their progress, completion
 * and failure through events. Items enter through AddDownloadItem or AddDownloadItems. These
 * replace an existing entry with the same ResourceID and Category unless that entry has completed
 * and its file is still cached. TryDownload then starts an item only when none is in the
 * Downloading state. Downloading fetches a package or a file on a new thread, and
 * OnResourceProgress, called back with the Hashtable built by GetDownloadUserData, completes the
 * item at progress 100 and offers the next waiting item a start. Failures pass through
 * ProcessDownloadFailOrCancel, which logs, calls DownLoadError, deletes the cached copy, shows a
 * message box and checks whether all countable items are done before raising AllDownloadCompleted.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using NewResourceThumbnail.Event;
using System.Threading;
using System.IO;
using System.Collections;
using ComponentBox;
using Model;
using ResourceIO;
using WhiteboardModel;

namespace NewResourceThumbnail.Common
{
    internal sealed class DownloadManager : INotifyPropertyChanged
    {
        private const int MAXCOMPLICATINGDOWNLOADCOUNT = 1;
        /// <summary>
        /// Raised with empty args whenever _downloadList has an item added, removed or replaced.
        /// </summary>
        public event EventHandler DownloadListChanged;
        /// <summary>
        /// Raised from the worker thread once a package is returned or the downloaded file exists
        /// on disk.
        /// </summary>
        public event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;
        /// <summary>
        /// Raised when the number of completed items equals the list count minus Error and Cancel
        /// items; this is checked after every success and every failure.
        /// </summary>
        public event EventHandler<DownloadCompletedEventArgs> AllDownloadCompleted;
        /// <summary>
        /// Raised with the item as sender and a RoutedEventArgs whose source is DownloadState.Error
        /// or DownloadState.Cancel.
        /// </summary>
        public event RoutedEventHandler DownloadStateChanged;

        private readonly ObservableCollection<DownloadItem> _downloadList;
        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static DownloadManager _instance;
        /// <summary>
        /// Cleared at the start of each add call and set to true in ProcessDownloadFailOrCancel.
        /// </summary>
        private bool hasItemDownloadFail = false;

        /// <summary>
        /// Hooks CollectionChanged so that every add or remove is forwarded as DownloadListChanged
        /// and as a PropertyChanged named DownloadingList.
        /// </summary>
        private DownloadManager()
        {
            _downloadList = new ObservableCollection<DownloadItem>();
            _downloadList.CollectionChanged += new NotifyCollectionChangedEventHandler(DownloadListCollectionChanged);
        }

        /// <summary>
        /// Runs synchronously on whichever thread changed the list, so handlers of both
        /// notifications run on that thread too.
        /// </summary>
        private void DownloadListCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            EventArgExtensions.Raise(new EventArgs(), this, ref DownloadListChanged);
            OnPropertyChanged("DownloadingList");
        }

        /// <summary>
        /// The constructor is private, so this property is the only way to get a manager.
        /// </summary>
        public static DownloadManager Instance { get { return _instance ?? (_instance = new DownloadManager()); } }

        /// <summary>
        /// Wraps the live list on every call: readers see later changes but cannot add or remove
        /// items.
        /// </summary>
        public ReadOnlyCollection<DownloadItem> DownloadList { get { return new ReadOnlyCollection<DownloadItem>(_downloadList); } }

        /// <summary>
        /// Builds a fresh item for the same resource and copies the recorded server location and
        /// account. It then removes the old item and re-adds through AddDownloadItem. For NetDrive
        /// resources, RecordDownloadInfo there replaces the copied values with the current ones.
        /// </summary>
        public void ReDownload(DownloadItem item)
        {
            DownloadItem newItem = new DownloadItem(item.ResourceItem);
            newItem.DownloadServerLocation = item.DownloadServerLocation;
            newItem.DownloadUserAccount = item.DownloadUserAccount;
            DeleteDownload(item);
            this.AddDownloadItem(newItem);
        }

        /// <summary>
        /// 一次性批量添加
        /// </summary>
        /// <param name="items"></param>
        public void AddDownloadItems(List<DownloadItem> items)
        {
            // Cleared once for the whole batch; any failure processed afterwards sets it again.
            hasItemDownloadFail = false;
            foreach (var item in items)
            {
                ResourceIndex resIndex = item.ResourceItem.SourceData as ResourceIndex;
                // A single item whose SourceData is not a ResourceIndex ends the whole batch, so
                // later items are not added and TryDownload is never reached.
                if (resIndex == null) return;
                // A matching entry is only considered when the incoming item is not in Error
                // state; an Error item goes to the plain add branch beside any existing match. In
                // the replace branch, SingleOrDefault throws InvalidOperationException if two
                // entries match.
                if (this._downloadList.Count(downloadItem => downloadItem.ResourceID == item.ResourceID && downloadItem.Category == item.Category) > 0 && item.State != DownloadState.Error)
                {
                    //downloadItems中已存在相同的添加项
                    //如果状态下载完成，并且本地缓存资源存在，则不进行下载
                    if (this._downloadList.Count(downloadItem => downloadItem.ResourceID == item.ResourceID && downloadItem.Category == item.Category
                        && downloadItem.State == DownloadState.DownloadCompleted) > 0
                        && ResourceAccess.IsResourceDownloaded(resIndex.ID, resIndex.Category))
                    {
                        // A completed entry whose file is still cached is skipped; the items
                        // after it are still queued.
                        continue;
                    }
                    else
                    {
                        //如果状态不为下载完成或，资源项存在本地缓存资源中缺失，则将原在列表中的下载项删除，重
                        //新创建一个下载项对象添加到下载项列表中。
                        var downloadObj = _downloadList.Where(
                                                downloadObjItem => downloadObjItem.ResourceID == item.ResourceID
                                                    && downloadObjItem.Category == item.Category).
                                                    SingleOrDefault();
                        //删除
                        this.DeleteDownload(downloadObj);

                        //记录用户当前服务器信息
                        this.RecordDownloadInfo(item);

                        //添加到下载队列中
                        _downloadList.Add(item);
                    }
                }
                else
                {
                    //资源没有相同添加项，则直接下载
                    //记录用户当前服务器信息
                    this.RecordDownloadInfo(item);

                    //添加到下载队列中
                    _downloadList.Add(item);
                }
            }
           
            // The first waiting item starts only if nothing is downloading, and the rest wait for
            // TryDownload after each finish.
            this.TryDownload();
        }

        /// <summary>
        /// Applies the same duplicate rules as AddDownloadItems, but to one item, and offers that
        /// item itself to TryDownload(DownloadItem) rather than the first waiting one.
        /// </summary>
        public void AddDownloadItem(DownloadItem item)
        {
            hasItemDownloadFail = false;
            ResourceIndex resIndex = item.ResourceItem.SourceData as ResourceIndex;
            // Returns before anything is queued or started when SourceData is not a ResourceIndex.
            if (resIndex == null) return;
            if (this._downloadList.Count(downloadItem => downloadItem.ResourceID == item.ResourceID && downloadItem.Category == item.Category) > 0 && item.State != DownloadState.Error)
            {
                //downloadItems中已存在相同的添加项
                //如果状态下载完成，并且本地缓存资源存在，则不进行下载
                if (this._downloadList.Count(downloadItem => downloadItem.ResourceID == item.ResourceID && downloadItem.Category == item.Category 
                    && downloadItem.State == DownloadState.DownloadCompleted) > 0 
                    && ResourceAccess.IsResourceDownloaded(resIndex.ID, resIndex.Category))
                {
                    // A completed entry whose file is still cached makes this call a no-op:
                    // nothing is added and nothing is started.
                    return;
                }
                else
                {
                    //如果状态不为下载完成或，资源项存在本地缓存资源中缺失，则将原在列表中的下载项删除，重
                    //新创建一个下载项对象添加到下载项列表中。
                    var downloadObj = _downloadList.Where(
                                            downloadObjItem => downloadObjItem.ResourceID == item.ResourceID
                                                && downloadObjItem.Category == item.Category).
                                                SingleOrDefault();
                    //删除
                    this.DeleteDownload(downloadObj);
                    
                    //记录用户当前服务器信息
                    this.RecordDownloadInfo(item);

                    //添加到下载队列中
                    _downloadList.Add(item);
                }
            }
            else
            {
                //资源没有相同添加项，则直接下载
                //记录用户当前服务器信息
                this.RecordDownloadInfo(item);

                //添加到下载队列中
                _downloadList.Add(item);
            }

            // The item starts now only if nothing is Downloading; otherwise it waits until the
            // parameterless TryDownload picks it up after a finish.
            this.TryDownload(item);
        }
        /// <summary>
        /// 尝试开始下载
        /// </summary>
        private void TryDownload()
        {
            try
            {
                // Locks the list so that concurrent calls from callers and download threads check
                // and start one at a time.
                lock (_downloadList)
                {
                    // Nothing starts while any item is Downloading; otherwise the first
                    // WaitingForDownload item in list order starts. Example: states [Completed,
                    // Waiting A, Waiting B] start A and leave B for the next call.
                    if (_downloadList.Count(downloadItem => downloadItem.State == DownloadState.Downloading) < 1)
                    {
                        var waitingItems = _downloadList.Where(waitItem => waitItem.State == DownloadState.WaitingForDownload);
                        if (waitingItems != null && waitingItems.Count() > 0)
                        {
                            var waitingItem = waitingItems.First();
                            if (waitingItem != null)
                            {
                                this.Downloading(waitingItem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so completion and failure handlers that call
                // this keep running.
                Logger.Log.Error("TryDownload Error[{0}].", ex.Message);
            }
        }

        /// <summary>
        /// 尝试下载，添加完Item后调用。作用点击下载的次数为下载进度的判断
        /// </summary>
        /// <param name="Item">下载列表，该次点击下载所选择的资源列表</param>
        private void TryDownload(DownloadItem item)
        {
            try
            {
                if (item != null)
                {
                    item.Progress = 0;//也提前把进度条设为0，UI和实际进度保持统一
                    lock (_downloadList)
                    {
                        // Unlike the parameterless overload, this starts the given item whatever
                        // its state, as long as nothing is Downloading.
                        if (_downloadList.Count(downloadItem => downloadItem.State == DownloadState.Downloading) < 1)
                        {
                            this.Downloading(item);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log.Error("TryDownload Error[{0}].", e.Message);
            }
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        /// <param name="item"></param>
        private void Downloading(DownloadItem item)
        {
            // Runs on the caller's thread, inside TryDownload's lock, before any worker thread is
            // created.
            item.Downloading();
            // Every item in the list came through an add method that rejected a non-ResourceIndex
            // SourceData.
            ResourceIndex resIndex = item.ResourceItem.SourceData as ResourceIndex;
            switch (resIndex.ResourceType)
            {
                case ResourceType.Package://扩展包资源，下载文件包
                    // A package is fetched as a whole by GetResourcePackage; a null result counts
                    // as a failure.
                    ThreadStart extendsThreadStart = () =>
                    {
                        ResourcePackage resPackage = null;
                        try
                        {
                            // This Hashtable is handed back to OnResourceProgress as userData,
                            // which reads its ResourceCategory key to find the item.
                            Hashtable data = this.GetDownloadUserData(item);
                            resPackage = ResourceAccess.GetResourcePackage(resIndex, OnResourceProgress, false, data);
                            if (resPackage != null)
                            {
                                // DownloadCompleted and the all-done check run on this worker
                                // thread, not on the caller's thread.
                                EventArgExtensions.Raise(new DownloadCompletedEventArgs(item), this, ref DownloadCompleted);
                                this.AllDownloadResCompleted(item);
                            }
                            else
                            {
                                this.ProcessDownloadFailOrCancel(item, errorMsg: "resPackage is null");
                            }
                        }
                        catch (Exception ex)
                        {
                            this.ProcessDownloadFailOrCancel(item, ex);
                        }

                    };
                    // The thread is started and not kept, so Downloading returns at once.
                    new Thread(extendsThreadStart).Start();
                    break;
                default://普通资源，下载文件
                    ThreadStart threadStart = () =>
                    {
                        string localPath = string.Empty;
                        try
                        {
                            Hashtable data = this.GetDownloadUserData(item);
                            // GetResourceFile reports progress through OnResourceProgress; the
                            // path it returns is stored on resIndex even when it is empty.
                            localPath = ResourceAccess.GetResourceFile(resIndex.Category, resIndex.ID, "", OnResourceProgress, data, 100);
                            // Flash resources keep their existing Thumbnail; all other types get
                            // the address from GetRemotalThumbnailAddress.
                            if (resIndex.ResourceType != ResourceType.Flash)
                            {
                                resIndex.Thumbnail = ResourceAccess.GetRemotalThumbnailAddress(resIndex.ID, resIndex.Category, true, 120, 90);
                            }
                            resIndex.ResourceFile = localPath;
                            // Success is judged by the file existing on disk: an empty path or a
                            // missing file goes to the failure path.
                            if (!string.IsNullOrEmpty(localPath) && File.Exists(localPath))
                            {
                                EventArgExtensions.Raise(new DownloadCompletedEventArgs(item), this, ref DownloadCompleted);
                                this.AllDownloadResCompleted(item);
                            }
                            else
                            {
                                this.ProcessDownloadFailOrCancel(item, errorMsg: "resIndex is null");
                            }
                        }
                        catch (Exception ex)
                        {
                            this.ProcessDownloadFailOrCancel(item, ex);
                        }
                    };
                    Thread thread = new Thread(threadStart);
                    thread.Start();
                    break;
            }
        }

        /// <summary>
        ///  处理资源下载过程中出现的异常原因 
        ///  1.用户取消了下载
        ///  2.其他出错原因导致下载失败 
        /// </summary>
        /// <param name="item"></param>
        /// <param name="errorMsg"></param>
        private void ProcessDownloadFailOrCancel(DownloadItem item, Exception ex = null, string errorMsg = "")
        {
            try
            {
                // A cancelled item only has its cache deleted and Cancel announced. An item
                // already in Error is ignored, so a second report of the same failure does
                // nothing.
                if (item.State == DownloadState.Cancel)
                {
                    this.DeleteCancelItem(item);
                }
                else if (item.State != DownloadState.Error)
                {
                    string classidAndIDMsg = string.Empty;
                    ResourceIndex resIndex = item.ResourceItem.SourceData as ResourceIndex;
                    if (resIndex != null)
                    {
                        // The log line names the numeric category, the ID and the title when
                        // SourceData is a ResourceIndex.
                        classidAndIDMsg = string.Format("Category = {0},id={1},title={2}\r\n", ((int)resIndex.Category).ToString(), resIndex.ID, resIndex.Title);
                    }
                    if (ex != null)
                    {
                        Logger.Log.Error("\r\n下载异常\r\n{0}{1}\r\nError1[{2}]", classidAndIDMsg, ex.StackTrace, ex.Message);
                    }
                    else
                    {
                        Logger.Log.Error("\r\n下载异常\r\n{0}\r\nError2[{1}]", classidAndIDMsg, errorMsg);
                    }
                    // DownLoadError is called before TryDownload, so the failed item no longer
                    // blocks the start of the next waiting item.
                    hasItemDownloadFail = true;
                    item.DownLoadError();
                    this.TryDownload();
                    this.ShowErrorMessageBoxEx(item);
                    // Error and Cancel items are left out of AllDownloadResCompleted's total, so
                    // this call can raise AllDownloadCompleted once the remaining items are
                    // complete.
                    this.AllDownloadResCompleted(item);
                }
            }
            catch (Exception e)
            {
                // Catches everything so that an exception from logging or the message box cannot
                // escape the download thread.
                Logger.Log.Error("DownloadManager::ProcessDownloadFailOrCancel Error3[{0}]", e.Message);
            }
        }

        private void ShowErrorMessageBoxEx(DownloadItem item)
        {
            try
            {
                // The cache is deleted and Error is announced before the message box is shown.
                DeleteErrorItem(item);
                ResourceIndex resIndex = item.ResourceItem.SourceData as ResourceIndex;
                if (!string.IsNullOrEmpty(resIndex.Title))
                {
                    // The title is cut by ShortedStr(title, 26) and formatted into the
                    // downloadFail text; an empty result falls back to the downloadFail2 text.
                    string resName = StringHelper.ShortedStr(resIndex.Title, 26);
                    string tip = string.IsNullOrEmpty(resName) ? GlobalVariables.GetResourceByConfig("MessageBoxTip", "downloadFail2").ToString()
                        : string.Format(GlobalVariables.GetResourceByConfig("MessageBoxTip", "downloadFail").ToString(), resName);
                    // This can be called from a download worker thread, because
                    // ProcessDownloadFailOrCancel is called there.
                    MessageBoxEx.Show(tip);
                }
                else
                {
                    MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "downloadFail2").ToString());
                }

            }
            catch (Exception e)
            {
                Logger.Log.Error("DownloadManager::ShowErrorMessageBoxEx Error[{0}]", e.Message);
            }
        }
        /// <summary>
        /// 删除错误项
        /// </summary>
        /// <param name="item"></param>
        public void DeleteErrorItem(DownloadItem item)
        {
            try
            {
                ResourceIndex resIndex = item.ResourceItem.SourceData as ResourceIndex;
                // Deletes the resource's remote cache through ResourceAccess but leaves the item
                // in _downloadList.
                ResourceAccess.DeleteRemotalCache(resIndex.ID, resIndex.Category);
                if (DownloadStateChanged != null)
                {
                    // Listeners receive the item as sender and DownloadState.Error as the routed
                    // source.
                    DownloadStateChanged(item, new RoutedEventArgs(null, DownloadState.Error));
                }
            }
            catch (Exception e)
            {
                Logger.Log.Error("DownloadManager.DeleteErrorItem Error[{0}]", e.Message);
            }
        }
        /// <summary>
        /// 删除取消下载的项
        /// </summary>
        /// <param name="item"></param>
        public void DeleteCancelItem(DownloadItem item)
        {

            try
            {
                ResourceIndex resIndex = item.ResourceItem.SourceData as ResourceIndex;
                // Same as DeleteErrorItem, but announces DownloadState.Cancel; the item stays in
                // the list.
                ResourceAccess.DeleteRemotalCache(resIndex.ID, resIndex.Category);
                if (DownloadStateChanged != null)
                {
                    DownloadStateChanged(item, new RoutedEventArgs(null, DownloadState.Cancel));
                }
            }
            catch (Exception e)
            {
                Logger.Log.Error("DownloadManager.DeleteErrorItem Error[{0}]", e.Message);
            }
        }

        /// <summary>
        /// 根据资源唯一标识符和资源类型获取DownloadItem
        /// </summary>
        /// <param name="resID"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public DownloadItem GetDownloadItem(string resID, ResourceCategory category)
        {
            // Searches the read-only wrapper: returns null when no entry matches and throws
            // InvalidOperationException when more than one does.
            return this.DownloadList.
                Where(downloadItem => (downloadItem.ResourceID == resID && downloadItem.Category == category)).
                SingleOrDefault();
        }

        public List<FileItemInfo> PopDownloadFiles()
        {
            List<FileItemInfo> lstFileItemInfo = new List<FileItemInfo>();
            // Returns null, marking nothing, as soon as any entry is still waiting or downloading.
            // Otherwise it collects completed ResourceIndex entries not yet handed out and skips
            // Error entries with a warning.
            for (int i = 0; i < _downloadList.Count; i++)
            {
                var item = _downloadList[i];
                switch (item.State)
                {
                    case DownloadState.WaitingForDownload:
                    case DownloadState.Downloading:
                        return null;
                    case DownloadState.Error:
                        Logger.Log.Warning(string.Format("{0} 下载出错!\r\n", item.ResourceItem.Name));
                        continue;
                }
                if (item.State == DownloadState.DownloadCompleted && item.ResourceItem.SourceData is ResourceIndex && !item.IsCommitOpened)
                {
                    ResourceIndex resIndex = item.ResourceItem.SourceData as ResourceIndex;
                    FileItemInfo info = FileInfoHelper.FileConvert(resIndex);
                    lstFileItemInfo.Add(info);
                }
            }
            // All entries, including Error and Cancel ones, are then marked IsCommitOpened.
            // Example: [Completed A, Error B] returns A's info; an immediate second call returns
            // an empty list.
            for (int i = 0; i < _downloadList.Count; i++)
            {
                _downloadList[i].IsCommitOpened = true;
            }
            return lstFileItemInfo;
        }


        /// <summary>
        /// 资源下载完成
        /// </summary>
        /// <param name="downloadItem"></param>
        private void AllDownloadResCompleted(DownloadItem downloadItem)
        {
            // Example: 5 items, 1 Error and 4 Completed gives 4 == 4, which raises
            // AllDownloadCompleted; with only 3 Completed nothing is raised.
            var completelist = Instance.DownloadList.Where(item => item.State == DownloadState.DownloadCompleted).ToList();
            List<DownloadItem> errorlist = Instance.DownloadList.Where(item => item.State == DownloadState.Error || item.State == DownloadState.Cancel).ToList();
            int tCount;
            if (errorlist != null)
            {
                tCount = Instance.DownloadList.Count - errorlist.Count;
            }
            else
            {
                tCount = Instance.DownloadList.Count;
            }
            if (completelist.Count == tCount)
            {
                EventArgExtensions.Raise(new DownloadCompletedEventArgs(downloadItem), this, ref AllDownloadCompleted);
            }
        }
        /// <summary>
        /// 记录下载的资源来自哪台服务器
        /// </summary>
        /// <param name="item">下载资源</param>
        private void RecordDownloadInfo(DownloadItem item)
        {
            // Only NetDrive resources record the current server location and user account, which
            // GetDownloadUserData later sends; other categories leave both fields untouched.
            if ((item.ResourceItem.SourceData as ResourceIndex).Category == ResourceCategory.NetDrive)
            {
                item.DownloadServerLocation = NetDriveResourceProxy.CurrentServerLocation.Clone().ToString();
                item.DownloadUserAccount = GlobalVariables.Instance.UserAccount.Clone().ToString();
            }
        }

        private Hashtable GetDownloadUserData(DownloadItem item)
        {
            // Every download carries its ResourceCategory. NetDrive items also carry the server,
            // user name, a getresourceurl query and the ResourceIndex. Example: location L and ID
            // 7 give L?method=getresourceurl&resid=7&type=file.
            Hashtable data = new Hashtable();
            ResourceIndex resIndex = item.ResourceItem.SourceData as ResourceIndex;
            data.Add("ResourceCategory", resIndex.Category);
            if (item.Category == ResourceCategory.NetDrive)
            {
                data.Add("ResourceServerLocation", item.DownloadServerLocation);
                data.Add("UserName", item.DownloadUserAccount);
                string getFileDownloadUrlInterfaceUrl = string.Format("{0}?method=getresourceurl&resid={1}&type={2}", item.DownloadServerLocation, item.ResourceID, "file");
                data.Add("GetFileDownloadUrlInterfaceUrl", getFileDownloadUrlInterfaceUrl);
                data.Add("ResourceIndex", resIndex);
            }
            return data;
        }

        /// <summary>
        /// 更新下载项进度
        /// </summary>
        /// <param name="id"></param>
        /// <param name="action"></param>
        /// <param name="progress"></param>
        /// <param name="status"></param>
        /// <param name="userData"></param>
        private void OnResourceProgress(string id, int action, int progress, int status, object userData)
        {
            // userData is the Hashtable from GetDownloadUserData; its "ResourceCategory" names the item.
            var category = (ResourceCategory)((Hashtable)userData)["ResourceCategory"];
            // Finds the item by the callback's ID plus the category from userData; reports for
            // items no longer in the list, such as removed or cancelled ones, are ignored.
            var downloadItem = _downloadList.Where(item => item.ResourceID == id && item.Category == category).SingleOrDefault();
            if (downloadItem == null)
            {
                return;
            }
            if (status == 0)//下载失败
            {
                this.ProcessDownloadFailOrCancel(downloadItem);
                return;
            }

            if (status == 3)//下载取消
            {
                // A cancel report changes no item here and only offers the next waiting item a
                // start.
                this.TryDownload();
                return;
            }
            //获取资源完成
            if (progress == 100)
            {
                // At 100, an item is completed only from Downloading or WaitingForDownload, and
                // the next waiting item is offered a start; repeated 100 reports change nothing.
                if (downloadItem.State == DownloadState.Downloading || downloadItem.State == DownloadState.WaitingForDownload)
                {
                    downloadItem.DownloadCompleted();
                    TryDownload();
                }
            }
            if (downloadItem != null)
            {
                // Dispatcher.CurrentDispatcher belongs to the thread running this callback, so the
                // Progress assignment runs on that same thread.
                Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                {
                    downloadItem.Progress = progress;
                }));
            }
        }
        /// <summary>
        /// 取消下载
        /// </summary>
        /// <param name="downloadItem"></param>
        public void CancelDownload(DownloadItem downloadItem)
        {
            // The cancel request runs on its own thread, so the item is marked, announced, removed
            // and the next one offered a start without waiting for the request.
            new Thread(() =>
            {
                try
                {
                    ResourceAccess.CancelDownloadFile(downloadItem.ResourceID, downloadItem.Category);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("取消下载异常！Error[{0}]", ex.ToString());
                }
            }).Start();
            // Cancel is set first, so when the still-running worker hits its catch,
            // ProcessDownloadFailOrCancel takes the DeleteCancelItem path instead of the error
            // path.
            downloadItem.State = DownloadState.Cancel;
            if (DownloadStateChanged != null)
            {
                DownloadStateChanged(downloadItem, new RoutedEventArgs(null, DownloadState.Cancel));
            }
            DeleteDownload(downloadItem);
            TryDownload();
        }
        /// <summary>
        /// 删除下载项
        /// </summary>
        /// <param name="downloadItem"></param>
        public void DeleteDownload(DownloadItem downloadItem)
        {
            // Removing null or an item not in the list does nothing; this does not stop a download
            // that is already running.
            _downloadList.Remove(downloadItem);
        }


        /// <summary>
        /// 属性值改变时触发属性更改事件。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 在将触发 PropertyChanged 事件的派生类中提供该事件的引发方法。
        /// </summary>
        /// <param name="properName"></param>
        private void OnPropertyChanged(string properName)
        {
            // Handlers run on the thread that changed the list, because this is called from the
            // CollectionChanged handler.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(properName));
        }
    }
}
