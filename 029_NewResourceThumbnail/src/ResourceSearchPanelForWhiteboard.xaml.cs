/*
 * Hosts a word-search results panel that wraps a SearchView, shows the keywords to choose from in
 * CmbKeywords, and switches the search between Chinese and English through two radio buttons. The
 * constructor creates the SearchView, subscribes to its selection, path and search-state events,
 * and passes it to the base class as ResourceView. Keyword or filter choices are forwarded to
 * SearchView.QueryResource, and state changes are marshalled to the UI thread to drive the
 * "searching" tip and the "more" button. Each language remembers its last keyword index so that a
 * later ReQueryResource can restore it. When resources are opened, the panel raises the base
 * selection event, records the files and sends usage tracking for each item by its source type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Dictionary;
using IMEHandWriting;
using Model;
using NewResourceThumbnail.Event;
using NewResourceThumbnail.ViewModel;
using UserTrackService;
using VirLib.Model;
using WhiteboardModel;
using FileSource = WhiteboardModel.FileSource;
using Resource = VirLib.Model.Resource;
using SW = System.Windows;

namespace NewResourceThumbnail
{
    /// <summary>
    /// Interaction logic for ResourceSearchPanelForWhiteboard.xaml
    /// </summary>
    [TemplatePart(Name = "PART_ResourcePager", Type = typeof(ResourcePager))]
    [TemplatePart(Name = "PART_ResourceItemsView", Type = typeof(ListView))]
    public partial class ResourceSearchPanelForWhiteboard : ResourceSearchPanelBase
    {
        #region properties

        /// <summary>
        /// Backing store for Keywords; the constructor assigns a fresh empty collection, so
        /// bindings see an instance from the start.
        /// </summary>
        public static readonly DependencyProperty KeywordsProperty =
            DependencyProperty.Register("Keywords",
                                        typeof(ObservableCollection<string>),
                                        typeof(ResourceSearchPanelForWhiteboard));

        /// <summary>
        /// Defaults to true, so the language buttons are enabled unless a caller turns them off.
        /// </summary>
        public static readonly DependencyProperty CanChangeSearchLanguageProperty =
            DependencyProperty.Register("CanChangeSearchLanguage",
                                        typeof(bool),
                                        typeof(ResourceSearchPanelForWhiteboard),
                                        new PropertyMetadata(true));


        /// <summary>
        /// Holds the latest state reported by the SearchView; it is written only on the dispatcher
        /// thread in SearchViewResourceSearchStateChanged.
        /// </summary>
        public static readonly DependencyProperty SearchStateProperty =
            DependencyProperty.Register("SearchState",
                                        typeof(SearchState),
                                        typeof(ResourceSearchPanelForWhiteboard));

        /// <summary>
        /// Registered with SearchLanguagePropertyChanged as its change callback; ReQueryResource
        /// reads this value to pick which remembered keyword index to restore.
        /// </summary>
        public static readonly DependencyProperty SearchLanguageProperty =
            DependencyProperty.Register("SearchLanguage",
                                        typeof(IMEHandWriting.RecognizeLanguage),
                                        typeof(ResourceSearchPanelForWhiteboard),
                                        new PropertyMetadata(SearchLanguagePropertyChanged));

        /// <summary>
        /// Default of 14 matches the value LoadThemes sets again once the panel is loaded.
        /// </summary>
        public static readonly DependencyProperty LanguageFontSizeProperty =
            DependencyProperty.Register("LanguageFontSize",
                                        typeof(int),
                                        typeof(ResourceSearchPanelForWhiteboard),
                                        new UIPropertyMetadata(14));

        /// <summary>
        /// Default font name string, later replaced in LoadThemes by the configured resource font.
        /// </summary>
        public static readonly DependencyProperty LanguageFontFamilyProperty =
            DependencyProperty.Register("LanguageFontFamily",
                                        typeof(string),
                                        typeof(ResourceSearchPanelForWhiteboard),
                                        new UIPropertyMetadata("Microsoft YaHei"));

        /// <summary>
        /// Keyword index remembered for the Chinese search, saved when the user switches to
        /// English; -1 means nothing is remembered and ReQueryResource falls back to index 0.
        /// </summary>
        int OldSelectIndex_Cn = -1;
        /// <summary>
        /// Keyword index remembered for the English search, saved when the user switches to
        /// Chinese; -1 means nothing is remembered.
        /// </summary>
        int OldSelectIndex_En = -1;
        /// <summary>
        /// Explicit delegate field behind SearchLanguageChanged, so the radio-button handlers can
        /// pass it by ref to EventArgExtensions.Raise.
        /// </summary>
        private EventHandler<SearchLanguageChangedEventArgs> _searchLanguageChanged;

        /// <summary>
        /// 切换搜索语言时触发
        /// </summary>
        public event EventHandler<SearchLanguageChangedEventArgs> SearchLanguageChanged
        {
            add { _searchLanguageChanged += value; }
            remove { _searchLanguageChanged -= value; }
        }

        /// <summary>
        /// 选择其他关键词时触发，参数为原关键词和所选关键词
        /// </summary>
        public event RoutedEventHandler ChangeWaitingSelectWordEvent;

        /// <summary>
        /// Optional ink-search state; the language handlers check it for null and mark its
        /// CurrentAction as a language change.
        /// </summary>
        public WordSearchInkData wordSearchInkdata { get; set; }

        private void SearchPanelResourceItemsSelected(object sender, ResourceItemsSelectedEventArgs e)
        {
        }

        private void SearchPanelSearchLanguageChanged(object sender, SearchLanguageChangedEventArgs e)
        {
        }

        /// <summary>
        /// One-shot flag read by ReQueryResource: true resets the keyword choice to index 0, false
        /// restores the per-language index. ReQueryResource sets it back to true, so a caller must
        /// set false again before each call that should restore.
        /// </summary>
        public bool NeedReQueryResource
        {
            get { return this.needReQueryResource; }

            set { this.needReQueryResource = value; }
        }

        private static void SearchLanguagePropertyChanged(DependencyObject sender,
                                                          DependencyPropertyChangedEventArgs e)
        {
        }

        public override Thumb DragHeader
        {
            get { return TbmDragHeader; }
        }

        public override Thumb DragBottom
        {
            get { return TbmDragBottom; }
        }

        public Grid CoverCanvas
        {
            get { return coverCanvas; }
        }

        public override ObservableCollection<string> Keywords
        {
            get { return (ObservableCollection<string>)GetValue(KeywordsProperty); }
            protected set { SetValue(KeywordsProperty, value); }
        }

        public bool CanChangeSearchLanguage
        {
            get { return (bool)GetValue(CanChangeSearchLanguageProperty); }
            set { SetValue(CanChangeSearchLanguageProperty, value); }
        }

        public IMEHandWriting.RecognizeLanguage SearchLanguage
        {
            get { return (RecognizeLanguage)GetValue(SearchLanguageProperty); }
            set { SetValue(SearchLanguageProperty, value); }
        }

        internal SearchState SearchState
        {
            get { return (SearchState)GetValue(SearchStateProperty); }
            set { SetValue(SearchStateProperty, value); }
        }

        /// <summary>
        /// Read straight from the SearchView. The keyword handlers compare against it to avoid
        /// querying a keyword that is already showing.
        /// </summary>
        public string OriginalKeyword
        {
            get { return _searchView.OriginalKeyword; }
        }

        public int LanguageFontSize
        {
            get { return (int)GetValue(LanguageFontSizeProperty); }
            set { SetValue(LanguageFontSizeProperty, value); }
        }

        public string LanguageFontFamily
        {
            get { return (string)GetValue(LanguageFontFamilyProperty); }
            set { SetValue(LanguageFontFamilyProperty, value); }
        }

        #endregion

        /// <summary>
        /// Created once in the constructor and shared by every handler. It stays null if
        /// InitializeComponent throws, which is why Dispose checks it.
        /// </summary>
        private readonly SearchView _searchView;
        private bool needReQueryResource = true;

        /// <summary>
        /// Setup runs inside a try block. A failure is logged rather than thrown, so the panel may
        /// exist without its SearchView or event hookups.
        /// </summary>
        public ResourceSearchPanelForWhiteboard()
        {
            try
            {
                Logger.Log.Info("Start Create ResourceSearchPanel{0} {1}", DateTime.Now, DateTime.Now.Millisecond);
                InitializeComponent();
                // Binding the panel to itself lets the XAML bind to the dependency properties
                // declared above.
                this.DataContext = this;
                Keywords = new ObservableCollection<string>();
                _searchView = new SearchView();
                _searchView.ResourceItemsSelected += SearchViewResourceItemsSelected;
                _searchView.CurrentPathChanged += SearchViewCurrentPathChanged;
                _searchView.ResourceSearchStateChanged += SearchViewResourceSearchStateChanged;

                // Hands the SearchView to the base class, which then works with it as the panel's
                // resource view.
                ResourceView = _searchView;
                this.RdbtnCn.PreviewMouseLeftButtonDown += RdbtnCn_PreviewMouseLeftButtonDown;
                this.RdbtnEn.PreviewMouseLeftButtonDown += RdbtnEn_PreviewMouseLeftButtonDown;

                this.BtnSearchMore.Click += BtnSearchMoreClick;

                this.Loaded += ResourceSearchPanel_Loaded;
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Create ResourceSearchPanel Error[{0}]", ex.Message);
            }
        }

        /// <summary>
        /// Runs on preview mouse-down, before the radio button changes, so it acts only when
        /// Chinese is not yet checked. Clicking the already-checked button raises nothing and logs
        /// no tracking.
        /// </summary>
        void RdbtnCn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (RdbtnCn.IsChecked == null || RdbtnCn.IsChecked == false)
            {
                // The combo still shows the English keyword list at this point, so its index is
                // saved as the English choice. Example: English index 3 is selected, the user
                // clicks Chinese, and OldSelectIndex_En becomes 3.
                OldSelectIndex_En = CmbKeywords.SelectedIndex;
                EventArgExtensions.Raise(new SearchLanguageChangedEventArgs(RecognizeLanguage.PRC_S), sender,
                                         ref _searchLanguageChanged);
                if (wordSearchInkdata != null)
                {
                    wordSearchInkdata.CurrentAction = WordSearchAction.ChangeLanguage;
                }
                UserTrackService.UserTracking.Instance.FeatureTrack(EnumApplicationId.Whiteboard, UserTrackMoodule.WordSearch, UserTrackAction.SwitchLanguage, "中文");
            }
        }

        /// <summary>
        /// Mirror of the Chinese handler: it acts only when English is not yet checked, and it
        /// saves the current index as the Chinese choice before raising the English language
        /// change.
        /// </summary>
        void RdbtnEn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (RdbtnEn.IsChecked == null || RdbtnEn.IsChecked == false)
            {
                OldSelectIndex_Cn = CmbKeywords.SelectedIndex;
                EventArgExtensions.Raise(new SearchLanguageChangedEventArgs(RecognizeLanguage.English), sender,
                                         ref _searchLanguageChanged);
                if (wordSearchInkdata != null)
                {
                    wordSearchInkdata.CurrentAction = WordSearchAction.ChangeLanguage;
                }
                UserTrackService.UserTracking.Instance.FeatureTrack(EnumApplicationId.Whiteboard, UserTrackMoodule.WordSearch, UserTrackAction.SwitchLanguage, "英文");
            }
        }

        /// <summary>
        /// Localized texts and fonts are applied on Loaded rather than in the constructor, so the
        /// named XAML elements and the configuration are available by then.
        /// </summary>
        void ResourceSearchPanel_Loaded(object sender, RoutedEventArgs e)
        {
            //更改资源搜索面板界面语言
            LoadThemes();
        }

        /// <summary>
        /// Queues the update onto the panel's dispatcher, so the SearchView can raise this event
        /// from any thread. The handler returns without waiting for the UI to change.
        /// </summary>
        void SearchViewResourceSearchStateChanged(object sender, ResourceSearchStateChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(
                                  () =>
                                  {
                                      this.SearchState = e.SearchState;
                                      // None and Searching show the spinner image and the
                                      // "searching" text, and hide both the result message and the
                                      // "more" button.
                                      if (SearchState == NewResourceThumbnail.SearchState.None ||
                                          this.SearchState == NewResourceThumbnail.SearchState.Searching)
                                      {
                                          this.BtnSearchMore.Visibility = Visibility.Collapsed;
                                          SearchTipPanel.Visibility = Visibility.Visible;
                                          this.TxtSearchTip.Visibility = Visibility.Collapsed;
                                          this.SearchImageTip.Visibility = Visibility.Visible;
                                          this.TxtSearching.Visibility = Visibility.Visible;
                                      }
                                      else if (this.SearchState == NewResourceThumbnail.SearchState.PartComplete)
                                      {
                                          // PartComplete shows the "more" button only if the panel
                                          // itself is visible, because the button copies the
                                          // panel's Visibility value.
                                          this.BtnSearchMore.Visibility = this.Visibility;
                                      }

                                      // Every finished or stopped state (PartComplete, Complete,
                                      // Aborted, Error) replaces the spinner with the message
                                      // carried in the event. PartComplete therefore runs both
                                      // blocks.
                                      if (this.SearchState == NewResourceThumbnail.SearchState.PartComplete || this.SearchState == NewResourceThumbnail.SearchState.Complete ||
                                          this.SearchState == NewResourceThumbnail.SearchState.Aborted || this.SearchState == NewResourceThumbnail.SearchState.Error)
                                      {
                                          this.SearchImageTip.Visibility = Visibility.Hidden;
                                          this.TxtSearchTip.Text = e.Message;
                                          this.TxtSearching.Visibility = Visibility.Hidden;
                                          SearchTipPanel.Visibility = Visibility.Visible;
                                          this.TxtSearchTip.Visibility = Visibility.Visible;
                                      }

                                      Console.WriteLine("SearchState:{0}", this.SearchState);
                                  }));
        }

        /// <summary>
        /// Closing the panel releases the search first and then lets the base class finish closing.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Dispose();
            base.OnClosed(e);
        }

        public override void Dispose()
        {
            base.Dispose();
            if (this._searchView != null)
            {
                // The running search is aborted before the SearchView is disposed, and only then
                // are this panel's handlers detached from it.
                this._searchView.AbortSearch();
                this._searchView.Dispose();
                this._searchView.ResourceItemsSelected -= SearchViewResourceItemsSelected;
                this._searchView.CurrentPathChanged -= SearchViewCurrentPathChanged;
                this._searchView.ResourceSearchStateChanged -= SearchViewResourceSearchStateChanged;
            }
            // Clears the bound keyword list and detaches every handler the constructor attached,
            // so the controls no longer call back into this panel.
            Keywords.Clear();
            this.RdbtnCn.PreviewMouseLeftButtonDown -= RdbtnCn_PreviewMouseLeftButtonDown;
            this.RdbtnEn.PreviewMouseLeftButtonDown -= RdbtnEn_PreviewMouseLeftButtonDown;

            this.BtnSearchMore.Click -= BtnSearchMoreClick;

            this.Loaded -= ResourceSearchPanel_Loaded;

            base.Dispose();
        }

        private void SearchViewResourceItemsSelected(object sender, ResourceItemsSelectedEventArgs e)
        {
            OnResourceItemsSelected(e);
        }

        private void SearchViewCurrentPathChanged(object sender, EventArgs e)
        {
            // Any change of the SearchView's current path drops the selection back to single-item
            // mode.
            ResourceSelectionMode = ResourceSelectionMode.Single;
        }

        private void CmbFilterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Requeries only when a new filter arrives and it differs from the SearchView's
            // current filter. Both sides are cast to ResourceItemFilter, so an item of another
            // type would throw here.
            if (e.AddedItems.Count > 0 && (ResourceItemFilter)_searchView.Filter != (ResourceItemFilter)e.AddedItems[0])
            {
                _searchView.CmbFilterSelectionChanged(e.AddedItems[0]);
                // After the filter changes, the SearchView's original keyword is searched again,
                // so the results reflect the new filter.
                _searchView.QueryResource(_searchView.OriginalKeyword);
            }
        }

        private void ResourcePagerPageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            // Clears the list selection on every page change, so items picked on one page are not
            // carried to the next.
            this.ResourceItemsView.UnselectAll();
        }

        private void CmbKeywordsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Index 0 is treated as the starting keyword. Only picking another entry is
                // tracked and raises ChangeWaitingSelectWordEvent.
                if (CmbKeywords.SelectedIndex != 0)
                {
                    UserTrackService.UserTracking.Instance.FeatureTrack(EnumApplicationId.Whiteboard,
                                            UserTrackMoodule.WordSearch,
                                            UserTrackAction.WordSearch_ChangeKeywordSelection,
                                            string.Empty);
                    if (ChangeWaitingSelectWordEvent != null)
                    {
                        // The event argument is a two-item array: item 0 holds the SearchView's
                        // OriginalKeyword and item 1 the combo's newly selected value, sent as the
                        // RoutedEventArgs source.
                        string selected = _searchView.OriginalKeyword.Clone().ToString();
                        string ori = CmbKeywords.SelectedValue.ToString();
                        object[] param = new object[2];
                        param[0] = selected;
                        param[1] = ori;
                        ChangeWaitingSelectWordEvent(this, new RoutedEventArgs(null, param));
                    }
                }

                // Skips the query when the chosen text already equals the SearchView's original
                // keyword, so reselecting the current keyword starts no new search.
                if (_searchView.OriginalKeyword != e.AddedItems[0].ToString())
                {
                    _searchView.QueryResource(e.AddedItems[0].ToString());
                }
            }
        }

        void BtnSearchMoreClick(object sender, RoutedEventArgs e)
        {
            // The button is hidden before more results are requested. The state handler shows it
            // again only when a later PartComplete state arrives.
            this.BtnSearchMore.Visibility = Visibility.Collapsed;
            _searchView.SearchMore();
        }

        private void CmbKeywordsDropDownOpened(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            // Looks up the template's PART_Popup. If the template has no such part, the default
            // placement is kept.
            Popup popup = comboBox.Template.FindName("PART_Popup", comboBox) as Popup;
            if (popup != null)
            {
                popup.Placement = PlacementMode.Custom;
                popup.CustomPopupPlacementCallback = PlaceKeywordsPopup;
            }
        }

        public override void Open(bool withAnimation = true)
        {
            base.Open(withAnimation);
        }

        private CustomPopupPlacement[] PlaceKeywordsPopup(Size popupSize, Size targetSize, Point offset)
        {
            // Centers the popup horizontally under the combo box. Example: a 200-wide popup under
            // a 120-wide box gives x = -(200-120)/2 = -40, so it overhangs 40 on each side, and y
            // = the box height places it just below.
            var placement = new CustomPopupPlacement(new Point(-(popupSize.Width - targetSize.Width) / 2, targetSize.Height), PopupPrimaryAxis.Vertical);
            var customPopupPlacements = new[] { placement };
            return customPopupPlacements;
        }

        /// <summary>
        /// The argument is not used. The method only sets CmbKeywords.SelectedIndex and the
        /// per-language memory, and it runs no query directly.
        /// </summary>
        public void ReQueryResource(string orginalKeyword)
        {
            if (needReQueryResource)
            {
                // The normal path starts again from keyword index 0 and forgets both remembered
                // indices.
                CmbKeywords.SelectedIndex = 0;
                OldSelectIndex_Cn = -1;
                OldSelectIndex_En = -1;
            }
            else
            {
                // Restore path: picks the index remembered for the current SearchLanguage, or 0
                // when it is -1. Example: OldSelectIndex_Cn = 2 with a Chinese search selects
                // index 2.
                if (SearchLanguage == RecognizeLanguage.English)
                    CmbKeywords.SelectedIndex = ((OldSelectIndex_En == -1) ? 0 : OldSelectIndex_En);
                else
                    CmbKeywords.SelectedIndex = ((OldSelectIndex_Cn == -1) ? 0 : OldSelectIndex_Cn);
            }
            // Reset so the restore path applies to this one call only.
            needReQueryResource = true;
        }

        /// <summary>
        /// Callers of the base QueryResource go through the keyword-index logic above instead of
        /// querying the SearchView directly.
        /// </summary>
        public override void QueryResource(string keyWords)
        {
            ReQueryResource(keyWords);
        }

        /// <summary>
        /// An empty list does nothing. Otherwise the selection event is raised with the word-search
        /// source first, and the files are recorded afterwards.
        /// </summary>
        protected override void OpenResources(List<ResourceItem> resources)
        {
            if (resources.Count > 0)
            {
                OnResourceItemsSelected(new ResourceItemsSelectedEventArgs(resources, FileSource.WordSearchProgram));
                OpenedFileRecorder.Instance.RecordOpenedFiles(resources);
            }
        }

        /// <summary>
        /// Sends one tracking record per item, and the branch order decides which record that is. A
        /// ResourceIndex source is checked before the item's BaseResourceType. Poem, Matts and
        /// EnWord items log only when their source has the matching type. The FileSystemInfo and
        /// Resource branches apply only to items of none of those three types. A null list logs
        /// nothing.
        /// </summary>
        protected override void FeatureTrack(List<ResourceItem> resources)
        {
            var enumAppID = GlobalVariables._resExlporerOwner;
            if (resources != null)
            {
                foreach (ResourceItem resItem in resources)
                {
                    if (resItem.SourceData is ResourceIndex)
                    {
                        ResourceIndex resIndex = (ResourceIndex)resItem.SourceData;
                        // Default parameter text: the category, type and usage enums as their
                        // integer values, plus the book code.
                        string actionParam = string.Format("资源来源:{0},资源类型:{1},资源用途:{2},课程信息:{3}", ((int)resIndex.Category).ToString(), ((int)resIndex.ResourceType).ToString(), ((int)resIndex.Usage).ToString(), resIndex.Book.Code);

                        string track_ActionType = string.Empty;
                        // Network resources are logged with usage code 2 and local ones with code
                        // 3. Each kind takes its action name from its own helper.
                        if (resItem.IsNetworkResource)
                        {
                            track_ActionType = GetNetworkResourceUserTrackAction(resIndex);
                            UserTrackService.UserTracking.Instance.FeatureTrack(enumAppID,
                                                    UserTrackMoodule.WordSearch,
                                                    track_ActionType, actionParam);

                            UserTrackService.UserTracking.Instance.FileUsage(enumAppID,
                                                                              UserTrackMoodule.WordSearch,
                                                                              resIndex, 2);
                        }
                        else
                        {
                            track_ActionType = GetLocalResourceUserTrackAction(resIndex);
                            // For local platform-category resources, the parameter becomes only
                            // the file extension, or an empty string when the file does not exist
                            // on disk.
                            if (resIndex.Category == ResourceCategory.PlatForm)
                            {
                                actionParam = File.Exists(resIndex.ResourceFile) ? new FileInfo(resIndex.ResourceFile).Extension : string.Empty;
                            }

                            UserTrackService.UserTracking.Instance.FeatureTrack(enumAppID,
                                                    UserTrackMoodule.WordSearch,
                                                    track_ActionType, actionParam);

                            UserTrackService.UserTracking.Instance.FileUsage(enumAppID,
                                                                              UserTrackMoodule.WordSearch,
                                                                              resIndex, 3);
                        }

                    }
                    else if (resItem.BaseResourceType == BaseResourceType.Poem)
                    {
                        if (resItem.SourceData is WhiteboardModel.Poem)
                        {
                            WhiteboardModel.Poem poem = resItem.SourceData as WhiteboardModel.Poem;
                            UserTrackService.UserTracking.Instance.FeatureTrack(enumAppID,
                                                    UserTrackMoodule.WordSearch,
                                                    UserTrackAction.WordSearch_UsePoemCard,
                                                    poem.PoemName);

                            UserTrackService.UserTracking.Instance.FileUsage2(enumAppID, UserTrackMoodule.WordSearch, string.Empty, "诗歌对答", ".poem", ResourceUsage.PersonalOffice, 3);
                        }
                    }
                    else if (resItem.BaseResourceType == BaseResourceType.Matts)
                    {
                        if (resItem.SourceData is FileSystemInfo)
                        {
                            FileSystemInfo fi = resItem.SourceData as FileSystemInfo;
                            UserTrackService.UserTracking.Instance.FeatureTrack(enumAppID,
                                                    UserTrackMoodule.WordSearch,
                                                    UserTrackAction.WordSearch_UseMatts,
                                                    fi.Name);

                            UserTrackService.UserTracking.Instance.FileUsage2(enumAppID, UserTrackMoodule.WordSearch, string.Empty, "笔顺库", ".swf", ResourceUsage.PersonalOffice, 3);
                        }
                    }
                    else if (resItem.BaseResourceType == BaseResourceType.EnWord)
                    {
                        if (resItem.SourceData is WordItem)
                        {
                            var enWordItem = resItem.SourceData as WordItem;
                            UserTrackService.UserTracking.Instance.FeatureTrack(enumAppID,
                                                    UserTrackMoodule.WordSearch,
                                                    UserTrackAction.WordSearch_UseEnWord,
                                                    enWordItem.Word);

                            UserTrackService.UserTracking.Instance.FileUsage2(enumAppID, UserTrackMoodule.WordSearch, string.Empty, "英文词典", string.Empty, ResourceUsage.PersonalOffice, 3);
                        }
                    }
                    else if (resItem.SourceData is FileSystemInfo)
                    {
                        var fileSystemInfo = resItem.SourceData as FileSystemInfo;
                        // Files or folders with no extension are skipped entirely, so nothing is
                        // tracked for them.
                        if (!string.IsNullOrEmpty(fileSystemInfo.Extension))
                        {
                            UserTrackService.UserTracking.Instance.FeatureTrack(enumAppID,
                                                    UserTrackMoodule.WordSearch,
                                                    UserTrackAction.WordSearch_UseUDiskResources,
                                                    fileSystemInfo.Extension);

                            UserTrackService.UserTracking.Instance.FileUsage2(enumAppID, UserTrackMoodule.WordSearch, string.Empty, "U盘资源", fileSystemInfo.Extension, ResourceUsage.PersonalOffice, 3);
                        }
                    }
                    else if (resItem.SourceData is Resource)
                    {
                        Resource resource = (Resource)resItem.SourceData;
                        // The extension is taken from the resource title as if it were a file
                        // name, because FileInfo only parses the string here.
                        string extension = new FileInfo(resource.Title).Extension;

                        UserTrackService.UserTracking.Instance.FeatureTrack(enumAppID,
                                                UserTrackMoodule.WordSearch,
                                                UserTrackAction.UseVirLabResources,
                                                resource.Title);

                        UserTrackService.UserTracking.Instance.FileUsage2(enumAppID, UserTrackMoodule.WordSearch, resource.Title, "虚拟实验", extension, ResourceUsage.PersonalOffice, 3);
                    }
                }
            }
        }


        /// <summary>
        /// Each text comes from a configuration lookup and its ToString(). Any exception is caught
        /// and logged, and it stops all later assignments, so the elements after the failing one
        /// keep their XAML values.
        /// </summary>
        private void LoadThemes()
        {
            try
            {                
                //界面语言信息
                this.LanguageFontSize = 14;
                this.LanguageFontFamily = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail",
                                                              "ResThCtrl_ResLib_txt", "font").ToString();
                this.tb_AISearch.Text = WhiteboardModel.GlobalVariables.GetResourceByConfig(
                    "WordSearch", "Intelligentsearch_txt").ToString();
                this.txt_SearchMore.Text = WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch",
                    "MoreRes_txt").ToString();
                
                this.txtMulti.Text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail",
                    "SelectMultRes_txt").ToString();
                this.txtCancel.Text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail",
                    "Cancel_txt").ToString();
                this.txtSelAll.Text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail",
                    "SeleteAllRes_txt").ToString();
                this.txt_RdbtnCn.Text = WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch", "CN_txt")
                    .ToString();
                this.txt_RdbtnEn.Text = WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch", "EN_txt")
                    .ToString();
                this.TxtSearching.Text = WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch",
                    "searching_txt").ToString();
                this.txtNoResources.Text = WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch",
                    "NoSearchResult_txt").ToString();

                //界面语言字体
                this.tb_AISearch.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch", "Intelligentsearch_txt",
                                                                       "font") as FontFamily;
                this.BtnSearchMore.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch", "MoreRes_txt", "font") as
                    FontFamily;
                this.PART_BtnSelectAllResource.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch", "SeleteAllRes_txt", "font") as
                    FontFamily;
                this.RdbtnCn.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch", "CN_txt", "font") as FontFamily;
                this.RdbtnEn.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch", "EN_txt", "font") as FontFamily;
                this.CmbFilter.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Allclassify_txt", "font") as
                    FontFamily;
                this.txtCancel.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Cancel_txt", "font") as
                    FontFamily;
                this.txtSelAll.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SeleteAllRes_txt",
                                                                       "font") as FontFamily;
                this.txtMulti.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SelectMultRes_txt", "font")
                    as FontFamily;
                this.txt_RdbtnCn.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch", "CN_txt", "font") as FontFamily;
                this.txt_RdbtnEn.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch", "EN_txt", "font") as FontFamily;
                this.txt_SearchMore.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch", "MoreRes_txt", "font") as
                    FontFamily;
                this.TxtSearching.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch", "searching_txt", "font") as
                    FontFamily;
                this.txtNoResources.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch", "NoSearchResult_txt", "font") as
                    FontFamily;
                this.TxtSearchTip.FontFamily =
                    WhiteboardModel.GlobalVariables.GetResourceByConfig("WordSearch", "searching_txt", "font") as
                    FontFamily;

                //维语主题特殊处理
                if (ApplicationConfig.Theme.ToLower().Equals("uighur"))
                {
                    TxtSearchTip.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                    this.txt_SearchMore.FontSize = 14;
                    this.TxtSearchTip.FontSize = 14;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("ResourceSearchPanel.LoadThemes Error[{0}]", ex.Message);
            }
        }
    }

}
