/*
 * Hosts a resource library panel that shows one category of resources at a time and keeps a single
 * view object per category in a cache that is filled on first use. Setting the ViewCategory
 * dependency property runs ShowCategroyChanged, which fetches or creates the view, hands it the
 * pager size, reapplies its filter and sort to the shared ListView and stores the page index of
 * the view being left. Each created view's events are wired back here, where some are re-raised as
 * this panel's public events and others reset the selection mode to Single. Catalog changes reset
 * paging on the cached catalog-driven views. Multi-select commands open, download, display or hand
 * off deletion of the selected items, and the tracking methods report what was used.
 */
using Model;
using NewResourceThumbnail.Common;
using NewResourceThumbnail.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using UserTrackService;
using VirLib.Model;
using WhiteboardModel;

namespace NewResourceThumbnail
{
	/// <summary>
	/// Interaction logic for ResourcePanel.xaml
	/// </summary>
	[TemplatePart(Name = "PART_ResourceItemsView", Type = typeof(ListView))]
	[TemplatePart(Name = "PART_ResourcePager", Type = typeof(ResourcePager))]
	public partial class ResourcePanel : ResourcePanelBase
	{
		#region public event

		/// <summary>
		/// Re-raised to the host: DriveListChanged after RefreshDriveList, the three Display events
		/// from the side buttons, the three Start events forwarded from DemoView, and
		/// OnDeleteResources from the MultiDelete command.
		/// </summary>
		public event EventHandler<DriveListChangedEventArgs> DriveListChanged;
		public event EventHandler<SongAreaEventArgs> SongAreaDisplay;
		public event EventHandler<MoreResourcesDisplayArgs> MoreResourcesDisplay;
		public event EventHandler<CentralLibraryResourceDisplayArgs> CentralLibraryResourceDisplay;
		public event EventHandler<StartReadTrackArgs> OnStartReadTrack;
		public event EventHandler<StartKuDouGameArgs> OnStartKuDouGame;
		public event EventHandler<StartMediaRetrievalArgs> OnStartMediaRetrival;
		public event EventHandler<DeleteResourcesEventArgs> OnDeleteResources;

		#endregion

		public bool needOpenResourcePanel { get; set; }

		/// <summary>
		/// Callback for ViewCategory, so it runs only when the value actually changes. It reads
		/// panel.ResourceView.PageIndex before swapping views, so ResourceView must already be set;
		/// ResourcePanel_IsVisibleChanged assigns it on first visibility.
		/// </summary>
		private static void ShowCategroyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var panel = (ResourcePanel)sender;
			//u盘的文件系统监控 需要关闭
			if (e.OldValue != DependencyProperty.UnsetValue && (ViewCategory)e.OldValue == ViewCategory.UDisk)
			{
				// Leaving the USB category turns that view's file-system watching off. The cast
				// relies on the cache holding a UDiskView, which holds because switching to UDisk
				// always adds one.
				var view = (UDiskView)panel.ResourceViewCache[ViewCategory.UDisk];
				view.SetFileSystemWatch(false);
			}
			var category = (ViewCategory)e.NewValue;

			// Views are created once per category and reused, so a view's directory, filter, sort
			// and page survive switching away and back.
			if (!panel.ResourceViewCache.ContainsKey(category))
			{
				panel.ResourceViewCache.Add(category, panel.CreateResourceView(category));
			}
			var resourceView = panel.ResourceViewCache[category];

			// Only these two categories reload on every switch; other cached views keep showing
			// what they already had.
			switch (category)
			{
				case ViewCategory.DownLoaded:
					((DownLoadedView)resourceView).RefreshView(1, 15);
					break;
				case ViewCategory.UDisk:
					((UDiskView)resourceView).Refresh();
					break;
			}

			// Clears the previous view's filter and sort descriptions so they are not applied to
			// the new view's items.
			panel.ResourceItemsView.Items.Filter = null;
			panel.ResourceItemsView.Items.SortDescriptions.Clear();

			// The old page index is captured before ResourceView is replaced and is written back
			// to the old view below.
			int oldpageIndex = panel.ResourceView.PageIndex;
			ViewCategory oldCategory = (ViewCategory)e.OldValue;
			panel.ResourceView = resourceView;
			// Handed on before the filter and sort below, which may query a page again.
			resourceView.PageSize = panel.PagerPanel.PageSize;

			// Stores the old page index on the old view, so for example leaving Cloud on page 3
			// leaves 3 in the cached Cloud view's PageIndex.
			if ((panel.ResourceViewCache.Keys.Contains(oldCategory)) && (panel.ResourceViewCache[oldCategory] != null))
			{
				panel.ResourceViewCache[oldCategory].PageIndex = oldpageIndex;
			}
			// 筛选条件
			if (resourceView.CanFilter)
			{
				panel.FilterConditionChanged(panel.ResourceSelectionMode, resourceView.Filter);
			}
			// 排序条件
			if (resourceView.CanSort)
			{
				if (resourceView is DemoView)
				{
					var dview = (DemoView)resourceView;
					panel.SortConditionChanged(dview.SortMode, dview.SortDirection);
				}
				else
				{
					panel.SortConditionChanged(resourceView.SortMode, resourceView.SortDirection);
				}
			}

			// Every category switch ends in Single mode, so a multi-select mode never carries over
			// into another category.
			panel.ResourceSelectionMode = ResourceSelectionMode.Single;
		}

		/// <summary>
		/// Builds the view for a category and subscribes the panel's handlers. Demo,
		/// SchoolResource, Cloud, RegionResource, ProvinceResource and MyNetworkDisk also get
		/// UnSelectedResourceItem; only Demo gets ChangePage and the three Start events. Any
		/// category without its own case falls back to a plain DemoView without those extra
		/// subscriptions.
		/// </summary>
		private ResourceViewBase CreateResourceView(ViewCategory categroy)
		{
			ResourceViewBase view;
			switch (categroy)
			{
				case ViewCategory.Demo:
					{
						var demoView = new DemoView();
						demoView.ChangePage += OnChangePage;
						view = demoView;
					}
					view.UnSelectedResourceItem += this.OnResourceView_UnSelectedResourceItem;
					((DemoView)view).StartReadTrack += new EventHandler<StartReadTrackArgs>(this.StartReadTrack);
					((DemoView)view).StartKuDouGame += new EventHandler<StartKuDouGameArgs>(this.StartKuDouGame);
					((DemoView)view).StartMediaRetrieval += new EventHandler<StartMediaRetrievalArgs>(this.StartMediaRetrieval);

					break;
				case ViewCategory.UDisk:
					{
						var udiskView = new UDiskView();
						// Opens the root of the drive selected in the combo; with no selection no
						// directory is shown here, and DriveListSelectionChanged calls ShowDir
						// later.
						if (CmbDriveList.SelectedItem != null) udiskView.ShowDir(((DriveInfo)CmbDriveList.SelectedItem).RootDirectory, false);
						view = udiskView;
					}
					break;
				case ViewCategory.Poem:
					view = new PoemView();
					break;
				case ViewCategory.SchoolResource:
					view = new SchoolView();
					view.UnSelectedResourceItem += this.OnResourceView_UnSelectedResourceItem;
					break;
				case ViewCategory.Cloud:
					view = new RemoteView();
					view.UnSelectedResourceItem += this.OnResourceView_UnSelectedResourceItem;
					break;
				case ViewCategory.RegionResource:
					view = new RegionView();
					view.UnSelectedResourceItem += this.OnResourceView_UnSelectedResourceItem;
					break;
				case ViewCategory.ProvinceResource:
					view = new ProvinceView();
					view.UnSelectedResourceItem += this.OnResourceView_UnSelectedResourceItem;
					break;
				case ViewCategory.MyNetworkDisk:
					view = new NetworkDriveView();
					view.UnSelectedResourceItem += this.OnResourceView_UnSelectedResourceItem;
					break;
				case ViewCategory.DownLoaded:
					view = new DownLoadedView();
					break;
				case ViewCategory.PresetResources:
					view = new PresetResourcesView();
					break;
				case ViewCategory.VirtualExperiment:
					view = new VirtualLabView();
					break;
				default:
					view = new DemoView();
					break;
			}
			// All four handlers are attached to every view, whatever its category.
			view.ResourceItemsSelected += this.OnResourceItemsSelected;
			view.CurrentPathChanged += this.ResourceViewCurrentPathChanged;
			view.DelCompleted += this.OnDelCompleted;
			view.OnSortDesRefresh += this.view_OnSortDesRefresh;
			return view;

		}

