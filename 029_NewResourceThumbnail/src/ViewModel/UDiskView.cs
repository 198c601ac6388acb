/*
 * Browses folders and card packages on a removable drive and lists only files whose extensions
 * match a pattern chosen by the owning application. Navigation goes through HistoryDirManager:
 * ShowDir and ShowCardPackage push an entry unless they are replaying history. BackDir, ForwardDir
 * and Refresh replay entries through ShowHistory or ShowDir with isShowHistory set. A
 * FileSystemWatcher follows the current folder, is turned off while a card package is shown, and
 * refreshes the listing after a create, delete or rename. Listing work runs through
 * UIDispatcher.Invoke, so watcher threads can trigger it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using ComponentBox;
using IconUtil;
using Logger;
using Model;
using ResourceIO;
using WhiteboardModel;

namespace NewResourceThumbnail.ViewModel
{
    /// <summary>
    /// 构造 U盘资源的数据集
    /// </summary>
    internal sealed class UDiskView : ResourceViewBase
    {
        /// <summary>
        /// Created without a path; SetFileSystemWatch points it at the current history folder
        /// before events are enabled.
        /// </summary>
        private FileSystemWatcher _fsWatcher;

        private ObservableCollection<ResourceItemFilter> _filterSource;

        /// <summary>
        /// Stays null if the owner is neither AssistantApp nor Whiteboard, and is passed unchanged
        /// to LocalDriveResourceProxy.
        /// </summary>
        private readonly Regex _acceptableFile;

        public UDiskView()
        {
            if (WhiteboardModel.GlobalVariables._resExlporerOwner == EnumApplicationId.AssistantApp)
            {
                // Matches one leading character followed by one of the listed extensions, ignoring
                // case; IgnorePatternWhitespace drops the line breaks and spaces, so the
                // alternatives can span lines. This owner also accepts zip, rar and page.
                this._acceptableFile = new Regex(@"^.(jpg|jpeg|bmp|png|gif
                                            |doc|docx|xls|xlsx|ppt|pptx|pps|ppsx
                                            |txt|rtf|pdf|chm
                                            |mp3|wma|wav
                                            |asf|avi|rmvb|mp4|mpeg|wmv|3gp|mpg|flv
                                            |swf
                                            |html|htm|mht
                                            |zip|rar
                                            |page|card
                                        )$", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
            }
            else if (WhiteboardModel.GlobalVariables._resExlporerOwner == EnumApplicationId.Whiteboard)
            {
                // Same list as the AssistantApp pattern without zip, rar and page, and with scard
                // added.
                this._acceptableFile = new Regex(@"^.(jpg|jpeg|bmp|png|gif
                                            |doc|docx|xls|xlsx|ppt|pptx|pps|ppsx
                                            |txt|rtf|pdf|chm
                                            |mp3|wma|wav
                                            |asf|avi|rmvb|mp4|mpeg|wmv|3gp|mpg|flv
                                            |swf
                                            |html|htm|mht
                                            |scard|card
                                        )$", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
            }

            this.ResourceItems = new ObservableCollection<ResourceItem>();
            this.Filter = ResourceItemFilter.All;
            this.InitFileSystemWatcher();
        }

        #region 属性

        public override bool CanFilter
        {
            get
            {
                return true;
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

        #region 私有方法

        // 文件监视器
        private void InitFileSystemWatcher()
        {
            // FileSystemWatcher raises these events on thread-pool threads; Refresh reaches the UI
            // only through ShowDir's dispatcher call.
            this._fsWatcher = new FileSystemWatcher();
            this._fsWatcher.Deleted += this.FileSystemWatcherDeleted;
            this._fsWatcher.Created += this.FileSystemWatcherCreated;
            this._fsWatcher.Renamed += this.FileSystemWatcherRenamed;
        }

        private void FileSystemWatcherRenamed(object sender, RenamedEventArgs e)
        {
            // Every watcher event reloads the whole current folder rather than patching a single
            // item.
            this.Refresh();
        }

        private void FileSystemWatcherCreated(object sender, FileSystemEventArgs e)
        {
            this.Refresh();
        }
        private void FileSystemWatcherDeleted(object sender, FileSystemEventArgs e)
        {
            this.Refresh();
        }
        #endregion

        #region 保护方法

        /// <summary>
        /// A package is not a folder on disk, so the watcher is stopped first, or changes in the
        /// last folder would trigger a Refresh that replaces the package's cards.
        /// </summary>
        protected override void ShowCardPackage(ResourcePackage resPackage, bool isShowHistory = false)
        {
            if (resPackage == null)
            {
                return;
            }

            //停用FileSystemWatcher
            this.SetFileSystemWatch(false);

            this.UIDispatcher.Invoke(new Action(() =>
                {
                    //将卡包资源加入本地历史记录
                    if (!isShowHistory)
                    {
                        // The entry records the current PageIndex before it is reset to 0 below,
                        // so BackDir can return to that page.
                        var item = new HistoryDirItem(resPackage.IndexInfo.Title, resPackage, DirType.CardPackage, this.PageIndex);
                        this.HistoryDirManager.PushDir(item);
                    }

                    var resourceItems = new ObservableCollection<ResourceItem>();
                    foreach (ResourceObject ri in resPackage.Resources)
                    {
                        resourceItems.Add(new ResourceItem(ri));
                    }

                    this.ResourceItems = resourceItems;
                    // CurrentPath is recomputed from the history entry just pushed or replayed, so
                    // it must follow the PushDir call.
                    this.CurrentPath = this.AdjustDir(this.HistoryDirManager.CurrentShowDir);
                    this.PageIndex = 0;
                }));
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 显示U盘指定文件夹下的卡片和文件节点
        /// </summary>
        /// <param name="dir">U盘指定文件夹</param>
        /// <param name="isShowHistory">是否展示历史</param>
        public void ShowDir(DirectoryInfo dir, bool isShowHistory = false)
        {
            // When the folder no longer exists (for example, the drive was removed), the user sees
            // a message and the listing and history stay as they are.
            if (!Directory.Exists(dir.FullName))
            {
                MessageBoxEx.Show(WhiteboardModel.GlobalVariables.GetResourceByConfig("MessageBoxTip", "pathNotExist1").ToString());
                return;
            }

            //记历史到dirList和root
            if (!isShowHistory)
            {
                // A folder with no parent is a drive root, and opening it starts a new history.
                if (dir.Parent == null)
                {
                    this.HistoryDirManager.ClearHistory();
                }
                this.HistoryDirManager.PushDir(new HistoryDirItem(dir.Name, dir, DirType.LocalDir, this.PageIndex));
            }

            //启用FileSystemWatcher
            bool enable = true;
            // Runs after PushDir, because SetFileSystemWatch reads the folder from
            // HistoryDirManager.CurrentDir; if called earlier it would still watch the previous
            // folder.
            this.SetFileSystemWatch(enable);

            ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();

            this.UIDispatcher.Invoke(new Action(() =>
            {
                this.ResourceItems.Clear();
                this.CurrentPath = this.HistoryDirManager.CurrentShowDir;

                // The second argument is false and _acceptableFile decides which files are listed;
                // each entry becomes a ResourceItem wrapping its FileSystemInfo.
                List<FileSystemInfo> fileSysInfos = LocalDriveResourceProxy.GetFileSystemInfos(dir, false, this._acceptableFile);
                foreach (FileSystemInfo f in fileSysInfos)
                {
                    resourceItems.Add(new ResourceItem(f));
                }
                this.ResourceItems = resourceItems;

                this.IsBusy = false;
            }));
        }

        /// <summary>
        /// With isShowHistory true, ShowDir reloads the current folder without pushing another
        /// history entry; it does nothing when the current entry is a card package.
        /// </summary>
        public void Refresh()
        {
            if (this.HistoryDirManager.CurrentDir != null)
            {
                DirectoryInfo dir = this.HistoryDirManager.CurrentDir.RealDir as DirectoryInfo;
                if (dir != null)
                {
                    bool isShowHistory = true;
                    this.ShowDir(dir, isShowHistory);
                }
            }
        }

        /// <summary>
        /// Enabling needs a current history entry that is a folder; otherwise the watcher keeps its
        /// old state. Disabling always stops events.
        /// </summary>
        public void SetFileSystemWatch(bool enable)
        {
            if (enable)
            {
                if (this.HistoryDirManager.CurrentDir != null)
                {
                    var dir = this.HistoryDirManager.CurrentDir.RealDir as DirectoryInfo;
                    if (dir != null)
                    {
                        this._fsWatcher.Path = dir.FullName;
                        if (!this._fsWatcher.EnableRaisingEvents)
                        {
                            this._fsWatcher.EnableRaisingEvents = true;
                        }
                    }
                }
            }
            else
            {
                this._fsWatcher.EnableRaisingEvents = false;
            }
        }

        #endregion

        #region 外部公共接口

        /// <summary>
        /// 打开资源项
        /// </summary>
        /// <param name="item"></param>
        public override void OpenItem(ResourceItem item)
        {
            // Cards inside a package are ResourceObject items and open directly; all other items
            // wrap a FileSystemInfo from a folder listing.
            if (item.SourceData.GetType() == typeof(ResourceObject))
            {
                var eventArgs = new ResourceItemsSelectedEventArgs(new List<ResourceItem> { item }, FileSource.LocalDrive);
                this.OnResourceItemsSelected(eventArgs);
            }
            else
            {
                var fileSystemInfo = (FileSystemInfo)item.SourceData;
                //显示文件夹类型
                if (fileSystemInfo.Attributes.HasFlag(FileAttributes.Directory))
                {
                    this.ShowDir((DirectoryInfo)fileSystemInfo);
                    // ShowDir has already pushed history with the old page index, so the new
                    // folder can start at page 0.
                    this.PageIndex = 0;
                }
                //显示卡包类型
                else if (ItemIconHelper.GetIconType(item.Extension) == IconType.Package)
                {
                    ResourcePackage resPackage = null;
                    try
                    {
                        //如果文件不存在，则会有异常*** Attempt to mount not exist file ***
                        resPackage = ResourceAccess.GetResourcePackage(fileSystemInfo.FullName, false);
                    }
                    catch (Exception e)
                    {
                        Log.Error("UDiskView::OpenItem Error[{0}],展示卡包中的卡片失败，可能是资源挂接异常。取消挂接重新Mount", e.Message);
                        //取消挂接 然后重新挂接
                        ResourceAccess.UnmountFile(fileSystemInfo.FullName);
                        // The second attempt is outside the try, so a failure there propagates to
                        // the caller.
                        resPackage = ResourceAccess.GetResourcePackage(fileSystemInfo.FullName, false);
                    }

                    // A null result also gets one unmount and remount attempt; if it is still
                    // null, ShowCardPackage returns without changing the view.
                    if (resPackage == null)
                    {
                        //取消挂接 然后重新挂接
                        ResourceAccess.UnmountFile(fileSystemInfo.FullName);
                        resPackage = ResourceAccess.GetResourcePackage(fileSystemInfo.FullName, false);

                    }
                    this.ShowCardPackage(resPackage);
                }
                //其他类型 触发显示
                else
                {
                    var eventArgs2 = new ResourceItemsSelectedEventArgs(new List<ResourceItem> { item }, FileSource.LocalDrive);
                    this.OnResourceItemsSelected(eventArgs2);
                }
            }
        }

        public override void BackDir()
        {
            // The page index is read before Previous() moves the cursor, and applied after
            // ShowHistory, which may have reset it to 0; this returns the user to the page they
            // left.
            int pageIndxe = this.HistoryDirManager.CurrentDir.PageIndex;
            var item = this.HistoryDirManager.Previous();
            this.ShowHistory(item);
            this.PageIndex = pageIndxe;
        }

        public override bool CanBackDir()
        {
            return (this.HistoryDirManager.PreviousDir != null);
        }

        public override void ForwardDir()
        {
            var item = this.HistoryDirManager.Next();
            // Unlike BackDir, forward navigation keeps whatever page index ShowHistory leaves.
            this.ShowHistory(item);
        }

        public override bool CanForwardDir()
        {
            return (this.HistoryDirManager.NextDir != null);
        }

        private void ShowHistory(HistoryDirItem item)
        {
            if (item.DirType == DirType.CardPackage)
            {
                bool isShowHistory = true;
                this.ShowCardPackage((ResourcePackage)item.RealDir, isShowHistory);
            }
            else if (item.DirType == DirType.LocalDir)
            {
                bool isShowHistory = true;
                this.ShowDir((DirectoryInfo)item.RealDir, isShowHistory);
            }
            else
            {
                // Only folder and card-package entries can be replayed; any other type throws to
                // the caller.
                throw new InvalidDataException("UDiskView未知的历史路径类型" + item.DirType);
            }
        }

        public override void Dispose()
        {
            // Clears the items and the navigation history; the watcher's state is not changed
            // here.
            this.ResourceItems.Clear();
            this.HistoryDirManager.ClearHistory();
        }

        #endregion
    }
}
