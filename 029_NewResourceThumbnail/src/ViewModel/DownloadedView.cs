/*
 * Lists downloaded remote resources and lets the user open them or step into packages. RefreshView
 * clears the navigation history down to one root entry and runs five downloaded-resource queries
 * on a background thread. It turns the results into items and assigns them on the UI thread.
 * OpenItem passes a downloaded file on through the selection events, expands a package in place
 * under a new history entry, or queues a download. BackDir pops the history and, for the root
 * entry, reloads through RefreshView, restoring the page that was left.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Model;
using ResourceIO;
using System.IO;
using DirectoryStructure = Model.DirectoryStructure;
using WhiteboardModel;
using NewResourceThumbnail.Common;
using UserTrackService;
using ComponentBox;
using System.Threading;

namespace NewResourceThumbnail.ViewModel
{
	/// <summary>
	/// 已下载资源视图
	/// </summary>
    internal sealed class DownLoadedView : ResourceViewBase
    {

		#region 构造函数
		public DownLoadedView()
		{
            // ResourceItems is set before Init starts RefreshView, so the view shows an empty
            // collection until the background load replaces it.
            ResourceItems = new ObservableCollection<ResourceItem>();
			Init();
		}

		private void Init()
		{

			this.CanFilterByPinYin = false;
			this.CanFilter = true;
			this.CanSort = true;
            this.ShowCureentPath = false;
            this.RefreshView();
		}
		#endregion


		private ObservableCollection<ResourceItemFilter> _filterSource;


		private ObservableCollection<ResourceItemSortMode> _sortConditionSource;

       

        public override bool CanFilter
        {
            get
            {
                return false;
            }
        }


        #region 资源排序规则
        public override bool CanSort
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// The downloaded list covers three usages: TeachMaterial, Courseware and CardPackage.
        /// </summary>
        private Model.ResourceQueryParams GetQueryParas()
        {
            var queryParam = new Model.ResourceQueryParams();
            List<ResourceUsage> resourceUsages = new List<ResourceUsage>();
            resourceUsages.Add(ResourceUsage.TeachMaterial);
            resourceUsages.Add(ResourceUsage.Courseware);
            resourceUsages.Add(ResourceUsage.CardPackage);
            queryParam.Usages = resourceUsages;
            return queryParam;
        }
		#endregion

        /// <summary>
        ///初始加载视图资源
        /// </summary>
        public void RefreshView(int pageIndex=1,int pageSize=15)
        {
            this.ShowCureentPath = false;
            this.HistoryDirManager.ClearHistory();
            // The history is emptied and one root entry is pushed, with an empty title, no source
            // and the current PageIndex, so the worker can restore that page.
            HistoryDirItem curItem = new HistoryDirItem( string.Empty, null, DirType.RootDir, this.PageIndex);
            this.HistoryDirManager.PushDir(curItem);
            ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
            ResourceQueryParams paras = GetQueryParas();
            int totalCount = 0;
            // IsBusy stays true until the worker has handed the new items to the UI thread.
            this.IsBusy = true;
            
            Thread th = new Thread(() =>
            {
                // Five queries of the cloud store's downloads (which take in the network disk's),
                // one per kind, each starting at -1 with a limit of 15. Results are appended in
                // this order: video, picture, courseware, animation, audio.
                List<ResourceIndex> lstIndex = ResourceAccess.GetDownloadedResource(ResourceCategory.Remote, ByType(paras, ResourceType.Video),
                        ref totalCount, -1, 15);
                List<ResourceIndex> lstIndex2 = ResourceAccess.GetDownloadedResource(ResourceCategory.Remote, ByType(paras, ResourceType.Image),
                        ref totalCount, -1, 15);
                List<ResourceIndex> lstIndex3 = ResourceAccess.GetDownloadedResource(ResourceCategory.Remote, ByType(paras, ResourceType.Pages, ResourceType.EBookRes, ResourceType.Rec_CourseWare),
                        ref totalCount, -1, 15);
                List<ResourceIndex> lstIndex4 = ResourceAccess.GetDownloadedResource(ResourceCategory.Remote, ByType(paras, ResourceType.Flash),
                     ref totalCount, -1, 15);
                List<ResourceIndex> lstIndex5 = ResourceAccess.GetDownloadedResource(ResourceCategory.Remote, ByType(paras, ResourceType.Audio),
                     ref totalCount, -1, 15);
                // Items are built on the worker thread into a local collection that is not yet
                // bound; each PushResources call checks the download state of every index again.
                PushResources(lstIndex, ref resourceItems);
                PushResources(lstIndex2, ref resourceItems);
                PushResources(lstIndex3, ref resourceItems);
                PushResources(lstIndex4, ref resourceItems);
                PushResources(lstIndex5, ref resourceItems);

                // Invoke blocks the worker until these assignments run on the UI thread; PageIndex
                // is read from the current history entry, which is normally the root pushed above.
                UIDispatcher.Invoke(new Action(() =>
                    {
                        this.RemotePager = false;
                        this.PageIndex = this.HistoryDirManager.CurrentDir.PageIndex;
                        this.ResourceItems = resourceItems;

                    }));
                // Cleared on the worker thread, only after the UI update has finished.
                this.IsBusy = false;
            });
            th.Start();

        }

        /// <summary>
        /// Narrows the shared parameters to the given kinds; the kinds are those ResourceTypeMap
        /// gives the gateway's Media_Video, Media_Image, CourseWare, Media_Animaton, Media_Audio.
        /// </summary>
        private static ResourceQueryParams ByType(ResourceQueryParams paras, params ResourceType[] types)
        {
            // The same object is changed and returned, so the five queries in RefreshView share
            // one parameter set. Each call replaces the type list just before its query runs, and
            // the last types set remain on it.
            paras.ResourceType = new List<ResourceType>(types);
            return paras;
        }

        /// <summary>
        /// A null list adds nothing, as for an empty one. Null entries are logged and skipped, and
        /// only indexes still reported as downloaded become items.
        /// </summary>
        private void PushResources(List<ResourceIndex> lstIndex,ref ObservableCollection<ResourceItem> resourceItems)
        {
            if (lstIndex == null)
            {
                return;
            }

            foreach (var indexInfo in lstIndex)
            {
                if (indexInfo == null)
                {
                    Logger.Log.Error("DisplayUnitContent item 值为NULL！");
                    continue;
                }
                if (ResourceAccess.IsResourceDownloaded(indexInfo.ID, indexInfo.Category))
                {
                    ResourceItem item = new ResourceItem(indexInfo);
                    resourceItems.Add(item);
                }

            }
        }

        /// <summary>
        /// Handles ResourceIndex source data from the downloaded list and ResourceObject source
        /// data from an expanded package; other source data is ignored. In the ResourceIndex
        /// branch, UnSelectedResourceItem is raised once on every path, either on the empty-file
        /// path or at the end.
        /// </summary>
        public override void OpenItem(ResourceItem item)
        {
            if (item.SourceData is Model.ResourceIndex)
            {
                Model.ResourceIndex indexInfo = item.SourceData as Model.ResourceIndex;
                if (ResourceAccess.IsResourceDownloaded(indexInfo.ID, indexInfo.Category))
                {
                    // The local path comes from ResourceAccess; an empty path or a missing file
                    // shows the open-failed message formatted with the title.
                    string openPath = ResourceAccess.GetResourceFile(indexInfo.Category, indexInfo.ID, string.Empty, null, null, 100);
                    if (!string.IsNullOrEmpty(openPath) && File.Exists(openPath))
                    {
                        FileInfo fileInfo = new FileInfo(openPath);
                        // A zero-length file counts as a failed open: the message is shown, the
                        // item is unselected and the method returns before the common unselect
                        // below.
                        if (fileInfo.Length <= 0)
                        {
                            MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());
                            var args = new UnSelectedResourceItemEventArgs(item);
                            this.OnUnSelectedResourceItem(args);
                            return;
                        }

                        // A package is not passed on as a file; its contents replace the list
                        // instead.
                        if (indexInfo.ResourceType == ResourceType.Package) //卡片包
                        {
                            ExpandCardPackage(indexInfo);
                        }
                        else
                        {
                            // The resolved path is stored on the item before the event, so
                            // handlers receive the local file.
                            item.FilePath = openPath;
                            var args = new ResourceItemsSelectedEventArgs(new List<ResourceItem>() { item }, FileSource.SourcePath);
                            this.OnResourceItemsSelected(args);
                        }
                    }
                    else
                    {
                        MessageBoxEx.Show(string.Format(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString(), indexInfo.Title));
                    }

                }
                else
                {
                    // An item that is not downloaded yet is queued with DownloadManager, and
                    // nothing is opened now.
                    DownloadManager.Instance.AddDownloadItem(new DownloadItem(item));

                }
                var argsclose = new UnSelectedResourceItemEventArgs(item);
                this.OnUnSelectedResourceItem(argsclose);
                return;
            }
            if (item.SourceData is ResourceObject)
            {
                // Package members are raised as selected and then unselected straight away, with
                // no download check.
                var args = new ResourceItemsSelectedEventArgs(new List<ResourceItem>() { item }, FileSource.SourcePath);
                this.OnResourceItemsSelected(args);
                var argsclose = new UnSelectedResourceItemEventArgs(item);
                this.OnUnSelectedResourceItem(argsclose);
            }
        }


        /// <summary>
        /// 从本地加载卡片包资源
        /// </summary>
        /// <param name="indexInfo"></param>
        private void ExpandCardPackage(Model.ResourceIndex indexInfo)
        {
            // Path display and paging mode are switched before loading, so they change even when
            // the package cannot be read.
            ShowCureentPath = true;
            RemotePager = false;
            ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
            //加载本地卡片包资源
            ResourcePackage package = ResourceAccess.GetResourcePackage(indexInfo, null, true, null);

            if (package != null)
            {
                foreach (Model.ResourceObject obj in package.Resources)
                {
                    ResourceItem result = new ResourceItem(obj);
                    resourceItems.Add(result);
                }

                // The entry records the title, the source index and the page being left, so
                // BackDir can return to that page.
                HistoryDirItem curItem = new HistoryDirItem(indexInfo.Title, indexInfo, DirType.LocalDir, this.PageIndex);
                this.HistoryDirManager.PushDir(curItem);
                this.RefleshCurrentPath();

                // Unlike RefreshView, this runs on the calling thread and replaces the items at
                // once.
                this.ResourceItems = resourceItems;
                return;
            }
            MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());
        }

        #region 目录跳转

        public override void BackDir()
        {
            // The page stored with the entry being left is read before Previous changes the
            // current entry.
            int lastPageIndex = this.HistoryDirManager.CurrentDir.PageIndex;
            HistoryDirItem dirItem = this.HistoryDirManager.Previous();
            // Applied before ShowDirectory, so the root entry that RefreshView pushes stores it
            // and its worker restores it once loading completes.
            this.PageIndex = lastPageIndex;
            this.ShowDirectory(dirItem);

            this.RefleshCurrentPath();
        }

        private void RefleshCurrentPath()
        {

            // Below the root, the path shows the history's CurrentShowDir; at the root it shows
            // the fixed title.
            if (this.HistoryDirManager.PreviousDir != null)
            {
                this.CurrentPath = this.HistoryDirManager.CurrentShowDir;
            }
            else
            {
                this.CurrentPath = "已下载资源";
            }

        }

        private void ShowDirectory(HistoryDirItem dirItem)
        {
            ObservableCollection<ResourceItem> resourcePackage = new ObservableCollection<ResourceItem>();
            // Only the root entry triggers a reload; for the other entry kinds, the displayed
            // items stay as they are.
            switch (dirItem.DirType)
            {
                case DirType.LocalDir:
                    break;
                case DirType.CardPackage:
                    break;
                case DirType.BookDir:
                    break;
                case DirType.UnitDir:
                    break;
                case DirType.RootDir:
                    this.RefreshView();
                    break;
            }
        }


        #endregion

        public override void Dispose()
        {
        }
    }
}