		/// <summary>
		/// Clears the selected state on the ListView container that displays the given item.
		/// </summary>
		private void OnResourceView_UnSelectedResourceItem(object sender, UnSelectedResourceItemEventArgs e)
		{
			Selector.SetIsSelected(ResourceItemsView.ItemContainerGenerator.ContainerFromItem(e.ResourceItem), false);
		}

		/// <summary>
		/// Forwards DemoView's event with its original sender; with no subscriber nothing happens.
		/// </summary>
		private void StartReadTrack(object sender, StartReadTrackArgs e)
		{
			if (this.OnStartReadTrack != null)
			{
				this.OnStartReadTrack(sender, e);
			}
		}

		private void StartKuDouGame(object sender, StartKuDouGameArgs e)
		{
			if (this.OnStartKuDouGame != null)
			{
				this.OnStartKuDouGame(sender, e);
			}
		}

		private void StartMediaRetrieval(object sender, StartMediaRetrievalArgs e)
		{
			if (this.OnStartMediaRetrival != null)
			{
				this.OnStartMediaRetrival(sender, e);
			}
		}

		/// <summary>
		/// Any directory change inside a view drops back to Single selection.
		/// </summary>
		private void ResourceViewCurrentPathChanged(object sender, EventArgs e)
		{
			ResourceSelectionMode = ResourceSelectionMode.Single;
		}

		// ReSharper disable once UnusedParameter.Local
		private void OnDelCompleted(object sender, DelCompletedArgs e)
		{
			// Dispatcher.Invoke runs the reset on the panel's UI thread and blocks the caller
			// until it finishes, so it works whichever thread raises DelCompleted. This is what
			// ends MultiDelete, which the multi-select command leaves active.
			Dispatcher.Invoke(new Action(() =>
			{
				// 执行完操作需要将状态设为单选
				ResourceSelectionMode = ResourceSelectionMode.Single;
			}));
		}

		/// <summary>
		/// Turns the waiting indicator on through a toolbar message, then calls the base overload
		/// with the same arguments; the catch block of OpenResources is the shown place that turns
		/// it off.
		/// </summary>
		private void OnResourceItemsSelected(object sender, ResourceItemsSelectedEventArgs e)
		{
			//打开资源加载动画
			var data = new WaitingUIArgs();
			data.IsVisible = true;
			GlobalVariables.Instance.SendToolBarMessage(this, ToolBarNotifyKey.SetWaitingUI.ToString(), data);

			OnResourceItemsSelected(e);
		}

		#region 其他 ！！

		/// <summary>
		/// Only DemoView raises ChangePage; first and last page commands are passed to the pager
		/// and any other command is ignored.
		/// </summary>
		private void OnChangePage(object sender, ChangePageEventArgs args)
		{
			switch (args.ChangePageCmd)
			{
				case ChangePageCmdType.FirstPage:
					PART_ResourcePager.FirstPage();
					break;
				case ChangePageCmdType.LastPage:
					PART_ResourcePager.LastPage();
					break;
			}
		}

		private IntPtr mainHandler { get; set; }

		/// <summary>
		/// Default 14; LoadThemes sets it to 14 in both theme branches.
		/// </summary>
		public static readonly DependencyProperty LanguageFontSizeProperty = DependencyProperty.Register("LanguageFontSize", typeof(int), typeof(ResourcePanel), new UIPropertyMetadata(14));
		public int LanguageFontSize
		{
			get { return (int)GetValue(LanguageFontSizeProperty); }
			set { SetValue(LanguageFontSizeProperty, value); }
		}
		/// <summary>
		/// Overwritten by LoadThemes with the text of the configured font resource.
		/// </summary>
		public static readonly DependencyProperty LanguageFontFamilyProperty = DependencyProperty.Register("LanguageFontFamily", typeof(string), typeof(ResourcePanel), new UIPropertyMetadata("Microsoft YaHei"));
		public string LanguageFontFamily
		{
			get { return (string)GetValue(LanguageFontFamilyProperty); }
			set { SetValue(LanguageFontFamilyProperty, value); }
		}

		/// <summary>
		/// Created on first access; the key is the category and each category holds at most one
		/// view.
		/// </summary>
		internal Dictionary<ViewCategory, ResourceViewBase> ResourceViewCache
		{
			get { return _resourceViewsCache ?? (_resourceViewsCache = new Dictionary<ViewCategory, ResourceViewBase>()); }
		}

		/// <summary>
		/// Exposed without a setter; RefreshDriveList clears and refills this same collection
		/// instead of replacing it.
		/// </summary>
		public static readonly DependencyProperty DriveListProperty = DependencyProperty.Register("DriveList", typeof(ObservableCollection<DriveInfo>), typeof(ResourcePanel), new PropertyMetadata(new ObservableCollection<DriveInfo>()));
		public ObservableCollection<DriveInfo> DriveList
		{
			get { return (ObservableCollection<DriveInfo>)GetValue(DriveListProperty); }
		}

		/// <summary>
		/// WPF calls ShowCategroyChanged only when the new value differs, so assigning the current
		/// category again does not rebuild or refresh the view.
		/// </summary>
		public static readonly DependencyProperty ViewCategoryProperty = DependencyProperty.Register("ViewCategory", typeof(ViewCategory), typeof(ResourcePanel), new PropertyMetadata(ShowCategroyChanged));

		public ViewCategory ViewCategory
		{
			get { return (ViewCategory)GetValue(ViewCategoryProperty); }
			set { SetValue(ViewCategoryProperty, value); }
		}

		private Dictionary<ViewCategory, ResourceViewBase> _resourceViewsCache;

		/// <summary>
		/// The constructor subscribes to the header thumb so that dragging the panel closes the
		/// catalog popup.
		/// </summary>
		public Thumb DragHeader { get { return TmbDragHeader; } }

		public Thumb DragBottom { get { return TmbDragBottom; } }

		/// <summary>
		/// 当前目录下的书名
		/// </summary>
		public static readonly DependencyProperty BookTitleProperty = DependencyProperty.Register("BookTitle", typeof(string), typeof(ResourcePanel), new UIPropertyMetadata(string.Empty));

		/// <summary>
		/// Set on the UI thread by CourseCatalogChangedHandler when the ebook catalog changes.
		/// </summary>
		public string BookTitle
		{
			get { return (string)GetValue(BookTitleProperty); }
			set { SetValue(BookTitleProperty, value); }
		}

