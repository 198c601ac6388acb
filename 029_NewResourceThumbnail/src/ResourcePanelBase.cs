/*
 * Provides the base WPF panel for browsing resources. It looks up its list view, pager and
 * select-all button by name and lazily links the list view's virtualizing pager panel to the pager
 * through bindings. Routed commands handle directory navigation, switching selection modes and
 * acting on a multi-selection. Changing the selection mode clears the selection and re-applies the
 * view's filter. Handlers on the DownloadManager singleton keep the visible items' download state
 * and progress bars current. Open and Close show or hide the panel with a scale animation, and
 * Close raises Closed once the panel is collapsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NewResourceThumbnail.Controls;
using NewResourceThumbnail.ViewModel;
using Model;
using NewResourceThumbnail.Common;
using System.Windows.Threading;
using NewResourceThumbnail.Resources;
using WhiteboardModel;
using ResourceIO;
using CommonUtils;
using NewResourceThumbnail.Event;

namespace NewResourceThumbnail
{
    [TemplatePart(Name = "PART_ResourceItemsView", Type = typeof(ListView))]
    [TemplatePart(Name = "PART_ResourcePager", Type = typeof(ResourcePager))]
    [TemplatePart(Name = "PART_BtnSelectAllResource", Type = typeof(Button))]
    public class ResourcePanelBase : UserControl
    {

        #region Dependency properties
        

        /// <summary>
        /// Holds the ResourceViewBase that navigation, filtering, sorting and paging are handed to.
        /// InitPagerPanel binds to the paths ResourceView.PageIndex, ResourceView.RemotePager and
        /// ResourceView.ResourceItemsCount with this panel as source, so assigning a new view
        /// re-targets those bindings.
        /// </summary>
        public static readonly DependencyProperty ResourceViewProperty = DependencyProperty.Register("ResourceView", typeof(ResourceViewBase), typeof(ResourcePanelBase));

        /// <summary>
        /// Defaults to Single. The callback runs only when the value actually changes; it unselects
        /// every item and re-applies the filter for the new mode.
        /// </summary>
        public static readonly DependencyProperty ResourceSelectionModeProperty = DependencyProperty.Register("ResourceSelectionMode", typeof(ResourceSelectionMode), typeof(ResourcePanelBase),
            new PropertyMetadata(ResourceSelectionMode.Single, new PropertyChangedCallback(ResourceSelectionModeChanged)));



        #endregion

        #region Routed commands

        /// <summary>
        /// These commands are static and shared by every panel. Each instance attaches its own
        /// handlers in InitialCommand, so a command is handled by the panel that contains the
        /// element it is routed from.
        /// </summary>
        public static RoutedCommand BackDirCmd = new RoutedCommand();
        public static RoutedCommand ForwardDirCmd = new RoutedCommand();
        public static RoutedCommand CloseCmd = new RoutedCommand();
        public static RoutedCommand SelectMultiResourceItemCmd = new RoutedCommand();
        public static RoutedCommand ChangeSelectionModeCmd = new RoutedCommand();
        public static RoutedCommand SynchEbookCatalogCmd = new RoutedCommand();
        public static RoutedCommand DisplayDownloadedResoucesCmd = new RoutedCommand();

        /// <summary>
        /// Runs from the constructor, before any template part has been found. For that reason the
        /// CanExecute handlers check ResourceView and ResourceItemsView for null.
        /// </summary>
        protected void InitialCommand()
        {
            this.CommandBindings.Add(new CommandBinding(BackDirCmd, BackDirExecuted, BackDirEnabled));
            this.CommandBindings.Add(new CommandBinding(ForwardDirCmd, ForwardDirExecuted, ForwardDirEnabled));
            this.CommandBindings.Add(new CommandBinding(CloseCmd, CloseCmdExecuted));
            this.CommandBindings.Add(new CommandBinding(SelectMultiResourceItemCmd, SelectMultiResourceItemCmdExecuted, SelectMultiResourceItemCmdEnabled));
            this.CommandBindings.Add(new CommandBinding(ChangeSelectionModeCmd, ChangeSelectionModeCmdExecuted, ChangeSelectionModeCmdEnabled));            
            this.CommandBindings.Add(new CommandBinding(SynchEbookCatalogCmd, SynchEbookCatalogCmdExecuted, SynchEbookCatalogCmdEnabled));
            this.CommandBindings.Add(new CommandBinding(DisplayDownloadedResoucesCmd, DisplayDownloadedResoucesCmdExecuted, DisplayDownloadedResoucesCmdEnabled));
        }

        /// <summary>
        /// BackDirEnabled reports false while ResourceView is null or cannot step back, which keeps
        /// controls bound to this command disabled.
        /// </summary>
        private void BackDirExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ResourceView.BackDir();
        }

        private void BackDirEnabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ResourceView != null && ResourceView.CanBackDir();
        }

        private void ForwardDirExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ResourceView.ForwardDir();
        }

        private void ForwardDirEnabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ResourceView != null && ResourceView.CanForwardDir();
        }

        private void CloseCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Acts on the current multi-selection according to the mode. MultiOpen raises
        /// ResourceItemsSelected with FileSource.ResourceLibrary. MultiDownload queues one
        /// DownloadItem per selected item. Multi shows the items through ResourcesFilesManager. Any
        /// other mode takes no action here, and subclasses can override this method.
        /// </summary>
        protected virtual void SelectMultiResourceItemCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            List<ResourceItem> resources = ResourceItemsView.SelectedItems.Cast<ResourceItem>().ToList();
            if (ResourceSelectionMode == NewResourceThumbnail.ResourceSelectionMode.MultiOpen)
            {
                OnResourceItemsSelected(new ResourceItemsSelectedEventArgs(resources, FileSource.ResourceLibrary));
            }
            else if (ResourceSelectionMode == NewResourceThumbnail.ResourceSelectionMode.MultiDownload)
            {
                foreach (ResourceItem item in resources)
                {
                    var downloadItem = new DownloadItem(item);
                    DownloadManager.Instance.AddDownloadItem(downloadItem);
                }
            }
            else if (ResourceSelectionMode == NewResourceThumbnail.ResourceSelectionMode.Multi)
            {
                ResourcesFilesManager.DisplayResources(resources);
            }

            // Every mode except MultiDelete is tracked, including the modes that took no action
            // above.
            if (ResourceSelectionMode != ResourceSelectionMode.MultiDelete)
            {
                FeatureTrack(resources);
            }
            // Returning to Single fires ResourceSelectionModeChanged only if the mode was
            // different, which clears the selection and restores the Single filter.
            ResourceSelectionMode = ResourceSelectionMode.Single;
        }

        private void SelectMultiResourceItemCmdEnabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Stays disabled until at least one item is selected, and also while the list view has
            // not been found yet.
            e.CanExecute = ResourceItemsView != null && ResourceItemsView.SelectedItems != null && ResourceItemsView.SelectedItems.Count > 0;
        }

        private void ChangeSelectionModeCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a boxed ResourceSelectionMode, because the cast throws on any
            // other type. ChangeSelectionModeCmdEnabled has already rejected a null parameter.
            ResourceSelectionMode = (ResourceSelectionMode)e.Parameter;
            // Asks WPF to re-query CanExecute for all commands, so controls that depend on the new
            // mode update their enabled state.
            CommandManager.InvalidateRequerySuggested();
        }

        private void ChangeSelectionModeCmdEnabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // A command source without a mode parameter stays disabled.
            if (e.Parameter == null)
            {
                e.CanExecute = false;
            }
            else
            {
                ResourceSelectionMode resourceSelectionMode = (ResourceSelectionMode)e.Parameter;
                // ResourceView decides which modes are allowed. Without a view, no mode change is
                // possible.
                e.CanExecute = ResourceView != null && ResourceView.CanChangeSelectionMode(resourceSelectionMode);
            }
        }

        private void SynchEbookCatalogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Always enabled. It acts on the shared course catalog, not on this panel's items.
            CourseCatalogManager.CourseCatalog.SynthToEbookCatalog();
        }

        protected virtual void DisplayDownloadedResoucesCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Always enabled. It relies on ResourceView being set when the command runs.
            ResourceView.DisplayDownloadedResouces();
        }

        private void SynchEbookCatalogCmdEnabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DisplayDownloadedResoucesCmdEnabled(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region Routed events

        /// <summary>
        /// Raised through OnResourceItemsSelected when a MultiOpen selection is confirmed.
        /// </summary>
        public event EventHandler<ResourceItemsSelectedEventArgs> ResourceItemsSelected;

        /// <summary>
        /// Raised by OnClosed. With animation this happens after the hide animation finishes;
        /// without animation it happens as soon as the panel is collapsed.
        /// </summary>
        public event EventHandler Closed;

        public event EventHandler<PoemSelectEventArgs> PoemItemSelected;

        /// <summary>
        /// Raised once DownloadManager reports that all downloads have finished, but only if it
        /// returned at least one file.
        /// </summary>
        public event EventHandler<AllDownLoadedCompletedEventArgs> AllDownloadedCompleted;

        #endregion

        #region Fields

        /// <summary>
        /// Label text for the select-all toggle. BtnSelectAllItemsClick compares the label against
        /// this value to decide between selecting and unselecting, so it must differ from
        /// UNSELECT_ALL.
        /// </summary>
        private string SELECT_ALL = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SeleteAllRes_txt").ToString();

        /// <summary>
        /// Label shown when every visible item is selected. A click while this text is shown
        /// unselects everything.
        /// </summary>
        private string UNSELECT_ALL = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "ReverseRes_txt").ToString();

        /// <summary>
        /// Last selection count pushed from SelectionChanged. The property setter updates the
        /// toggle label only when this value changes.
        /// </summary>
        private int _resourceSelectionCount;

        private ExListView _resourceItemsView;
        
        private ResourcePager _resourcePager;

        private Button _btnSelectAllResource;

        /// <summary>
        /// The list view's panel that shows one page of items. It stays null until the list view
        /// has created it, and several callers retry until it is found.
        /// </summary>
        private VirtualizingPagerPanel _pagerPanel;

        /// <summary>
        /// Receives the dragged items in ListViewDragDrop and calls DragDropCompleted when a drop
        /// ends.
        /// </summary>
        protected ListViewItemDragDrop _listViewItemDragDrop;

        #endregion

        #region Constructor

        /// <summary>
        /// Each DownloadManager handler is removed before it is added, so this instance is
        /// subscribed once per event. Because the singleton holds these delegates, it keeps the
        /// panel reachable until Dispose removes them.
        /// </summary>
        public ResourcePanelBase()
        {
            InitialCommand();
            Initialized += new EventHandler(ResourcePanelBaseInitialized);
            Loaded += new RoutedEventHandler(ResourcePanelBaseLoaded);
            DownloadManager.Instance.DownloadListChanged -= new EventHandler(DownloadManagerDownloadListChanged);
            DownloadManager.Instance.DownloadCompleted -= new EventHandler<DownloadCompletedEventArgs>(DownloadManagerDownloadCompleted);
            DownloadManager.Instance.AllDownloadCompleted -= new EventHandler<DownloadCompletedEventArgs>(AllDownloadManagerDownloadCompleted);
            DownloadManager.Instance.DownloadListChanged += new EventHandler(DownloadManagerDownloadListChanged);
            DownloadManager.Instance.DownloadCompleted += new EventHandler<DownloadCompletedEventArgs>(DownloadManagerDownloadCompleted);
            DownloadManager.Instance.AllDownloadCompleted += new EventHandler<DownloadCompletedEventArgs>(AllDownloadManagerDownloadCompleted);

            _listViewItemDragDrop = new ListViewItemDragDrop();
            // Drops of resource items end in DragDropCompleted, which subclasses can override.
            _listViewItemDragDrop.DragDropCompleted = new DragDropCompletedDelegate(DragDropCompleted);

            ResourcesFilesManager = new ResourceFilesManager();
            // The files manager opens resources through the virtual OpenResources hook. By default
            // that hook takes no action.
            ResourcesFilesManager.OpenResources = new OpenResourcesDelegate(OpenResources);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // The list view may create its items panel only during layout, so every render retries
            // until the pager panel is found. After that the cached field skips this call.
            if (_pagerPanel == null)
            {
                _pagerPanel = InitPagerPanel();
            }
        }

        protected ResourceFilesManager ResourcesFilesManager { get; private set; }

        ~ResourcePanelBase()
        {
            // Only the list-changed and completed handlers are removed here; AllDownloadCompleted
            // is removed only in Dispose.
            DownloadManager.Instance.DownloadListChanged -= new EventHandler(DownloadManagerDownloadListChanged);
            DownloadManager.Instance.DownloadCompleted -= new EventHandler<DownloadCompletedEventArgs>(DownloadManagerDownloadCompleted);
        }

        #endregion

        #region Common methods

        private void AllDownloadManagerDownloadCompleted(object sender, NewResourceThumbnail.Event.DownloadCompletedEventArgs e)
        {
            // Takes the finished files from the manager. A null or empty list raises nothing.
            List<FileItemInfo> downloadedFiles = DownloadManager.Instance.PopDownloadFiles();
            if (downloadedFiles != null && downloadedFiles.Count > 0)
            {
                var args = new AllDownLoadedCompletedEventArgs(downloadedFiles);
                args.Raise(this, ref AllDownloadedCompleted);
            }
        }

        private void DownloadManagerDownloadCompleted(object sender, NewResourceThumbnail.Event.DownloadCompletedEventArgs e)
        {
            // Nothing is updated before the pager panel exists.
            if (PagerPanel != null)
            {
                var items = ResourceItemsView.Items.OfType<ResourceItem>();
                // Matches on the ResourceIndex ID and Category pair. SingleOrDefault throws if two
                // items in the list share the same pair, so each pair must be unique in the list.
                ResourceItem downloadedItem = items.Where(item => item.SourceData is ResourceIndex
                                                                 && ((ResourceIndex)item.SourceData).ID == e.DownloadItem.ResourceID
                                                                 && ((ResourceIndex)item.SourceData).Category == e.DownloadItem.Category).SingleOrDefault();

                if (downloadedItem != null)
                {
                    // The item and its container are updated through the panel's Dispatcher;
                    // Invoke blocks the caller until the update has run.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        downloadedItem.IsNetworkResource = false;
                        DependencyObject container = ResourceItemsView.ItemContainerGenerator.ContainerFromItem(downloadedItem);
                        // Under virtualization, an item outside the current page has no container;
                        // such an item only loses its network flag.
                        if (container != null)
                        {
                            container.SetValue(Selector.IsSelectedProperty, false);
                        }
                    }));
                }
            }
        }

        private void DownloadManagerDownloadListChanged(object sender, EventArgs e)
        {
            if (PagerPanel != null)
            {
                // Each visible child is a container, and the ResourceItemControl inside it is
                // found by walking the visual tree. Children without one yield null, which
                // SetDownloadBinding skips.
                var currentShowChildren = PagerPanel.CurrentShowChildren.Select(FindVisualChild<ResourceItemControl>).ToList();
                SetDownloadBinding(currentShowChildren);
            }
        }

        /// <summary>
        /// Default drop handling: show the dropped items, return to Single mode, which clears the
        /// selection, and track the items.
        /// </summary>
        protected virtual void DragDropCompleted(List<ResourceItem> resources)
        {            
            ResourcesFilesManager.DisplayResources(resources);
            ResourceSelectionMode = ResourceSelectionMode.Single;
            FeatureTrack(resources);
        }

        private void ResourcePanelBaseInitialized(object sender, EventArgs e)
        {
            // Each part is null if no element with that name and type exists yet. The lazy
            // properties look again on their next read.
            _resourceItemsView = InitResourceItemsView();
            _resourcePager = InitResourcePager();
            _btnSelectAllResource = InitBtnSelectAllResource();
        }

        private ExListView InitResourceItemsView()
        {
            // Returns null if the named element is missing or is not an ExListView; in that case
            // no handlers are attached.
            ExListView view = FindName("PART_ResourceItemsView") as ExListView;
            if (view != null)
            {
                view.DragSelected += ResourceItemsViewDragSelected;
                view.StartThumbDragDelta += StartThumbDragDelta;
                view.ListViewDragDrop += ListViewDragDrop;
                view.SelectionChanged += ResourceItemsViewSelectionChanged;
            }
            return view;
        }

        private ResourcePager InitResourcePager()
        {
            return FindName("PART_ResourcePager") as ResourcePager;
        }

        private Button InitBtnSelectAllResource()
        {
            return FindName("PART_BtnSelectAllResource") as Button;
        }

        /// <summary>
        /// A second chance to find the pager panel once the control is loaded, in case Initialized
        /// came too early.
        /// </summary>
        private void ResourcePanelBaseLoaded(object sender, RoutedEventArgs e)
        {
            if (_pagerPanel == null)
            {
                _pagerPanel = InitPagerPanel();
            }
        }

        /// <summary>
        /// Returns null until both the ListView and the pager are found and the ListView has built
        /// its panel. Callers retry later. PageSize flows from the panel to the pager, and
        /// PageIndex flows from the pager back to the panel, so the pager drives which page is
        /// shown; the pager and the view share PageIndex both ways.
        /// </summary>
        private VirtualizingPagerPanel InitPagerPanel()
        {
            if (ResourceItemsView != null && ResourcePager != null)
            {
                VirtualizingPagerPanel pagerPanel = ResourceItemsView.PagerPanel;
                if (pagerPanel != null)
                {
                    // This branch runs once per panel because the result is cached in _pagerPanel,
                    // so the page-change handler is attached only once.
                    pagerPanel.CurrentShowChildrenChanged += new EventHandler<CurrentShowChildrenChangedEventArgs>(PagerPanelCurrentShowChildrenChanged);
                    Binding pageSizeBinding = new Binding("PageSize") { Source = pagerPanel, Mode = BindingMode.OneWay };
                    ResourcePager.SetBinding(ResourcePager.PageSizeProperty, pageSizeBinding);

                    Binding pagerPanelPageIndexBinding = new Binding("PageIndex") { Source = ResourcePager, Mode = BindingMode.OneWay };
                    pagerPanel.SetBinding(VirtualizingPagerPanel.PageIndexProperty, pagerPanelPageIndexBinding);
                    // The view's PageIndex and the pager share the page number in both directions,
                    // and the panel follows the pager. Paging from the view therefore also moves
                    // the panel.
                    ResourcePager.SetBinding(ResourcePager.PageIndexProperty, new Binding("ResourceView.PageIndex") { Source = this, Mode = BindingMode.TwoWay });

                    Binding remotePagerBinding = new Binding("ResourceView.RemotePager") { Source = this, Mode = BindingMode.OneWay };
                    pagerPanel.SetBinding(VirtualizingPagerPanel.RemotePagerProperty, remotePagerBinding);

                    // The pager's total count is recalculated whenever any of its three inputs
                    // changes: the panel's ChildrenCount, the view's ResourceItemsCount and its
                    // RemotePager value. ResourceItemsCountConverter combines them.
                    MultiBinding totalItemsCountBinding = new MultiBinding();
                    Binding pagerPanelChildrenCountBinding = new Binding("ChildrenCount") { Source = pagerPanel, Mode = BindingMode.OneWay };
                    Binding pagerResourceViewResourceItemsCountBinding = new Binding("ResourceView.ResourceItemsCount") { Source = this, Mode = BindingMode.OneWay };
                    Binding resourceViewRemotePagerBinding = new Binding("ResourceView.RemotePager") { Source = this, Mode = BindingMode.OneWay };
                    totalItemsCountBinding.Bindings.Add(pagerPanelChildrenCountBinding);
                    totalItemsCountBinding.Bindings.Add(pagerResourceViewResourceItemsCountBinding);
                    totalItemsCountBinding.Bindings.Add(resourceViewRemotePagerBinding);
                    totalItemsCountBinding.Converter = new ResourceItemsCountConverter();
                    ResourcePager.SetBinding(ResourcePager.TotalItemsCountProperty, totalItemsCountBinding);

                    return pagerPanel;
                }
            }
            return null;
        }

        private void PagerPanelCurrentShowChildrenChanged(object sender, CurrentShowChildrenChangedEventArgs e)
        {
            // Copies the page size the panel has laid out into the view, so the view pages in the
            // same steps.
            ResourceView.PageSize = PagerPanel.PageSize;
            var currentShowChildren = e.CurrentShowChildren.Select(FindVisualChild<ResourceItemControl>).ToList();
            // The sending panel's hash code serves as the icon-loading group, so each new page
            // replaces the pending loads of the previous one.
            SetResourceItemIcon(currentShowChildren, sender.GetHashCode());
            SetDownloadBinding(currentShowChildren);
        }

        private void SetResourceItemIcon(IEnumerable<ResourceItemControl> currentShowChildren, int pagerPanelHashCode)
        {
            // Clears this group's queued icon tasks first, so loads for a page that is no longer
            // shown do not pile up.
            ItemIconLoader.Instance.ClearTaskByGroupId(pagerPanelHashCode);
            foreach (ResourceItemControl child in currentShowChildren)
            {
                // Loads only icons that have no image yet; icons already shown are not requested
                // again.
                if (child != null && child.ResourceIcon != null && child.ResourceIcon.Source == null)
                {
                    ResourceItem resourceItem = (ResourceItem)child.DataContext;
                    Image resourceIcon = child.ResourceIcon;
                    ItemIconLoader.Instance.LoadImageAsync(resourceItem, resourceIcon, pagerPanelHashCode);
                }
            }
        }

        /// <summary>
        /// Only items backed by a ResourceIndex are touched. A resource already on disk loses its
        /// network flag. A resource with an active download gets a progress bar bound to that
        /// download. Other items are left as they are.
        /// </summary>
        private void SetDownloadBinding(IEnumerable<ResourceItemControl> currentShowChildren)
        {
            foreach (ResourceItemControl child in currentShowChildren)
            {
                if (child == null)
                    continue;
                // DataContext must be a ResourceItem; any other type makes the cast throw.
                ResourceItem resourceItem = (ResourceItem)child.DataContext;
                if (resourceItem.SourceData is ResourceIndex)
                {
                    ResourceIndex indexInfo = (ResourceIndex)resourceItem.SourceData;
                    if (ResourceAccess.IsResourceDownloaded(indexInfo.ID, indexInfo.Category))
                    {
                        resourceItem.IsNetworkResource = false;
                    }
                    else
                    {
                        DownloadItem downloadItem = DownloadManager.Instance.GetDownloadItem(indexInfo.ID, indexInfo.Category);
                        if (downloadItem != null)
                        {
                            ProgressBar downloadProgressBar = child.DownloadProgressBar;
                            // Clears the old visibility binding before it is replaced by one bound
                            // to the current download's state.
                            BindingOperations.ClearBinding(downloadProgressBar, ProgressBar.VisibilityProperty);

                            Binding downloadProgressBinding = new Binding("Progress") { Source = downloadItem, Mode = BindingMode.OneWay };
                            downloadProgressBar.SetBinding(ProgressBar.ValueProperty, downloadProgressBinding);

                            // Visibility follows the download State through
                            // DownloadProgressVisibilityConverter, so the bar appears and
                            // disappears as the download moves between states.
                            Binding downloadProrgessStateBinding = new Binding("State") { Source = downloadItem, Mode = BindingMode.OneWay, Converter = new DownloadProgressVisibilityConverter() };
                            downloadProgressBar.SetBinding(ProgressBar.VisibilityProperty, downloadProrgessStateBinding);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search that tests each child before descending into it and returns the first
        /// match in child order. If the first child's whole subtree has no match, the second child
        /// is tried, and so on. It returns null when nothing matches.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }
                else
                {
                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }

        /// <summary>
        /// Each of these properties retries the name lookup until it succeeds and then caches the
        /// result. Callers still have to handle null before the template has been found.
        /// </summary>
        protected ExListView ResourceItemsView
        {
            get
            {
                return _resourceItemsView ?? (_resourceItemsView = InitResourceItemsView());
            }
        }

        protected ResourcePager ResourcePager
        {
            get
            {
                return _resourcePager ?? (_resourcePager = InitResourcePager());
            }
        }

        protected VirtualizingPagerPanel PagerPanel
        {
            get
            {
                // Reading this property can run InitPagerPanel, which creates all of the pager
                // bindings on its first successful call.
                return _pagerPanel ?? (_pagerPanel = InitPagerPanel());
            }
        }

        protected Button BtnSelectAllResource
        {
            get
            {
                return _btnSelectAllResource ?? (_btnSelectAllResource = InitBtnSelectAllResource());
            }
        }

        #endregion
              
        #region properties

        /// <summary>
        /// Internal, so assembly code and XAML bindings can reach the view.
        /// </summary>
        internal ResourceViewBase ResourceView
        {
            get { return (ResourceViewBase)GetValue(ResourceViewProperty); }
            set { SetValue(ResourceViewProperty, value); }
        }        

        /// <summary>
        /// Bindings and direct SetValue calls skip this setter, so they do not trigger the extra
        /// command re-query. The changed callback still runs.
        /// </summary>
        public ResourceSelectionMode ResourceSelectionMode
        {
            get { return (ResourceSelectionMode)GetValue(ResourceSelectionModeProperty); }
            set
            {
                CommandManager.InvalidateRequerySuggested();
                SetValue(ResourceSelectionModeProperty, value);
            }
        }

        /// <summary>
        /// Label rule: a count below 1 shows SELECT_ALL, and a count of at least the number of
        /// visible children shows UNSELECT_ALL. Any count in between keeps the current text. With
        /// 10 visible items, going from 0 to 3 keeps SELECT_ALL, from 3 to 10 switches to
        /// UNSELECT_ALL, and from 10 to 4 keeps UNSELECT_ALL. An element named txtSelAll must
        /// exist, and so must PagerPanel.
        /// </summary>
        protected int ResourceSelectionCount
        {
            get { return _resourceSelectionCount; }
            set
            {
                if (_resourceSelectionCount != value)
                {
                    _resourceSelectionCount = value;
                    TextBlock txtBlock = (TextBlock)FindName("txtSelAll");
                    if (_resourceSelectionCount < 1)
                    {
                        txtBlock.Text = SELECT_ALL;
                    }
                    else
                    {
                        if (_resourceSelectionCount >= PagerPanel.CurrentShowChildren.Count)
                        {
                            txtBlock.Text = UNSELECT_ALL;
                        }
                    }
                }
            }
        }

        #endregion

        #region Resource item selection interface

        /// <summary>
        /// Requires both the list view and ResourceView to be available whenever the mode changes.
        /// </summary>
        private static void ResourceSelectionModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ResourcePanelBase panel = sender as ResourcePanelBase;
            if (panel != null)
            {
                panel.ResourceItemsView.UnselectAll();
                // Re-applies the view's current filter for the new mode, so each mode shows only
                // the items the view allows in that mode.
                panel.FilterConditionChanged((ResourceSelectionMode)e.NewValue, panel.ResourceView.Filter);
            }
        }

        /// <summary>
        /// Empty hook called by ResourcesFilesManager; subclasses open the resources here.
        /// </summary>
        protected virtual void OpenResources(List<ResourceItem> resources)
        {
        }

        /// <summary>
        /// Empty hook for tracking item use; subclasses supply the tracking.
        /// </summary>
        protected virtual void FeatureTrack(List<ResourceItem> resources)
        {
        }

        #endregion

        #region UI events

        /// <summary>
        /// The filter predicate comes from the view for the given mode. Sorting is then re-applied
        /// with the view's current sort mode and direction.
        /// </summary>
        protected void FilterConditionChanged(ResourceSelectionMode selectionMode, object filter)
        {
            ResourceItemsView.Items.Filter = ResourceView.HandleFilter(selectionMode, filter);
            ResourceView.HandleSort(ResourceView.SortMode, ResourceView.SortDirection);
        }

        protected void ResourceItemClick(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext must be a ResourceItem.
            ResourceItem resourceItem = (ResourceItem)((FrameworkElement)e.OriginalSource).DataContext;
            if (ResourceSelectionMode == ResourceSelectionMode.Single)
            {
                // In Single mode a click opens the item at once. Other modes only toggle its
                // selection.
                ResourceView.OpenItem(resourceItem);

                List<ResourceItem> resources = new List<ResourceItem>();
                resources.Add(resourceItem);

                if (resourceItem.SourceData is ResourceIndex)
                {
                    ResourceIndex resourceIndex = resourceItem.SourceData as ResourceIndex;
                    // Index items used as backgrounds are opened but not recorded as opened files.
                    // ResourceObject items are always recorded.
                    if(resourceIndex.Usage != ResourceUsage.Background)
                        OpenedFileRecorder.Instance.RecordOpenedFiles(resources);
                }
                else if (resourceItem.SourceData is ResourceObject)
                {
                    OpenedFileRecorder.Instance.RecordOpenedFiles(resources);
                }

                List<ResourceItem> resourceItems = new List<ResourceItem>();
                resourceItems.Add(resourceItem);
                FeatureTrack(resourceItems);
            }
            else
            {
                SelectedCondition selectedCondition = new SelectedCondition();
                // Only items that SelectedCondition accepts can be toggled, so a click on any
                // other item in a multi-select mode has no effect.
                if (selectedCondition.Match(resourceItem))
                {
                    DependencyObject container = ResourceItemsView.ItemContainerGenerator.ContainerFromItem(resourceItem);
                    bool isContainerSelected = (bool)container.GetValue(Selector.IsSelectedProperty);
                    container.SetValue(Selector.IsSelectedProperty, !isContainerSelected);
                }
            }
        }

        protected void ResourceItemsViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lvResource = sender as ListView;
            if (lvResource != null)
            {
                // Updates the count, which may switch the select-all label.
                ResourceSelectionCount = lvResource.SelectedItems.Count;
                // Each realized container gets a z-index equal to its position in SelectedItems,
                // and unselected ones get -1. If A and then B are selected, A gets 0 and B gets 1,
                // so later selections draw above earlier ones and every selection draws above
                // unselected items.
                for (int i = 0; i < lvResource.Items.Count; i++)
                {
                    object item = lvResource.Items[i];
                    UIElement itemContainer = lvResource.ItemContainerGenerator.ContainerFromIndex(i) as UIElement;
                    if (itemContainer != null)
                    {
                        if (lvResource.SelectedItems.Contains(item))
                        {
                            Panel.SetZIndex(itemContainer, lvResource.SelectedItems.IndexOf(item));
                        }
                        else
                        {
                            Panel.SetZIndex(itemContainer, -1);
                        }
                    }
                }
                // Forces the panel through a new arrange pass after the z-indexes have changed.
                PagerPanel.InvalidateArrange();
            }
        }

        protected virtual void OnResourceItemsSelected(ResourceItemsSelectedEventArgs e)
        {
            e.Raise(this, ref ResourceItemsSelected);
        }

        protected virtual void OnClosed(EventArgs e)
        {
            // Clears queued icon tasks grouped under this panel's hash code before listeners hear
            // of the close.
            ItemIconLoader.Instance.ClearTaskByGroupId(GetHashCode());
            e.Raise(this, ref Closed);
        }

        protected virtual void StartThumbDragDelta(object sender, StartThumbDragDeltaEventArgs e)
        {
            // A drag-select starts from an empty selection. Unless the mode is already Multi or
            // MultiDelete, it switches to Multi, so a drag in MultiDelete mode stays in delete
            // mode.
            ResourceItemsView.UnselectAll();
            if (ResourceSelectionMode != ResourceSelectionMode.Multi && ResourceSelectionMode != ResourceSelectionMode.MultiDelete)
            {
                ResourceSelectionMode = ResourceSelectionMode.Multi;
            }
        }

        protected void ResourceItemsViewDragSelected(object sender, DragSelectedEventArgs e)
        {
            // Each item in the drag area ends up selected exactly when SelectedCondition accepts
            // it, so items that fail the condition are actively deselected.
            foreach (var item in e.Selection)
            {
                DependencyObject container = ResourceItemsView.ItemContainerGenerator.ContainerFromItem(item);
                var selectedCondition = new SelectedCondition();
                var resourceItem = (ResourceItem)item;
                if (selectedCondition.Match(resourceItem))
                {
                    container.SetValue(Selector.IsSelectedProperty, true);
                }
                else
                {
                    container.SetValue(Selector.IsSelectedProperty, false);
                }
            }
        }

        protected virtual void ListViewDragDrop(object sender, ListViewDragDropEventArgs e)
        {
            ListViewItem dragedListViewItem = e.DragedListViewItem;
            // A drag without a source item clears any leftover drag data.
            if (dragedListViewItem == null)
            {
                _listViewItemDragDrop.DragDropDatas = null;
            }
            else
            {
                _listViewItemDragDrop.DragSource = dragedListViewItem;
                ResourceItem resourceItem = dragedListViewItem.Content as ResourceItem;
                // The dragged data is the current selection plus the dragged item if it is not
                // already in it. With A and B selected, dragging C carries [A, B, C], while
                // dragging A carries [A, B].
                List<ResourceItem> selectedResourceItems = ResourceItemsView.SelectedItems.Cast<ResourceItem>().ToList();
                if (!selectedResourceItems.Contains(resourceItem))
                    selectedResourceItems.Add(resourceItem);
                _listViewItemDragDrop.DragDropDatas = selectedResourceItems;
            }
        }

        /// <summary>
        /// Removes all three DownloadManager handlers so the singleton no longer refers to this
        /// panel.
        /// </summary>
        public virtual void Dispose()
        {
            DownloadManager.Instance.DownloadListChanged -= new EventHandler(DownloadManagerDownloadListChanged);
            DownloadManager.Instance.DownloadCompleted -= new EventHandler<DownloadCompletedEventArgs>(DownloadManagerDownloadCompleted);
            DownloadManager.Instance.AllDownloadCompleted -= new EventHandler<DownloadCompletedEventArgs>(AllDownloadManagerDownloadCompleted);
        }

        #endregion

        #region Button events

        protected void BtnSelectAllItemsClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                TextBlock txtBlock = (TextBlock)FindName("txtSelAll");
                // The label text decides the action. SELECT_ALL selects only the children visible
                // on the current page, while any other text unselects every item in the list. The
                // resulting SelectionChanged updates the count, which in turn switches the label.
                if (txtBlock.Text == SELECT_ALL)
                {
                    foreach (UIElement item in PagerPanel.CurrentShowChildren)
                    {
                        Selector.SetIsSelected(item, true);
                    }
                }
                else
                {
                    ResourceItemsView.UnselectAll();
                }
            }
        }

        #endregion

        #region Animation

        private void DisplayAnimation()
        {
            // A fresh transform per call replaces any animation still running on the old one. The
            // scale center is half of the laid-out size (Width and Height while it is 0, before
            // layout or while collapsed), so growth is about the middle of the panel.
            RenderTransform = new ScaleTransform(1, 1, (ActualWidth == 0 ? Width : ActualWidth) / 2, (ActualHeight == 0 ? Height : ActualHeight) / 2);
            Visibility = Visibility.Visible;
            // Both axes run for 300 ms and accelerate for the first 60%, which is 180 ms.
            // FillBehavior.Stop hands the scale back to the transform's base value of 1 when they
            // end.
            double duration = 300;
            DoubleAnimation scaleYAnimation = new DoubleAnimation()
            {
                AccelerationRatio = 0.6,
                From = 0,
                To = 1,
                FillBehavior = FillBehavior.Stop,
                Duration = TimeSpan.FromMilliseconds(duration)
            };
            DoubleAnimation scaleXAnimation = new DoubleAnimation()
            {
                AccelerationRatio = 0.6,
                From = 0,
                To = 1,
                FillBehavior = FillBehavior.Stop,
                Duration = TimeSpan.FromMilliseconds(duration)
            };

            RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleYAnimation);
            RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleXAnimation);
        }

        private void HideAnimation()
        {
            // Same transform setup as DisplayAnimation, so the panel shrinks toward its middle.
            RenderTransform = new ScaleTransform(1, 1, (ActualWidth == 0 ? Width : ActualWidth) / 2, (ActualHeight == 0 ? Height : ActualHeight) / 2);
            double duration = 300;
            DoubleAnimation scaleYAnimation = new DoubleAnimation()
            {
                AccelerationRatio = 0.6,
                From = 1,
                To = 0,
                FillBehavior = FillBehavior.Stop,
                Duration = TimeSpan.FromMilliseconds(duration)
            };
            DoubleAnimation scaleXAnimation = new DoubleAnimation()
            {
                AccelerationRatio = 0.6,
                From = 1,
                To = 0,
                FillBehavior = FillBehavior.Stop,
                Duration = TimeSpan.FromMilliseconds(duration)
            };
            // Only the Y animation's completion collapses the panel and raises Closed. Both
            // animations have the same duration, so they finish together.
            scaleYAnimation.Completed += (object sender, EventArgs e) =>
            {
                this.Visibility = Visibility.Collapsed;
                OnClosed(new EventArgs());
            };

            RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleYAnimation);
            RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleXAnimation);
        }

        #endregion

        protected string GetLocalResourceUserTrackAction(ResourceIndex indexInfo) 
        {
            // Categories without a case of their own fall back to the general OpenResources
            // action.
            string action = UserTrackAction.OpenResources;
            switch (indexInfo.Category)
            {
                case ResourceCategory.NetDrive:
                    action = UserTrackAction.OpenNetdriveResources;
                    break;
                case ResourceCategory.School:
                    action = UserTrackAction.OpenSchoolResources;
                    break;
                case ResourceCategory.Remote:
                    action = UserTrackAction.OpenRemoteResources;
                    break;
                case ResourceCategory.Regional:
                    action = UserTrackAction.OpenRegionResources;
                    break;
                case ResourceCategory.Provinces:
                    action = UserTrackAction.OpenProvinceResources;
                    break;
                case ResourceCategory.mileFen:
                    action = UserTrackAction.OpenMilefenResources;
                    break;
                case ResourceCategory.Demo:
                    action = UserTrackAction.UseDemoSample;
                    break;
            }
            return action;
        }

        protected string GetNetworkResourceUserTrackAction(ResourceIndex indexInfo)
        {
            // Categories without a case, including mileFen and Demo, fall back to the general
            // DownloadResources action.
            string action = UserTrackAction.DownloadResources;
            switch (indexInfo.Category)
            {
                case ResourceCategory.NetDrive:
                    action = UserTrackAction.DownloadNetdriveResources;
                    break;
                case ResourceCategory.School:
                    action = UserTrackAction.DownloadSchoolResources;
                    break;
                case ResourceCategory.Regional:
                    action = UserTrackAction.DownloadRegionResources;
                    break;
                case ResourceCategory.Provinces:
                    action = UserTrackAction.DownloadProvinceResources;
                    break;
                case ResourceCategory.Remote:
                    action = UserTrackAction.DownloadRemoteResources;
                    break;
            }
            return action;
        }

        public virtual void Open(bool withAnimation = true)
        {
            // Each opening starts with no items selected.
            ResourceItemsView.UnselectAll();
            if (withAnimation)
            {
                DisplayAnimation();
            }
            else
            {
                Visibility = Visibility.Visible;
            }
        }

        public void Close(bool withAnimation = true)
        {
            // Runs on the panel's UI thread, so it can be called from any thread. With animation,
            // Closed is raised about 300 ms later from the animation's Completed handler; without
            // animation it is raised at once.
            Dispatcher.Invoke(new Action(() =>
            {
                if (withAnimation)
                {
                    HideAnimation();
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                    OnClosed(new EventArgs());
                }
            }));
        }

    }
}
