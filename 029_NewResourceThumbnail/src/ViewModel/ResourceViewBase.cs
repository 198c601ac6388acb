/*
 * Abstract view model behind a resource browser panel. It holds the shown ResourceItems, keeps
 * FilterItems as a list copy of them, and exposes bindable state for filter, sort, paging, busy
 * indicator and current path. Replacing or changing ResourceItems refreshes the count and that
 * copy. HandleFilter and HandleSort build a predicate and sort descriptions for a collection view,
 * and CanChangeSelectionMode gates the multi-select modes by what items are present. Deletion runs
 * on a worker thread, checks whether each resource is in use, clears its caches and then asks the
 * subclass to redisplay, while subclasses load data on ViewThread and marshal results through
 * UIDispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ComponentBox;
using Model;
using ResourceIO;
using WhiteboardModel;

namespace NewResourceThumbnail.ViewModel
{
    /// <summary>
    ///     ResourceViewBase
    /// </summary>
    internal abstract class ResourceViewBase : NotifyPropertyChangedObject, IDisposable
    {
        #region Events

        /// <summary>
        /// Raised through OnResourceItemsSelected; derived views such as VirtualLabView raise it
        /// from OpenItem with the chosen item.
        /// </summary>
        public event EventHandler<ResourceItemsSelectedEventArgs> ResourceItemsSelected;

        public event EventHandler<UnSelectedResourceItemEventArgs> UnSelectedResourceItem;

        public event EventHandler CurrentPathChanged;

        public event EventHandler OnSortDesRefresh;

        /// <summary>
        /// A public delegate field rather than an event; DeleteResources invokes it from its worker
        /// thread after each run, on success and on failure alike.
        /// </summary>
        public EventHandler<DelCompletedArgs> DelCompleted;

        #endregion

        #region Fields

        /// <summary>
        /// The setter rejects null, so this field is never null.
        /// </summary>
        private ObservableCollection<ResourceItem> _resourceItems = new ObservableCollection<ResourceItem>();
        /// <summary>
        /// Holds a boxed ResourceItemFilter here, but derived views may store other objects, such
        /// as a "phase|subject" string.
        /// </summary>
        private object _filter = ResourceItemFilter.All;
        /// <summary>
        /// The background loader of the view; replace it only through ViewThread so the previous
        /// one is aborted first.
        /// </summary>
        private Thread _viewThread;
        private bool _showCureentPath = true;
        private List<ResourceItem> _filterItems = new List<ResourceItem>();
        private ViewContentType _contentType = ViewContentType.AllResouces;
        private HistoryDirManager _historyDirManager;
        private SubViewCacheManager _subViewCacheManager;
        private ObservableCollection<ResourceItemFilter> _filterSource;
        private List<ResourceItemSortMode> _sortConditionSource;
        private ResourceItemSortMode _sortMode;
        private string _currentPath;
        private bool _canFilterByPinYin;
        private bool _canSort;
        private bool _canFilter;
        private bool _remotePager;
        private int _pageIndex;
        private int _resourceItemsCount;
        private bool _isBusy;
        private string _busyMessage;
        private bool _canManageResource;
        #endregion

        protected ResourceViewBase()
        {
        }

        #region Properties

        /// <summary>
        /// Assigning a new thread, or null, first aborts the one held now, so only the latest
        /// loader keeps running.
        /// </summary>
        protected Thread ViewThread
        {
            get { return _viewThread; }
            set
            {
                AbortThread();
                _viewThread = value;
            }
        }

        public ViewContentType ContentType
        {
            get { return _contentType; }
            set
            {
                _contentType = value;
                NotifyPropertyChanged("ContentType");
            }
        }

        /// <summary>
        /// Always the application's dispatcher; worker threads must marshal UI-bound changes
        /// through it.
        /// </summary>
        protected Dispatcher UIDispatcher
        {
            get { return Application.Current.Dispatcher; }
        }

        /// <summary>
        /// Created on first access, one per view instance.
        /// </summary>
        protected HistoryDirManager HistoryDirManager
        {
            get { return _historyDirManager ?? (_historyDirManager = new HistoryDirManager()); }
        }

        public SubViewCacheManager SubViewCacheManager
        {
            get { return _subViewCacheManager ?? (_subViewCacheManager = new SubViewCacheManager()); }
        }

        public ObservableCollection<ResourceItem> ResourceItems
        {
            get { return _resourceItems; }
            set
            {
                // Reassigning the same instance does nothing and raises no notification.
                if (value == _resourceItems)
                {
                    return;
                }
                // Null is refused so that ResetResourceItems and the count logic can always
                // enumerate the field.
                if (value == null)
                {
                    throw new InvalidDataException("ResourceItems cannot be null!");
                }
                _resourceItems = value;
                // Detaching before attaching leaves exactly one handler on this collection even if
                // it was already subscribed.
                _resourceItems.CollectionChanged -= ResourceItemsCollectionChanged;
                _resourceItems.CollectionChanged += ResourceItemsCollectionChanged;
                // FilterItems gets a snapshot of the new items before PropertyChanged for
                // ResourceItems is raised.
                ResetResourceItems();
                NotifyPropertyChanged("ResourceItems");
            }
        }

        /// <summary>
        /// Either a list copy of ResourceItems or, while a HandleFilter predicate runs, the list of
        /// items that predicate has accepted.
        /// </summary>
        public virtual List<ResourceItem> FilterItems
        {
            get { return _filterItems; }
            protected set
            {
                _filterItems = value;
                NotifyPropertyChanged("FilterItems");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (value != _isBusy)
                {
                    _isBusy = value;
                    NotifyPropertyChanged("IsBusy");
                }
            }
        }

        public string BusyMessage
        {
            get { return _busyMessage; }
            set
            {
                if (value != _busyMessage)
                {
                    _busyMessage = value;
                    NotifyPropertyChanged("BusyMessage");
                }
            }
        }

        public virtual bool ShowCureentPath
        {
            get { return _showCureentPath; }
            protected set
            {
                if (value != _showCureentPath)
                {
                    _showCureentPath = value;
                    NotifyPropertyChanged("ShowCureentPath");
                }
            }
        }

        public string CurrentPath
        {
            get { return _currentPath; }
            protected set
            {
                // The raw value is stored first; if shortening to 124 characters throws, that raw
                // value is kept and the error is logged.
                if (value != _currentPath)
                {
                    _currentPath = value;
                    try
                    {
                        _currentPath = StringHelper.ShortedStr(_currentPath, 124);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error("_currentPath = StringHelper.ShortedStr(_currentPath,124) Error[{0}].", ex.Message);
                    }
                    // CurrentPathChanged is raised before PropertyChanged for CurrentPath.
                    OnCurrentPathChanged(new EventArgs());
                    NotifyPropertyChanged("CurrentPath");
                }
            }
        }

        public virtual bool CanFilterByPinYin
        {
            get { return _canFilterByPinYin; }
            protected set
            {
                if (value != _canFilterByPinYin)
                {
                    _canFilterByPinYin = value;
                    NotifyPropertyChanged("CanFilterByPinYin");
                }
            }
        }

        public virtual bool CanFilter
        {
            get { return false; }
            set
            {
                if (value != _canFilter)
                {
                    _canFilter = value;
                    NotifyPropertyChanged("CanFilter");
                }
            }
        }

        public virtual bool CanManageResource
        {
            get { return _canManageResource; }
            set
            {
                _canManageResource = value;
                NotifyPropertyChanged("CanManageResource");
            }
        }

        public virtual object Filter
        {
            get { return _filter; }
            protected set
            {
                // Object operands compare by reference, so an equal enum value boxed again still
                // counts as a change and notifies.
                if (value != _filter)
                {
                    _filter = value;
                    NotifyPropertyChanged("Filter");
                }
            }
        }

        public virtual IEnumerable FilterSource
        {
            get
            {
                // Built once on first read; the Dictionary and Poem filters that HandleFilter
                // understands are not offered here.
                return _filterSource ?? (_filterSource = new ObservableCollection<ResourceItemFilter>
                {
                    ResourceItemFilter.All,
                    ResourceItemFilter.Courseware,
                    ResourceItemFilter.CardPackage,
                    ResourceItemFilter.Material
                });
            }
        }

        public virtual bool CanSort
        {
            get { return _canSort; }
            set
            {
                if (value != _canSort)
                {
                    _canSort = value;
                    NotifyPropertyChanged("CanSort");
                }
            }
        }

        public virtual ResourceItemSortMode SortMode
        {
            get { return _sortMode; }
            protected set
            {
                if (value != _sortMode)
                {
                    _sortMode = value;
                    NotifyPropertyChanged("SortMode");
                }
            }
        }

        public virtual SortDirection SortDirection { get; protected set; }

        public virtual List<ResourceItemSortMode> SortConditionSource
        {
            get
            {
                // Built once on first read; ByCreationTime is handled by HandleSort but not
                // offered here.
                return _sortConditionSource ?? (_sortConditionSource = new List<ResourceItemSortMode>
                {
                    ResourceItemSortMode.Default,
                    ResourceItemSortMode.ByName,
                    ResourceItemSortMode.BySize,
                    ResourceItemSortMode.ByModifyTime,
                    ResourceItemSortMode.ByExtension
                });
            }
        }

        public bool RemotePager
        {
            get { return _remotePager; }
            set
            {
                if (value != _remotePager)
                {
                    _remotePager = value;
                    NotifyPropertyChanged("RemotePager");
                }
            }
        }

        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                if (value != _pageIndex)
                {
                    _pageIndex = value;
                }
                // Notifies on every set, even when the value is unchanged.
                NotifyPropertyChanged("PageIndex");
            }
        }

        /// <summary>
        /// The items a page of the panel holds, set by the panel as it lays the list out; the
        /// server pages that the view asks have this size (15 until the list is laid out).
        /// </summary>
        public int PageSize { get; set; } = 15;

        /// <summary>
        /// Kept up to date by ResourceItemsCollectionChanged; assigning a new ResourceItems
        /// collection does not set it.
        /// </summary>
        public int ResourceItemsCount
        {
            get { return _resourceItemsCount; }
            set
            {
                if (value != _resourceItemsCount)
                {
                    _resourceItemsCount = value;
                    NotifyPropertyChanged("ResourceItemsCount");
                }
            }
        }

        public HistoryDirItem CurrentHistoryDir
        {
            get { return HistoryDirManager.CurrentDir; }
        }

        #endregion

        #region Methods

        public abstract void OpenItem(ResourceItem item);

        protected virtual void OnResourceItemsSelected(ResourceItemsSelectedEventArgs e)
        {
            EventArgExtensions.Raise(e, this, ref ResourceItemsSelected);
        }

        protected virtual void OnUnSelectedResourceItem(UnSelectedResourceItemEventArgs e)
        {
            EventArgExtensions.Raise(e, this, ref UnSelectedResourceItem);
        }

        protected virtual void OnCurrentPathChanged(EventArgs e)
        {
            EventArgExtensions.Raise(e, this, ref CurrentPathChanged);
        }

        protected virtual void OnSortDesRefreshed(EventArgs e)
        {
            EventArgExtensions.Raise(e, this, ref OnSortDesRefresh);
        }

        /// <summary>
        /// dir must not be null. Paths over 60 characters keep their first 3 characters, "..." and
        /// the last 60; a 100-character path becomes 66 characters, and one of exactly 60 is
        /// returned unchanged.
        /// </summary>
        protected string AdjustDir(string dir)
        {
            if (dir.Length > 60)
            {
                dir = dir.Substring(0, 3) + "..." + dir.Substring(dir.Length - 60);
            }
            return dir;
        }

        /// <summary>
        /// Runs synchronously on the UI dispatcher, so the caller waits until the package's items
        /// are shown; isShowHistory skips recording a new history entry.
        /// </summary>
        protected virtual void ShowCardPackage(ResourcePackage resPackage, bool isShowHistory = false)
        {
            UIDispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (!isShowHistory)
                    {
                        // The history entry captures PageIndex as it was before the reset to 0 at
                        // the end of this block.
                        var dirItem = new HistoryDirItem(resPackage.IndexInfo.Title, resPackage, DirType.CardPackage, PageIndex);
                        HistoryDirManager.PushDir(dirItem);
                    }
                    var items = new ObservableCollection<ResourceItem>();
                    foreach (ResourceObject resource in resPackage.Resources)
                    {
                        items.Add(new ResourceItem(resource));
                    }
                    // Assigning through the setter subscribes to the new collection and refreshes
                    // FilterItems.
                    ResourceItems = items;
                    CurrentPath = AdjustDir(HistoryDirManager.CurrentShowDir);
                    PageIndex = 0;
                }
                catch (Exception ex)
                {
                    // Any failure while reading the package is logged and reported in a message
                    // box; the earlier view is left in place unless ResourceItems was already
                    // assigned.
                    Logger.Log.Error("ResourceViewBase::ShowCardPagckage Error[{0}]", ex.Message);
                    MessageBoxEx.Show(string.Format(GlobalVariables.GetResourceByConfig("MessageBoxTip", "fileNotExist2").ToString()),
                        (List<System.Windows.Documents.Run>)null);
                }
            }));
        }

        /// <summary>
        /// Copies into a new list so FilterItems never aliases the observable collection; later
        /// changes reach it only through this method.
        /// </summary>
        private void ResetResourceItems()
        {
            var items = new List<ResourceItem>();
            foreach (var item in _resourceItems)
            {
                items.Add(item);
            }
            FilterItems = items;
        }

        public void ResetFilter()
        {
            Filter = ResourceItemFilter.All;
        }

        public virtual void DisplayDownloadedResouces()
        {
        }

        /// <summary>
        /// Every kind of change, whether add, remove, replace or reset, recounts the items and
        /// rebuilds the FilterItems snapshot.
        /// </summary>
        private void ResourceItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ResourceItemsCount = _resourceItems.Count;
            ResetResourceItems();
        }

        /// <summary>
        /// Returns a per-item predicate for a collection view. Items that pass are collected in a
        /// list created once per call, each item once however often the view runs the predicate.
        /// FilterItems is reassigned to that list on each evaluation, so it reflects the items
        /// accepted so far.
        /// </summary>
        public virtual Predicate<object> HandleFilter(ResourceSelectionMode selectionMode, object filter)
        {
            // Filter is stored before any predicate is built, so it reflects the request even when
            // the mode yields null.
            Filter = filter;
            Func<object, ResourceItem, bool> matchesFilter = (itemFilter, item) =>
            {
                // A null filter accepts every item.
                if (itemFilter == null)
                {
                    return true;
                }
                ResourceItemFilter resourceFilter;
                // Parsing the filter's text lets both an enum value and its name work; text that
                // names no ResourceItemFilter member accepts the item.
                if (!Enum.TryParse(itemFilter.ToString(), out resourceFilter))
                {
                    return true;
                }
                switch (resourceFilter)
                {
                    case ResourceItemFilter.All:
                        return true;
                    case ResourceItemFilter.CardPackage:
                        // The pattern must match the whole Extension: one leading character,
                        // usually the dot, then the name, case-insensitive; ".Card" matches,
                        // "card" does not.
                        return new Regex("^.(card|scard)$", RegexOptions.IgnoreCase).IsMatch(item.Extension);
                    case ResourceItemFilter.Courseware:
                        return new Regex("^.(page|ppt|pptx|pps|ppsx)$", RegexOptions.IgnoreCase).IsMatch(item.Extension);
                    case ResourceItemFilter.Dictionary:
                        // Compares the exact runtime type, so subclasses of WordItem are rejected;
                        // SourceData must not be null here.
                        return item.SourceData.GetType() == typeof(global::Dictionary.WordItem);
                    case ResourceItemFilter.Poem:
                        return item.SourceData.GetType() == typeof(WhiteboardModel.Poem);
                    case ResourceItemFilter.Material:
                        // IgnorePatternWhitespace drops the line breaks and indentation, so the
                        // alternation can span several lines without changing the pattern.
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
            // Captured by the returned predicate and shared by all its calls; each call overwrites
            // it before reading it.
            var isFilter = true;
            // Created empty per HandleFilter call, so FilterItems lists only the items the view
            // has evaluated so far.
            var filterResources = new List<ResourceItem>();
            switch (selectionMode)
            {
                case ResourceSelectionMode.MultiOpen:
                case ResourceSelectionMode.MultiDelete:
                    // Multi-open and multi-delete accept only local, non-directory items that pass
                    // the filter.
                    return f =>
                    {
                        var item = (ResourceItem)f;
                        isFilter = item.Type != ResourceItemType.Directory && !item.IsNetworkResource && matchesFilter(filter, item);
                        if (isFilter && !filterResources.Contains(item))
                        {
                            filterResources.Add(item);
                        }
                        FilterItems = filterResources;
                        return isFilter;
                    };
                case ResourceSelectionMode.MultiDownload:
                    // Multi-download accepts only network, non-directory items that pass the
                    // filter.
                    return f =>
                    {
                        var item = (ResourceItem)f;
                        isFilter = item.Type != ResourceItemType.Directory && item.IsNetworkResource && matchesFilter(filter, item);
                        if (isFilter && !filterResources.Contains(item))
                        {
                            filterResources.Add(item);
                        }
                        FilterItems = filterResources;
                        return isFilter;
                    };
                case ResourceSelectionMode.Single:
                case ResourceSelectionMode.Multi:
                    // Directories always pass in single and multi modes; other items must pass the
                    // filter.
                    return f =>
                    {
                        var item = (ResourceItem)f;
                        isFilter = item.Type == ResourceItemType.Directory || matchesFilter(filter, item);
                        if (isFilter && !filterResources.Contains(item))
                        {
                            filterResources.Add(item);
                        }
                        FilterItems = filterResources;
                        return isFilter;
                    };
                default:
                    // Other modes get null, which a WPF collection view treats as no filtering.
                    return null;
            }
        }

        /// <summary>
        /// Records the choice, then builds descriptions; ByName with DESC yields Type ascending
        /// followed by Name descending, while Default yields an empty collection and the view keeps
        /// source order.
        /// </summary>
        public virtual SortDescriptionCollection HandleSort(ResourceItemSortMode sortMode, SortDirection direction)
        {
            SortMode = sortMode;
            SortDirection = direction;
            var descriptions = new SortDescriptionCollection();
            if (sortMode != ResourceItemSortMode.Default)
            {
                // Type is always the first key, ascending whatever the direction, so items of the
                // same Type stay together.
                descriptions.Add(new SortDescription("Type", ListSortDirection.Ascending));
            }
            var listDirection = direction == SortDirection.ASC
                ? ListSortDirection.Ascending
                : ListSortDirection.Descending;
            switch (sortMode)
            {
                case ResourceItemSortMode.ByName:
                    descriptions.Add(new SortDescription("Name", listDirection));
                    break;
                case ResourceItemSortMode.BySize:
                    descriptions.Add(new SortDescription("Size", listDirection));
                    break;
                case ResourceItemSortMode.ByCreationTime:
                    descriptions.Add(new SortDescription("CreationTime", listDirection));
                    break;
                case ResourceItemSortMode.ByModifyTime:
                    descriptions.Add(new SortDescription("ModifyTime", listDirection));
                    break;
                case ResourceItemSortMode.ByExtension:
                    descriptions.Add(new SortDescription("Extension", listDirection));
                    break;
            }
            return descriptions;
        }

        /// <summary>
        /// MultiOpen needs a local file and MultiDownload a network file; MultiDelete counts any
        /// file, local or network, and every other mode is allowed.
        /// </summary>
        public virtual bool CanChangeSelectionMode(ResourceSelectionMode desireMode)
        {
            if (ResourceItems == null)
            {
                return false;
            }
            if (desireMode == ResourceSelectionMode.MultiOpen)
            {
                return ResourceItems.Count(info => info.Type == ResourceItemType.File && !info.IsNetworkResource) > 0;
            }
            if (desireMode == ResourceSelectionMode.MultiDownload)
            {
                return ResourceItems.Count(info => info.Type == ResourceItemType.File && info.IsNetworkResource) > 0;
            }
            if (desireMode == ResourceSelectionMode.MultiDelete)
            {
                return ResourceItems.Count(info => info.Type == ResourceItemType.File) > 0;
            }
            return true;
        }

        public virtual void HandlePager(int pageIndex, int pageSize)
        {
        }

        public virtual void BackDir()
        {
        }

        public virtual bool CanBackDir()
        {
            return false;
        }

        public virtual void ForwardDir()
        {
        }

        public virtual bool CanForwardDir()
        {
            return false;
        }

        public virtual void DeleteResources(List<ResourceItem> resourceItemList)
        {
        }

        /// <summary>
        /// Keys are the items to delete; for non-package resources each value says whether the file
        /// is in use, as ResourceBeUsed reads it.
        /// </summary>
        public virtual void DeleteResources(Dictionary<ResourceItem, bool> occupyDic)
        {
            var resourceItemList = occupyDic.Keys.ToList();
            // A call made while IsBusy is already set returns without deleting anything.
            if (IsBusy)
            {
                return;
            }
            var thread = new Thread(() =>
            {
                try
                {
                    foreach (var item in resourceItemList)
                    {
                        BusyMessage = "正在处理,请稍候...";
                        UIDispatcher.Invoke(new Action(() => { IsBusy = true; }));
                        // Items whose SourceData is not a ResourceIndex are skipped without a
                        // message.
                        var index = item.SourceData as ResourceIndex;
                        if (index != null)
                        {
                            try
                            {
                                // Items in use get a failure message and are not deleted.
                                if (ResourceBeUsed(item, occupyDic))
                                {
                                    ShowDelFailedMsg(item);
                                }
                                else
                                {
                                    // The remote cache is cleared before the thumbnail cache for
                                    // the same index.
                                    ResourceAccess.DeleteRemotalCache(index.ID, index.Category);
                                    DataAccess.Instance.DelThumbCache(index);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure on one item is logged and reported, and the loop
                                // continues with the next item.
                                IsBusy = false;
                                ShowDelFailedMsg(item);
                                Logger.Log.Error("RemoteView DeleteResources(List<ResourceItem> resourceItemList) 删除项 Error1[{0}].", ex.Message);
                            }
                        }
                    }
                    // After the loop, the UI thread clears the busy flag and the subclass
                    // redisplays its downloaded resources.
                    UIDispatcher.Invoke(new Action(() =>
                    {
                        IsBusy = false;
                        DisplayDownloadedResouces();
                    }));
                    // DelCompleted runs on the worker thread, not the dispatcher.
                    if (DelCompleted != null)
                    {
                        DelCompleted(this, new DelCompletedArgs());
                    }
                }
                catch (Exception ex)
                {
                    // Even when the loop itself fails, the busy flag is cleared and DelCompleted
                    // is raised, so listeners hear back after every run.
                    Logger.Log.Error("RemoteView DeleteResources(List<ResourceItem> resourceItemList) Error2[{0}].", ex.Message);
                    UIDispatcher.Invoke(new Action(() => { IsBusy = false; }));
                    if (DelCompleted != null)
                    {
                        DelCompleted(this, new DelCompletedArgs());
                    }
                }
            });
            thread.Start();
        }

        public virtual void RefreshResources()
        {
        }

        /// <summary>
        /// Packages and card packages are checked against the record of opened resources; other
        /// resources are checked by whether their file is occupied; null is treated as not used.
        /// </summary>
        public bool ResourceBeUsed(ResourceIndex index)
        {
            if (index == null)
            {
                return false;
            }
            if (index.ResourceType == ResourceType.Package || index.Usage == ResourceUsage.CardPackage)
            {
                return OpenedFileRecorder.Instance.Contains(index);
            }
            return OpenedFileRecorder.Instance.ResourceFileOccupied(index.ResourceFile);
        }

        /// <summary>
        /// Packages are checked live; other items use the caller's flag, and an item missing from
        /// occupyDic, a null item or a non-ResourceIndex source counts as not used.
        /// </summary>
        public bool ResourceBeUsed(ResourceItem item, Dictionary<ResourceItem, bool> occupyDic)
        {
            var used = false;
            if (item == null)
            {
                return used;
            }
            var index = item.SourceData as ResourceIndex;
            if (index == null)
            {
                return used;
            }
            if (index.ResourceType == ResourceType.Package || index.Usage == ResourceUsage.CardPackage)
            {
                used = OpenedFileRecorder.Instance.Contains(index);
            }
            else if (occupyDic.ContainsKey(item))
            {
                used = occupyDic[item];
            }
            return used;
        }

        /// <summary>
        /// The item name is shortened to 28 characters before being placed in the message; an empty
        /// name leaves that slot blank.
        /// </summary>
        protected void ShowDelFailedMsg(ResourceItem item)
        {
            if (item == null)
            {
                return;
            }
            var format = GlobalVariables.GetResourceByConfig("MessageBoxTip", "deleteFileFailed").ToString();
            var name = !string.IsNullOrEmpty(item.Name) ? StringHelper.ShortedStr(item.Name, 28) : string.Empty;
            name = string.IsNullOrEmpty(name) ? string.Empty : string.Format("{0}", name);
            var message = string.Format(format, name);
            MessageBoxEx.Show(message, (List<System.Windows.Documents.Run>)null);
        }

        protected void AbortThread()
        {
            if (_viewThread == null)
            {
                return;
            }
            try
            {
                // The reference is cleared only if Abort returns normally; if it throws, the error
                // is logged and the thread stays held, so the next ViewThread assignment tries
                // again.
                _viewThread.Abort();
                _viewThread = null;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("ResouceViewBase _viewThread Abort Error[{0}].", ex.Message);
            }
        }

        /// <summary>
        /// Disposal stops only the view thread; events and collections are left as they are.
        /// </summary>
        public virtual void Dispose()
        {
            AbortThread();
        }

        #endregion
    }
}