		/// <summary>
		/// Holds BookTitle shortened by Helper.ShortedStr with a limit of 20.
		/// </summary>
		public static readonly DependencyProperty BookTitleShortedProperty = DependencyProperty.Register("BookTitleShorted", typeof(string), typeof(ResourcePanel), new UIPropertyMetadata(string.Empty));
		public string BookTitleShorted
		{
			get { return (string)GetValue(BookTitleShortedProperty); }
			set { SetValue(BookTitleShortedProperty, value); }
		}

		/// <summary>
		/// Passed to RegisterService in the constructor; CourseCatalogChangedHandler checks for
		/// this type as sender to decide whether to update the book titles.
		/// </summary>
		public EbookCourseCatalogSynch EbookCourseCatalogSynchTrigger
		{
			get { return _ebookCourseCatalogSynchTrigger; }
		}


		#endregion


		private readonly EbookCourseCatalogSynch _ebookCourseCatalogSynchTrigger = new EbookCourseCatalogSynch();

		/// <summary>
		/// Lets ResourcePanel_IsVisibleChanged create the default network-disk view on only one
		/// occasion.
		/// </summary>
		private bool _isFirstLoad = true;

		/// <summary>
		/// InitializeComponent must run first because SetVersion and the subscriptions below touch
		/// named XAML elements. DataContext is the panel itself, so XAML bindings resolve against
		/// its dependency properties.
		/// </summary>
		public ResourcePanel(IntPtr handle)
		{
			InitializeComponent();
			SetVersion();
			DataContext = this;
			this.Loaded += ResourcePanel_Loaded;
			mainHandler = handle;

			this.IsVisibleChanged += ResourcePanel_IsVisibleChanged;

			//注册服务
			CourseCatalogManager.CourseCatalog.RegisterService(PnlCourseCatalog, _ebookCourseCatalogSynchTrigger, CourseCatalogChangedHandler);

			// A click on the panel and a preview click on the header both go through the same
			// handler, which closes the catalog popup unless the click is inside it.
			MouseLeftButtonDown += ResourcePanel_MouseLeftButtonDown;
			DragHeader.PreviewMouseLeftButtonDown += ResourcePanel_MouseLeftButtonDown;
			DragHeader.DragDelta += DragHeader_DragDelta;
			BtnDownloadingList.Click += this.BtnDownloadingList_Click;
			//如果为800*600分辨率
			if (GlobalVariables.Instance.Is800600Resolution)
			{
				// At 800x600 the pager shows 7 page buttons.
				this.PART_ResourcePager.PageButtonCount = 7;
			}
			//监测课程目录菜单
			this.PreviewMouseLeftButtonDown += ResourcePanel_PreviewMouseLeftButtonDown;

			// The virtual lab selector drives the list filter while the virtual lab view is shown.
			this.stack_VirLab.ViewChangeEvent += new EventHandler<VirLabChangeViewEventArgs>(stack_VirLab_ViewChangeEvent);
			btnLogin.Click += btnLogin_Click;
		}

		/// <summary>
		/// After a successful login only the network-disk view is refreshed, since
		/// RefreshCurrentResourceView ignores other views.
		/// </summary>
		private void btnLogin_Click(object sender, RoutedEventArgs e)
		{
			if (LoginService.Instance.Login())
			{
				RefreshCurrentResourceView();
			}
		}

		/// <summary>
		/// Builds the filter key as phase and subject joined by a bar, e.g. phase "A" and subject
		/// "B" give "A|B"; the event is ignored unless VirtualLabView is current.
		/// </summary>
		void stack_VirLab_ViewChangeEvent(object sender, VirLabChangeViewEventArgs e)
		{
			if (this.ResourceView is VirtualLabView)
			{
				string str = e.Phase + "|" + e.Subject;
				this.ResourceItemsView.Items.Filter = this.ResourceView.HandleFilter(this.ResourceSelectionMode, str);
			}
		}

		/// <summary>
		/// A click outside the visible downloading list shrinks its height to 0 over 200 ms and
		/// then hides it. Because of FillBehavior.Stop the height returns to its base value when
		/// the animation ends, so the completion callback sets Hidden to keep it out of view; if
		/// ActualHeight is still 0 the animation starts from Height.
		/// </summary>
		void ResourcePanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (this.downloadingListCtrl.Visibility == Visibility.Visible)
			{
				//判断鼠标移动条件
				//1.鼠标不在窗口内
				var size = new Size(downloadingListCtrl.ActualWidth, downloadingListCtrl.ActualHeight);
				// The rectangle starts at 0,0 in the list's own coordinates, matching
				// Mouse.GetPosition relative to the list; for a 200x300 list a click at (-5, 10)
				// is outside and closes it.
				if (!new Rect(size).Contains(Mouse.GetPosition(this.downloadingListCtrl)))
				{
					//动画特效
					AnimationHelper.SizePropertyAnimation(this.downloadingListCtrl, "Height", this.downloadingListCtrl.ActualHeight == 0 ? this.downloadingListCtrl.Height : this.downloadingListCtrl.ActualHeight, 0, TimeSpan.FromMilliseconds(200), FillBehavior.Stop, (s, ev) =>
					{
						//Storyboard特效结束
						this.downloadingListCtrl.Visibility = Visibility.Hidden;
					});
				}
			}
		}

		/// <summary>
		/// Loaded can fire again each time the panel rejoins the visual tree, which reruns
		/// LoadThemes.
		/// </summary>
		private void ResourcePanel_Loaded(object sender, RoutedEventArgs e)
		{
			LoadThemes();
		}

		/// <summary>
		/// Hides entry points by configuration: empty server URLs hide the more-resources and
		/// central-library panels. Branch "sngl" hides school resources; "std" and "lite" hide each
		/// category button whose data is absent; any other branch hides preset resources. If a data
		/// check throws, the error is logged and later checks are skipped, e.g. a failure on School
		/// leaves the regional and province buttons visible.
		/// </summary>
		private void SetVersion()
		{
			//外部服务器地址为空
			if (string.IsNullOrEmpty(GlobalVariables.Instance.MoreResourcesServerUrl))
			{
				pnlMoreResouces.Visibility = Visibility.Collapsed;
			}
			if (string.IsNullOrEmpty(GlobalVariables.Instance.CentralLibraryResourceServerUrl))
			{
				pnlCentralLibraryResource.Visibility = Visibility.Collapsed;
			}
			string prodBranch = ApplicationConfig.ProductBranch;

			if (prodBranch == "sngl")
			{
				rbtnSchoolResources.Visibility = Visibility.Collapsed;
			}
			else if (prodBranch == "std" || prodBranch == "lite")
			{
				try
				{
					if (!DataAccess.Instance.ResourceExist(ResourceCategory.mileFen)) rbtnPresetResources.Visibility = Visibility.Collapsed;
					if (!DataAccess.Instance.ResourceExist(ResourceCategory.School)) rbtnSchoolResources.Visibility = Visibility.Collapsed;
					if (!DataAccess.Instance.ResourceExist(ResourceCategory.Regional)) rbtnRegionalResources.Visibility = Visibility.Collapsed;
					if (!DataAccess.Instance.ResourceExist(ResourceCategory.Provinces)) rbtnProvinceResources.Visibility = Visibility.Collapsed;
				}
				catch (System.Exception e)
				{
					Logger.Log.Error("SetVersion Error[{0}].", e.Message);
				}
			}
			else
			{
				rbtnPresetResources.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Dragging the header closes the catalog popup.
		/// </summary>
		private void DragHeader_DragDelta(object sender, DragDeltaEventArgs e)
		{
			PnlCourseCatalog.PullbackPopPanel();
		}

		/// <summary>
		/// Closes the catalog popup only when the click lands outside it.
		/// </summary>
		private void ResourcePanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			//判断是否是点出目录
			bool iscatalog = UIHelper.ClickInElements(e, this.PnlCourseCatalog);
			if (!iscatalog)
			{
				PnlCourseCatalog.PullbackPopPanel();
			}
		}

		/// <summary>
		/// IsVisibleChanged fires on both show and hide. The first time, with no network-disk view
		/// cached, it creates that view and assigns ResourceView directly, without going through
		/// ViewCategory, so ShowCategroyChanged does not run for it. That assignment gives
		/// ShowCategroyChanged a view to read the page index from later.
		/// </summary>
		private void ResourcePanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// 避免第一次加载显示异常
			if (_isFirstLoad && !this.ResourceViewCache.ContainsKey(ViewCategory.MyNetworkDisk))
			{
				var view = this.CreateResourceView(ViewCategory.MyNetworkDisk);
				this.ResourceViewCache.Add(ViewCategory.MyNetworkDisk, view);
				this.ResourceView = view;
				_isFirstLoad = false;
			}

			PnlCourseCatalog.PullbackPopPanel();
		}

		/// <summary>
		/// Disposes the cached views of six categories (MyNetworkDisk, Demo, SchoolResource, Cloud,
		/// ProvinceResource and RegionResource), each only if it was ever created.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			//监控文件系统变化，退出关闭监控
			ResourceViewBase resourceview = null;
			if (this.ResourceViewCache.ContainsKey(ViewCategory.MyNetworkDisk))
			{
				resourceview = this.ResourceViewCache[ViewCategory.MyNetworkDisk];
				resourceview.Dispose();
			}
			if (this.ResourceViewCache.ContainsKey(ViewCategory.Demo))
			{
				resourceview = this.ResourceViewCache[ViewCategory.Demo];
				resourceview.Dispose();
			}
			if (this.ResourceViewCache.ContainsKey(ViewCategory.SchoolResource))
			{
				resourceview = this.ResourceViewCache[ViewCategory.SchoolResource];
				resourceview.Dispose();
			}
			if (this.ResourceViewCache.ContainsKey(ViewCategory.Cloud))
			{
				resourceview = this.ResourceViewCache[ViewCategory.Cloud];
				resourceview.Dispose();
			}
			if (this.ResourceViewCache.ContainsKey(ViewCategory.ProvinceResource))
			{
				resourceview = this.ResourceViewCache[ViewCategory.ProvinceResource];
				resourceview.Dispose();
			}
			if (this.ResourceViewCache.ContainsKey(ViewCategory.RegionResource))
			{
				resourceview = this.ResourceViewCache[ViewCategory.RegionResource];
				resourceview.Dispose();
			}
		}

		#region command event

		/// <summary>
		/// 筛选条件选择改变
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CmbFilterSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Uses only the first newly selected item; a selection change that adds nothing, such
			// as clearing, leaves the filter as it is.
			if (e.AddedItems.Count > 0)
			{
				this.FilterConditionChanged(this.ResourceSelectionMode, e.AddedItems[0]);
			}
		}

		private void CmbSortModeSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The sender must be an ExComboBox, since its SortDirection is paired with the newly
			// selected mode. Commands are requeried even when nothing was added.
			var combox = (ExComboBox)sender;
			if (e.AddedItems.Count > 0)
			{
				var sortmode = (ResourceItemSortMode)e.AddedItems[0];
				var direction = combox.SortDirection;
				this.SortConditionChanged(sortmode, direction);
			}
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Reuses the currently selected sort mode with the new direction; with no mode selected
		/// the change is ignored.
		/// </summary>
		private void CmbSortModeSortDirectionChanged(object sender, SortDirectionChangedEventArgs e)
		{
			var combox = (ExComboBox)sender;
			if (combox.SelectedItem != null)
			{
				var sortmode = (ResourceItemSortMode)combox.SelectedItem;
				this.SortConditionChanged(sortmode, e.Direction);
			}
		}

		/// <summary>
		/// The view turns mode and direction into SortDescriptions; null leaves the list unsorted.
		/// The same descriptions are stored for the current directory type, so
		/// view_OnSortDesRefresh can restore them when the view returns to that kind of directory.
		/// </summary>
		private void SortConditionChanged(ResourceItemSortMode sortMode, SortDirection direction)
		{
			this.ResourceItemsView.Items.SortDescriptions.Clear();
			var sortDes = this.ResourceView.HandleSort(sortMode, direction);
			if (sortDes != null)
			{
				foreach (var item in sortDes)
				{
					this.ResourceItemsView.Items.SortDescriptions.Add(item);
				}
			}
			if (this.ResourceView.CurrentHistoryDir != null)
				this.ResourceView.SubViewCacheManager.ResetSubViewCache(this.ResourceView.CurrentHistoryDir.DirType, sortDes);
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Restores the sort stored for the current directory type; with no current directory or
		/// nothing stored, the list stays unsorted.
		/// </summary>
		private void view_OnSortDesRefresh(object sender, EventArgs e)
		{
			this.ResourceItemsView.Items.SortDescriptions.Clear();
			if (this.ResourceView.CurrentHistoryDir != null)
			{
				var sortDes = this.ResourceView.SubViewCacheManager.GetSubViewCache(this.ResourceView.CurrentHistoryDir.DirType);
				if (sortDes != null)
				{
					foreach (var item in sortDes)
					{
						this.ResourceItemsView.Items.SortDescriptions.Add(item);
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Toggles the downloading list open or closed by animating its height.
		/// </summary>
		private void BtnDownloadingList_Click(object sender, RoutedEventArgs e)
		{
			AnimationHelper.AniToggleToolbar(this.downloadingListCtrl, ToolbarToggleMode.Height);
		}
		//u盘磁盘列表选择改变
		private void DriveListSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Shows the chosen drive's root only while the USB view is current; otherwise the
			// selection is just kept for when that view is created.
			if (e.AddedItems.Count > 0)
			{
				var drive = e.AddedItems[0] as DriveInfo;
				if (drive != null && this.ResourceView is UDiskView)
				{
					((UDiskView)this.ResourceView).ShowDir(drive.RootDirectory, false);
				}
			}
		}

		/// <summary>
		/// Runs synchronously on the UI thread and rebuilds DriveList from the ready drives only;
		/// e.g. three drives with one not ready leave two. The visibility bindings of the combo and
		/// the USB button are re-read by hand, because the property keeps the same collection and
		/// raises no change. Selecting index 0 when nothing was selected triggers
		/// DriveListSelectionChanged.
		/// </summary>
		public void RefreshDriveList(ObservableCollection<DriveInfo> driveList)
		{
			Dispatcher.Invoke(new Action(() =>
			{
				DriveList.Clear();
				foreach (var item in driveList)
				{
					if (item.IsReady)
					{
						DriveList.Add(item);
					}
				}
				EventArgExtensions.Raise(new DriveListChangedEventArgs(this.DriveList), this, ref DriveListChanged);
				var exp = BindingOperations.GetBindingExpressionBase(this.CmbDriveList, VisibilityProperty);
				if (exp != null) exp.UpdateTarget();
				exp = BindingOperations.GetBindingExpressionBase(this.RdbtnUDisk, VisibilityProperty);
				if (exp != null) exp.UpdateTarget();
				//如果有U盘 且原来没有选中U盘 默认选中第一个
				if (DriveList.Count > 0 && this.CmbDriveList.SelectedItem == null)
				{
					this.CmbDriveList.SelectedIndex = 0;
				}
			}));
		}

		/// <summary>
		/// Only a change coming from the ebook trigger updates the book titles, and that happens on
		/// the UI thread. Every catalog-driven view already cached (school, cloud, province, region
		/// and preset) is reset to page 0 before ChangeCourse receives the new catalog; views not
		/// created yet are skipped.
		/// </summary>
		private void CourseCatalogChangedHandler(object sender, CourseCatalogChangedEventArgs args)
		{

			//不管是哪个目录体系变更,都需要更新当前教材目录
			if (sender is EbookCourseCatalogSynch)
			{
				Dispatcher.Invoke(new Action(() =>
				{
					BookTitle = args.CatalogInfo.BookInfo.Title;
					BookTitleShorted = Helper.ShortedStr(BookTitle, 20);
				}));
			}

			if (ResourceViewCache.ContainsKey(ViewCategory.SchoolResource))
			{
				var view = (SchoolView)ResourceViewCache[ViewCategory.SchoolResource];
				view.PageIndex = 0;
				view.ChangeCourse(args);
			}

			if (ResourceViewCache.ContainsKey(ViewCategory.Cloud))
			{
				var view = (RemoteView)ResourceViewCache[ViewCategory.Cloud];
				view.PageIndex = 0;
				view.ChangeCourse(args);
			}

			if (ResourceViewCache.ContainsKey(ViewCategory.ProvinceResource))
			{
				var view = (ProvinceView)ResourceViewCache[ViewCategory.ProvinceResource];
				view.PageIndex = 0;
				view.ChangeCourse(args);
			}

			if (ResourceViewCache.ContainsKey(ViewCategory.RegionResource))
			{
				var view = (RegionView)ResourceViewCache[ViewCategory.RegionResource];
				view.PageIndex = 0;
				view.ChangeCourse(args);
			}

			if (ResourceViewCache.ContainsKey(ViewCategory.PresetResources))
			{
				var view = (PresetResourcesView)ResourceViewCache[ViewCategory.PresetResources];
				view.PageIndex = 0;
				view.ChangeCourse(args);
			}
		}

		/// <summary>
		/// The radio button's Content is the filter key, applied only when the current view
		/// supports pinyin filtering.
		/// </summary>
		private void RdbtnFilterByPinYinChecked(object sender, RoutedEventArgs e)
		{
			var r = sender as RadioButton;
			if (r != null && this.ResourceView != null && this.ResourceView.CanFilterByPinYin)
			{
				this.ResourceItemsView.Items.Filter = this.ResourceView.HandleFilter(this.ResourceSelectionMode, r.Content);
			}
		}

		/// <summary>
		/// The button is unchecked at once so it behaves like a push button. The song passed on
		/// carries fixed Grade and BookVer values, and the use is then reported to tracking.
		/// </summary>
		private void BtnMusicAreaClick(object sender, RoutedEventArgs e)
		{
			btnMusicArea.IsChecked = false;
			var args = new SongAreaEventArgs();
			var s = new WhiteboardModel.Song();
			s.Grade = "100E";
			s.BookVer = "100";
			args.Song = s;
			EventArgExtensions.Raise(args, this, ref SongAreaDisplay);
			UserTracking.Instance.FeatureTrack(Model.EnumApplicationId.SynchronousResource, UserTrackMoodule.ResourcesLibrary, UserTrackAction.UseMusicArea, string.Empty);
		}

		/// <summary>
		/// Same push-button pattern: uncheck, raise the display event with empty arguments, then
		/// report the use.
		/// </summary>
		private void BtnCentralLibraryResourceClick(object sender, RoutedEventArgs e)
		{
			btnCentralLibraryResource.IsChecked = false;
			var args = new CentralLibraryResourceDisplayArgs();
			EventArgExtensions.Raise(args, this, ref CentralLibraryResourceDisplay);
			UserTracking.Instance.FeatureTrack(Model.EnumApplicationId.SynchronousResource, UserTrackMoodule.ResourcesLibrary, UserTrackAction.UseCentralLibraryResource, string.Empty);
		}

		/// <summary>
		/// Same push-button pattern as the other side buttons.
		/// </summary>
		private void BtnMoreResoucesClick(object sender, RoutedEventArgs e)
		{
			btnMoreResouces.IsChecked = false;
			var args = new MoreResourcesDisplayArgs();
			EventArgExtensions.Raise(args, this, ref MoreResourcesDisplay);
			UserTracking.Instance.FeatureTrack(Model.EnumApplicationId.SynchronousResource, UserTrackMoodule.ResourcesLibrary, UserTrackAction.UseMoreResouces, string.Empty);
		}

		/// <summary>
		/// Clears the selection first so items selected on the old page do not stay selected, then
		/// lets the view load the new page with the pager's size.
		/// </summary>
		private void ResourcePagerPageIndexChanged(object sender, PageIndexChangedEventArgs e)
		{
			this.ResourceItemsView.UnselectAll();
			this.ResourceView.HandlePager(e.NewPageIndex, this.PagerPanel.PageSize);
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// The "uighur" theme, compared case-insensitively, raises the left-list fonts to 16, makes
		/// the no-resources text and login button right-to-left and swaps in the alternate login
		/// text. Any exception, such as a null theme or a font resource that is not a FontFamily,
		/// is logged and stops the remaining assignments.
		/// </summary>
		private void LoadThemes()
		{
			try
			{
				string skintype = ApplicationConfig.Theme;
				if (skintype.ToLower() == "uighur")
				{
					var fontsize = 16;
					//左侧列表
					txtNetDriveRes.FontSize = fontsize;//个人网盘资源
					txtSchoolRes.FontSize = fontsize;//本校资源
					txtCloudRes.FontSize = fontsize;//云服务资源
					txtPoemRes.FontSize = fontsize;//诗歌对答
					txtMusicArea.FontSize = fontsize;//音乐专区
					txtDemoRes.FontSize = fontsize;//样例资源
					txtCenterLibRes.FontSize = fontsize;//中央资源库
					txtMoreRes.FontSize = fontsize;//其他资源
					txtUDiskRes.FontSize = fontsize;//U盘资源
					txtPresetRes.FontSize = fontsize;//预置资源
					LanguageFontSize = 14;
					txtAll.FontSize = this.LanguageFontSize;
					// Stores the text of the configured font resource, whereas the lines further
					// down cast the same kind of value to FontFamily.
					LanguageFontFamily = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "ResThCtrl_ResLib_txt", "font").ToString();
					//无资源显示提示txt 用于uighur语言
					txtNoResources.FlowDirection = FlowDirection.RightToLeft;

					this.btnTbLogin.FlowDirection = FlowDirection.RightToLeft;
					this.btnTbLogin.FontSize = 20;

					this.txtLogin.Visibility = Visibility.Collapsed;
					this.txtLoginUighur.Visibility = Visibility.Visible;
					this.txtLoginUighur.FontSize = 16;
				}
				else
				{
					this.txtLogin.Visibility = Visibility.Visible;
					this.txtLoginUighur.Visibility = Visibility.Collapsed;
					LanguageFontSize = 14;
					txtAll.FontSize = this.LanguageFontSize;
					LanguageFontFamily = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "ResThCtrl_ResLib_txt", "font").ToString();
				}
				// Texts for both theme branches come from the "ResourceThumbnail" section by key.
				this.txtResLibTitle.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "ResThCtrl_ResLib_txt").ToString();
				txtNetDriveRes.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "mydisc_txt").ToString();
				txtSchoolRes.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "schoolRes_txt").ToString();
				txtCloudRes.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "cloudRes_txt").ToString();
				txtPoemRes.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "poetry").ToString();
				txtMusicArea.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "music").ToString();
				txtDemoRes.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "demo").ToString();
				txtCenterLibRes.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "CCTVRes_txt").ToString();
				txt_btnVirtualExperiment.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "VirLab_txt").ToString();
				txtMoreRes.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "OtherRes_txt").ToString();
				txtUDiskRes.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "uDisk").ToString();
				txtNoResources.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "CannontFindeRes_txt").ToString();

				this.txtLogin.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "txtLogin").ToString();//登录云账号
				this.txtLoginUighur.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "txtLogin").ToString();//登录云账号
				this.btnTbLogin.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "btnTbLogin").ToString();//用户10秒免登录

				txtResManage.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "ManageRes_txt").ToString();
				txtMulti.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SelectMultRes_txt").ToString();
				txtCancel.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Cancel_txt").ToString();
				txtSelAll.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SeleteAllRes_txt").ToString();
				txtAll.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "All_txt").ToString();

				//右侧列表资源分类方式
				txtPresetRes.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "preset2").ToString();
				txtCountyRes.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "areaRes_txt").ToString();
				txtProvinceRes.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "provinceRes_txt").ToString();
				// Each cast throws InvalidCastException if the configured value is not a
				// FontFamily, ending the method in the catch block.
				txtResLibTitle.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "ResThCtrl_ResLib_txt", "font");
				//左侧列表
				txtNetDriveRes.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "mydisc_txt", "font");
				txtSchoolRes.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "schoolRes_txt", "font");
				txtCloudRes.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "cloudRes_txt", "font");
				txtPoemRes.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "poemanswer_txt", "font");
				txtMusicArea.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "musicArea_txt", "font");
				txtDemoRes.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "showExample_txt", "font");
				txtCenterLibRes.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "CCTVRes_txt", "font");
				txtMoreRes.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "OtherRes_txt", "font");
				txt_btnVirtualExperiment.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "VirLab_txt", "font");
				txtUDiskRes.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "UDiskRes_txt", "font");
				txtNoResources.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "CannontFindeRes_txt", "font");


				this.txtLogin.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "txtLogin", "font");//登录云账号
				this.txtLoginUighur.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "txtLogin", "font");//登录云账号
				this.btnTbLogin.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "btnTbLogin", "font");//用户10秒免登录
				//右侧列表
				txtResManage.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "ManageRes_txt", "font");
				txtCancel.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Cancel_txt", "font");
				txtSelAll.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SeleteAllRes_txt", "font");
				txtAll.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "All_txt", "font");
				txtMulti.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SelectMultRes_txt", "font");

				//列表资源分类方式
				txtPresetRes.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "ResThCtrl_ifyRes_txt", "font");
				txtCountyRes.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "areaRes_txt", "font");
				txtProvinceRes.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "provinceRes_txt", "font");
			}
			catch (Exception ex)
			{
				Logger.Log.Error("ResourcePanel.LoadTheme Error:[{0}]", ex.Message);
			}
		}

		/// <summary>
		/// Switches category first, which rebuilds the view only if the category differs. Only
		/// MyNetworkDisk reloads here; every other case does nothing before the catalog is passed
		/// to SynthCatalog.
		/// </summary>
		public void ReQueryResources(ViewCategory category, CatalogInfo catalogInfo)
		{
			this.ViewCategory = category;

			var args = new CourseCatalogChangedEventArgs();
			args.CatalogInfo = catalogInfo;

			switch (category)
			{
				case ViewCategory.MyNetworkDisk:
					{
						// ResourceView is already the network-disk view, since the category switch
						// above updates it synchronously.
						ResourceView.RefreshResources();
						break;
					}
				case ViewCategory.SchoolResource:
					{
						break;
					}
				case ViewCategory.Cloud:
					{
						break;
					}
				case ViewCategory.ProvinceResource:
					{
						break;
					}
				case ViewCategory.RegionResource:
					{
						break;
					}
				default:
					{
						break;
					}

			}


			CourseCatalogManager.CourseCatalog.SynthCatalog(args);

		}

		/// <summary>
		/// Hides the music, central library and more-resources buttons.
		/// </summary>
		public void SetViewHidden()
		{
			btnMusicArea.Visibility = Visibility.Collapsed;
			btnCentralLibraryResource.Visibility = Visibility.Collapsed;
			btnMoreResouces.Visibility = Visibility.Collapsed;
		}

		public void SetViewVisible()
		{
			btnMusicArea.Visibility = Visibility.Visible;
			btnCentralLibraryResource.Visibility = Visibility.Visible;
			btnMoreResouces.Visibility = Visibility.Visible;
		}
		/// <summary>
		/// Runs the base open, then sets the side buttons for the owning application; any other
		/// owner leaves their visibility unchanged.
		/// </summary>
		public override void Open(bool withAnimation = true)
		{
			base.Open(withAnimation);
			if (GlobalVariables._resExlporerOwner == Model.EnumApplicationId.WhiteboardCourseware)
			{
				SetViewHidden();
			}
			else if (GlobalVariables._resExlporerOwner == Model.EnumApplicationId.SynchronousResource)
			{
				SetViewVisible();
			}
		}

		/// <summary>
		/// Works on the current category; a null catalog leaves args.CatalogInfo unset, and only
		/// MyNetworkDisk refreshes, guarded against a missing view.
		/// </summary>
		public void ReQueryResources(CatalogInfo catalogInfo)
		{
			var args = new CourseCatalogChangedEventArgs();
			if (catalogInfo != null)
			{
				args.CatalogInfo = catalogInfo;
			}

			switch (this.ViewCategory)
			{
				case ViewCategory.MyNetworkDisk:
					{
						if (ResourceView != null)
						{
							ResourceView.RefreshResources();
						}
						break;
					}
				case ViewCategory.SchoolResource:
					{
						break;
					}
				case ViewCategory.Cloud:
					{
						break;
					}
				case ViewCategory.ProvinceResource:
					{
						break;
					}
				case ViewCategory.RegionResource:
					{
						break;
					}
				default:
					{
						break;
					}

			}


			CourseCatalogManager.CourseCatalog.SynthCatalog(args);

		}

		/// <summary>
		/// Switching away from UDisk turns its file watching off in ShowCategroyChanged; the
		/// network-disk view is then reloaded.
		/// </summary>
		public void RemoveUSBDrive()
		{
			if (this.ViewCategory == ViewCategory.UDisk)
			{
				this.ViewCategory = ViewCategory.MyNetworkDisk;
				ResourceView.RefreshResources();
			}
		}

		/// <summary>
		/// True when any download is neither failed, cancelled nor marked IsCommitOpened; e.g.
		/// [Error, Downloading] gives true, [Cancel] or an empty list gives false.
		/// </summary>
		public bool DownloadIsBusy()
		{
			var other = new List<DownloadItem>(DownloadManager.Instance.DownloadList.Where(item => item.State != DownloadState.Error && item.State != DownloadState.Cancel && !item.IsCommitOpened));
			if (other.Count != 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Items of type File are collected first. If every item is a File, only the first is
		/// opened, and only for the six listed view types. Otherwise the File items are removed
		/// from the caller's list and the rest go to OnResourceItemsSelected. The recorder gets the
		/// list after any removal: with one File and two others it records two, with three Files it
		/// records three. An empty list does nothing.
		/// </summary>
		protected override void OpenResources(List<ResourceItem> resources)
		{
			try
			{
				if (resources.Count > 0)
				{
					List<ResourceItem> emptyFiles = new List<ResourceItem>();
					foreach (ResourceItem item in resources)
					{
						if (item.Type == ResourceItemType.File)
						{
							emptyFiles.Add(item);
						}
					}

					if (emptyFiles.Count == resources.Count)
					{
						if (ResourceView is NetworkDriveView)
							ResourceView.OpenItem(emptyFiles[0]);
						else if (ResourceView is UDiskView)
							ResourceView.OpenItem(emptyFiles[0]);
						else if (ResourceView is SchoolView)
							ResourceView.OpenItem(emptyFiles[0]);
						else if (ResourceView is RemoteView)
							ResourceView.OpenItem(emptyFiles[0]);
						else if (ResourceView is RegionView)
							ResourceView.OpenItem(emptyFiles[0]);
						else if (ResourceView is ProvinceView)
							ResourceView.OpenItem(emptyFiles[0]);
					}
					else
					{
						foreach (ResourceItem item in emptyFiles)
						{
							resources.Remove(item);
						}
						OnResourceItemsSelected(new ResourceItemsSelectedEventArgs(resources, WhiteboardModel.FileSource.LocalResources));
					}
					OpenedFileRecorder.Instance.RecordOpenedFiles(resources);
				}
			}
			catch (Exception ex)
			{
				// After a failure the waiting indicator is hidden here, since nothing else will
				// close it.
				Logger.Log.Error("OpenResources(List<ResourceItem> resources) Error[{0}].", ex.Message);
				//隐藏等待窗口
				WaitingUIArgs data = new WaitingUIArgs();
				data.IsVisible = false;
				GlobalVariables.Instance.SendToolBarMessage(this, ToolBarNotifyKey.SetWaitingUI.ToString(), data);
			}
		}

		/// <summary>
		/// MultiOpen drops the first selected item that is an operation passage link and stops
		/// looking, so from [link A, B, link C] only A is removed. MultiDownload queues a
		/// DownloadItem for each item; Multi displays them; MultiDelete hands them to the host.
		/// Except in MultiDelete, the items are tracked and the mode resets to Single; MultiDelete
		/// stays active until OnDelCompleted resets it.
		/// </summary>
		protected override void SelectMultiResourceItemCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var resources = ResourceItemsView.SelectedItems.Cast<ResourceItem>().ToList();
			if (this.ResourceSelectionMode == ResourceSelectionMode.MultiOpen)
			{
				for (int i = 0, count = resources.Count; i < count; i++)
				{
					if (resources[i].SourceData is Model.ResourceIndex)
					{
						var curresitem = resources[i].SourceData as Model.ResourceIndex;
						if (DataAccess.Instance.IsOperationPassageLink(curresitem))//如果包含di结尾，则抛弃
						{
							resources.Remove(resources[i]);
							break;
						}
					}
				}


				if (resources.Count > 0)
				{
					OnResourceItemsSelected(new ResourceItemsSelectedEventArgs(resources, WhiteboardModel.FileSource.LocalResources));
				}

			}
			else if (this.ResourceSelectionMode == ResourceSelectionMode.MultiDownload)
			{
				var items = new List<DownloadItem>();
				foreach (ResourceItem item in resources)
				{
					var dItem = new DownloadItem(item);
					items.Add(dItem);
				}

				DownloadManager.Instance.AddDownloadItems(items);
			}
			else if (this.ResourceSelectionMode == ResourceSelectionMode.Multi)
			{
				ResourcesFilesManager.DisplayResources(resources);
			}
			else if (this.ResourceSelectionMode == ResourceSelectionMode.MultiDelete)
			{

				if (OnDeleteResources != null)
				{
					OnDeleteResources(this, new DeleteResourcesEventArgs(resources));
				}

			}
			if (this.ResourceSelectionMode != ResourceSelectionMode.MultiDelete)
			{
				FeatureTrack(resources);
			}
			if (this.ResourceSelectionMode != ResourceSelectionMode.MultiDelete)
			{
				this.ResourceSelectionMode = ResourceSelectionMode.Single;
			}
		}

		/// <summary>
		/// Both overloads pass straight through to the current view.
		/// </summary>
		public void DeleteResources(List<ResourceItem> items)
		{
			ResourceView.DeleteResources(items);
		}

		public void DeleteResources(Dictionary<ResourceItem, bool> occupyDic)
		{
			ResourceView.DeleteResources(occupyDic);
		}

		/// <summary>
		/// Drag data is set only for an item that is not of type File and whose ResourceIndex, if
		/// it has one, is not an operation passage link. The payload is the current selection plus
		/// the dragged item when it is unselected, e.g. selected [A, B] and dragging C gives [A, B,
		/// C]. Other items clear the drag source and payload.
		/// </summary>
		protected override void ListViewDragDrop(object sender, ListViewDragDropEventArgs e)
		{
			var listViewItem = e.DragedListViewItem;
			if (listViewItem == null)
			{
				this._listViewItemDragDrop.DragDropDatas = null;
				return;
			}

			ResourceItem resourceItem = listViewItem.Content as ResourceItem;
			//如果是单击右边列表，e中 绑定的数据是ResouceItem ， 如果是选择文件拖动进来的，则为ListViewItem中绑定的数据为 ResourceItem
			if ((resourceItem == null || resourceItem.Type != ResourceItemType.File) &&
				(
				(resourceItem.SourceData is ResourceIndex) ?
				!DataAccess.Instance.IsOperationPassageLink((ResourceIndex)resourceItem.SourceData) : true
				))
			{
				this._listViewItemDragDrop.DragSource = listViewItem;
				var selectitems = ResourceItemsView.SelectedItems.Cast<ResourceItem>().ToList();
				if (!selectitems.Contains(resourceItem))
				{
					selectitems.Add(resourceItem);
				}
				this._listViewItemDragDrop.DragDropDatas = selectitems;

			}
			else
			{
				this._listViewItemDragDrop.DragSource = null;
				this._listViewItemDragDrop.DragDropDatas = null;
			}
		}

		/// <summary>
		/// For ResourceIndex items, links and assessment resources are skipped; the rest report
		/// numeric category, type and usage plus the book code, with usage level 2 for network
		/// items and 3 for local ones. For other items the checks run in order: USB file info, then
		/// the poem view (a hard cast to Poem), then virtual lab resources. A lab item is therefore
		/// reported only when the current view is neither UDisk nor Poem.
		/// </summary>
		protected override void FeatureTrack(List<ResourceItem> resources)
		{
			var appid = GlobalVariables._resExlporerOwner;
			//用户跟踪
			if (resources != null)
			{
				foreach (ResourceItem item in resources)
				{
					if (item.SourceData is ResourceIndex)
					{
						var indexObj = (ResourceIndex)item.SourceData;
						if (!DataAccess.Instance.IsOperationPassageLink(indexObj))//如果包含di结尾，则抛弃
						{
							if (indexObj.ResourceType != ResourceType.AssessmentResource)//如果不是题库资源才响应
							{
								var desInfo = string.Format("资源来源:{0},资源类型:{1},资源用途:{2},课程信息:{3}", ((int)indexObj.Category).ToString(), ((int)indexObj.ResourceType).ToString(), ((int)indexObj.Usage).ToString(), indexObj.Book.Code);

								var action = string.Empty;
								if (item.IsNetworkResource)
								{
									action = GetNetworkResourceUserTrackAction(indexObj);
									UserTracking.Instance.FeatureTrack(appid, UserTrackMoodule.ResourcesLibrary, action, desInfo);
									UserTracking.Instance.FileUsage(appid, UserTrackMoodule.ResourcesLibrary, indexObj, 2);
								}
								else
								{
									action = GetLocalResourceUserTrackAction(indexObj);
									if (indexObj.Category == ResourceCategory.AdvancedPPT)
									{
										// For an AdvancedPPT file "x.pptx" that exists, the
										// description becomes ".pptx"; a missing file gives an
										// empty description.
										desInfo = File.Exists(indexObj.ResourceFile) ? new FileInfo(indexObj.ResourceFile).Extension : string.Empty;
									}
									UserTracking.Instance.FeatureTrack(appid, UserTrackMoodule.ResourcesLibrary, action, desInfo);
									UserTracking.Instance.FileUsage(appid, UserTrackMoodule.ResourcesLibrary, indexObj, 3);
								}

							}
						}
					}
					else if (ResourceView is UDiskView)
					{
						FileSystemInfo info = null;
						if (item.SourceData is FileSystemInfo)
						{
							info = (FileSystemInfo)item.SourceData;
							// Entries without an extension, such as most folders, are not
							// reported; "a.pdf" reports ".pdf".
							if (!string.IsNullOrEmpty(info.Extension))
							{
								UserTracking.Instance.FeatureTrack(appid, UserTrackMoodule.ResourcesLibrary, UserTrackAction.UseUDiskResources, info.Extension);
								UserTracking.Instance.FileUsage2(appid, UserTrackMoodule.ResourcesLibrary, string.Empty, "u盘资源", info.Extension, ResourceUsage.OpenSigle, 3);
							}
						}
					}

					else if (ResourceView is PoemView)
					{
						var poemObj = (WhiteboardModel.Poem)item.SourceData;
						UserTracking.Instance.FeatureTrack(appid, UserTrackMoodule.ResourcesLibrary, UserTrackAction.UsePoemCard, poemObj.PoemName);
						UserTracking.Instance.FileUsage2(appid, UserTrackMoodule.ResourcesLibrary, poemObj.PoemName, "诗歌对答", ".poem", ResourceUsage.OpenSigle, 3);
					}
					else if(item.SourceData is VirLib.Model.Resource)
					{
						var virlabObj = (VirLib.Model.Resource)item.SourceData;
						// The extension comes from the title, so "lab.swf" gives ".swf" and a
						// title without a dot gives "".
						string ext = new FileInfo(virlabObj.Title).Extension;
						UserTracking.Instance.FeatureTrack(appid, UserTrackMoodule.ResourcesLibrary, UserTrackAction.UseVirLabResources, virlabObj.Title);
						UserTracking.Instance.FileUsage2(appid, UserTrackMoodule.ResourcesLibrary, virlabObj.Title, "虚拟实验", ext, ResourceUsage.OpenSigle, 3);
					}
				}
			}
		}

		/// <summary>
		/// 用户跟踪，打开已下载的资源时调用此方法
		/// </summary>
		/// <param name="resources"></param>
		public void FeatureTrackDownloadedResUsingData(List<WhiteboardModel.FileItemInfo> resources)
		{
			// Like the ResourceIndex branch of FeatureTrack, but every item counts as local and is
			// filed under the downloaded-resources module with usage level 3; entries that are not
			// ResourceIndex are ignored.
			var appid = GlobalVariables._resExlporerOwner;
			if (resources != null)
			{
				foreach (var item in resources)
				{
					if (item.FileObject is Model.ResourceIndex)
					{
						var indexObj = (Model.ResourceIndex)item.FileObject;
						if (!DataAccess.Instance.IsOperationPassageLink(indexObj))//如果包含di结尾，则抛弃
						{
							if (indexObj.ResourceType != ResourceType.AssessmentResource)//如果不是题库资源才响应
							{
								var desInfo = string.Format("资源来源:{0},资源类型:{1},资源用途:{2},课程信息:{3}", ((int)indexObj.Category).ToString(), ((int)indexObj.ResourceType).ToString(), ((int)indexObj.Usage).ToString(), indexObj.Book.Code);
								var action = string.Empty;
								action = GetLocalResourceUserTrackAction(indexObj);
								UserTracking.Instance.FeatureTrack(appid, UserTrackMoodule.AllDownloadedResOpen, action, desInfo);
								UserTracking.Instance.FileUsage(appid, UserTrackMoodule.AllDownloadedResOpen, indexObj, 3);
							}
						}
					}

				}
			}
		}

		/// <summary>
		/// A null list is ignored; otherwise the records go to the shared recorder.
		/// </summary>
		public void RecordOpenedFile(List<WhiteboardModel.FileItemInfo> resources)
		{
			if (resources != null)
			{
				//记录打开的文件、
				OpenedFileRecorder.Instance.RecordOpenedFiles(resources);
			}
		}

		/// <summary>
		/// Acts only on the network-disk view, resetting to Single before reloading.
		/// </summary>
		public void RefreshCurrentResourceView()
		{
			if (this.ResourceView != null && this.ResourceView is NetworkDriveView)
			{
				this.ResourceSelectionMode = ResourceSelectionMode.Single;
				this.ResourceView.RefreshResources();
			}
		}

		/// <summary>
		/// Starting a drag clears the selection and, unless already in Multi or MultiDelete,
		/// switches to Multi when isExistResources allows it; e.g. MultiOpen with resources present
		/// becomes Multi.
		/// </summary>
		protected override void StartThumbDragDelta(object sender, StartThumbDragDeltaEventArgs e)
		{
			this.ResourceItemsView.UnselectAll();
			if (this.ResourceSelectionMode != ResourceSelectionMode.Multi && this.ResourceSelectionMode != ResourceSelectionMode.MultiDelete)
			{
				this.ResourceSelectionMode = isExistResources() ? ResourceSelectionMode.Multi : this.ResourceSelectionMode;
			}
		}

		/// <summary>
		/// False when the list is empty or its only item is an operation passage link. For school,
		/// preset, remote, region and province views it is also false at root or book directory
		/// level; e.g. a SchoolView at BookDir with ten items gives false, while a network-disk
		/// view with one ordinary item gives true.
		/// </summary>
		private bool isExistResources()
		{
			bool result = true;
			if (this.ResourceView.ResourceItems.Count == 1 && (this.ResourceView.ResourceItems[0].SourceData is ResourceIndex))
			{
				ResourceIndex indexTemp = (ResourceIndex)this.ResourceView.ResourceItems[0].SourceData;
				if (DataAccess.Instance.IsOperationPassageLink(indexTemp))//如果包含di结尾，则抛弃
				{
					result = false;
				}
			}
			else if (this.ResourceView.ResourceItems.Count == 0)
			{
				result = false;
			}

			if(this.ResourceView is SchoolView || this.ResourceView is PresetResourcesView ||this.ResourceView is RemoteView 
				|| this.ResourceView is RegionView || this.ResourceView is ProvinceView)
			{
				if (this.ResourceView.CurrentHistoryDir.DirType == DirType.RootDir || this.ResourceView.CurrentHistoryDir.DirType == DirType.BookDir)
				{
					result = false;
				}
			}
			
			return result;
		}

	}

}
