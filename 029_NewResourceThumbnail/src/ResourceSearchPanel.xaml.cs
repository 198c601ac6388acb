/*
 * Implements a keyword search panel on top of a SearchView that runs the queries. The panel has a
 * keyword box with hint text, buttons for on-screen keyboard, voice and ink input, a category
 * filter and a pager. Searches start in BtnSearchClick or QueryResource and go to
 * _searchView.QueryResource. The view model reports back through events for search state, selected
 * items and path changes, and the panel updates its tip area, "more" button and selection mode.
 * The keyword box's foreground marks its state: Brushes.Black means real user text, and any other
 * brush means the configured hint is showing.
 */
using System;
using System.IO;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using NewResourceThumbnail.Event;
using NewResourceThumbnail.ViewModel;
using Model;
using System.Collections.Generic;
using System.Threading;
using System.Collections.ObjectModel;
using Dictionary;
using VirLib.Model;
using System.IO.MemoryMappedFiles;
using System.ComponentModel;
using UserTrackService;
using ComponentBox;
using WhiteboardModel;

namespace NewResourceThumbnail
{
    [TemplatePart(Name = "PART_ResourceItemsView", Type = typeof(ListView))]
    [TemplatePart(Name = "PART_ResourcePager", Type = typeof(ResourcePager))]
    public partial class ResourceSearchPanel : ResourceSearchPanelBase
    {       
        /// <summary>
        /// Holds the keyword list exposed through the Keywords property. It has no default value;
        /// the constructor assigns a fresh empty collection.
        /// </summary>
        public static readonly DependencyProperty KeywordsProperty = DependencyProperty.Register("Keywords", typeof(ObservableCollection<String>),
             typeof(ResourceSearchPanel));
        /// <summary>
        /// Defaults to true, so the search language can be changed unless a caller turns it off.
        /// </summary>
        public static readonly DependencyProperty CanChangeSearchLanguageProperty = DependencyProperty.Register("CanChangeSearchLanguage", typeof(Boolean),
           typeof(ResourceSearchPanel), new PropertyMetadata(true));
        /// <summary>
        /// Has no metadata, so it starts at the default SearchState value until the first
        /// state-changed event arrives.
        /// </summary>
        public static readonly DependencyProperty SearchStateProperty= DependencyProperty.Register("SearchState", typeof(SearchState), typeof(ResourceSearchPanel));        
        /// <summary>
        /// The default of 14 matches the value LoadThemes assigns again on Loaded.
        /// </summary>
        public static readonly DependencyProperty LanguageFontSizeProperty = DependencyProperty.Register("LanguageFontSize", typeof(int),
            typeof(ResourceSearchPanel), new UIPropertyMetadata(14));
        /// <summary>
        /// The default family name is replaced in LoadThemes by the configured font for the
        /// resource-library text.
        /// </summary>
        public static readonly DependencyProperty LanguageFontFamilyProperty = DependencyProperty.Register("LanguageFontFamily", typeof(string),
            typeof(ResourceSearchPanel), new UIPropertyMetadata("Microsoft YaHei"));
        /// <summary>
        /// The search view model, created once in the constructor and shared by every query, filter
        /// and paging call here. It is null only if the constructor failed before creating it,
        /// which is why Dispose checks it.
        /// </summary>
        private readonly ViewModel.SearchView _searchView;

        //当前关键词索引
        private int OldSelectIndex_Cn = -1;
        /// <summary>
        /// Stored selection indexes; -1 means nothing is selected. ReQueryResource resets both
        /// fields to -1.
        /// </summary>
        private int OldSelectIndex_En = -1;
        /// <summary>
        /// Gates the index reset in ReQueryResource; while false, that method does nothing.
        /// </summary>
        private bool needReQueryResource;
        /// <summary>
        /// 智能检索控件
        /// </summary>
        public ResourceSearchPanel()
        {
            // Any failure during construction is logged and swallowed, so a panel can exist with
            // some of the wiring below never done.
            try
            {
                Logger.Log.Info("Start Create ResourceSearchPanel{0} {1}", DateTime.Now, DateTime.Now.Millisecond);
                InitializeComponent();
                // The panel is its own DataContext, so XAML bindings resolve against the
                // dependency properties declared here.
                DataContext = this;
                Keywords = new ObservableCollection<string>();
                _searchView = new ViewModel.SearchView();
                // These three handlers are detached again in Dispose; keep the two lists in step
                // when adding one.
                _searchView.ResourceItemsSelected += SearchViewResourceItemsSelected;
                _searchView.CurrentPathChanged += SearchViewCurrentPathChanged;
                _searchView.ResourceSearchStateChanged += SearchViewResourceSearchStateChanged;
                // Hands the view model to the base class, which uses it as the panel's resource
                // view.
                ResourceView = _searchView;
                BtnSearchMore.Click += BtnSearchMoreClick;               
                // Theme text and fonts are applied on Loaded instead of here, after the template
                // parts exist.
                Loaded += ResourceSearchPanel_Loaded;             
            }
            catch (System.Exception ex)
            {
                Logger.Log.Error("Create ResourceSearchPanel Error[{0}]", ex.Message);
            }
        }

        void ResourceSearchPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks inside the keyword box itself are ignored, so typing and caret placement keep
            // working.
            if (!(e.Source is TextBox && (e.Source as TextBox).Name.Equals("keyWords")))
            {
                // Images and buttons are excluded, so clicking the keyboard, voice, ink or search
                // buttons does not take the box out of editing.
                if (!(e.Source is Image || e.Source is Button))
                {
                    this.SetKeyWordsLostFocus();
                }
            }
           
        }

        /// <summary>
        /// Ends editing of the keyword box. Disabling it makes it give up keyboard focus, and
        /// TextBoxClick enables it again. It only acts while the box is focused.
        /// </summary>
        private void SetKeyWordsLostFocus()
        {
            if (this.keyWords.IsFocused)
            {
                this.keyWords.IsEnabled = false;
                // A blank box gets the hint text back in the non-black brush, which marks it as a
                // hint for BtnSearchClick and the focus handlers.
                if (string.IsNullOrEmpty(this.keyWords.Text.Trim()))
                {
                    this.keyWords.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF666666"));
                    this.keyWords.Text = GlobalVariables.GetResourceByConfig("WordSearch", "keyWordsMessage").ToString();
                }
            }
        }

        void RdbtnCn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        void RdbtnEn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #region 载入主题
        /// <summary>
        /// Runs on each Loaded event and re-applies the configured texts and fonts.
        /// </summary>
        private void ResourceSearchPanel_Loaded(object sender, RoutedEventArgs e)
        {
            LoadThemes();
        }
        /// <summary>
        /// Maps search states to the tip area. The work is queued onto the Dispatcher so the
        /// controls are only touched on the UI thread, whichever thread raises the event.
        /// </summary>
        private void SearchViewResourceSearchStateChanged(object sender, ResourceSearchStateChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.SearchState = e.SearchState;
                // Queued or running: hides "more", shows the searching text and image, and hides
                // the previous result message.
                if (this.SearchState == SearchState.Queueing || this.SearchState == SearchState.Searching)
                {
                    this.BtnSearchMore.Visibility = System.Windows.Visibility.Hidden;
                    this.SearchTipPanel.Visibility = System.Windows.Visibility.Visible;
                    this.TxtSearchTip.Visibility = System.Windows.Visibility.Hidden;
                    this.SearchImageTip.Visibility = System.Windows.Visibility.Visible;
                    this.TxtSearching.Visibility = System.Windows.Visibility.Visible;
                }
                else if (this.SearchState == SearchState.PartComplete)
                {
                    // The "more" button copies the panel's own Visibility, so it stays hidden
                    // while the whole panel is hidden. PartComplete also falls into the block
                    // below, so the result message shows as well.
                    this.BtnSearchMore.Visibility = this.Visibility;
                }
                // Every finished outcome hides the busy indicators and shows the message carried
                // by the event.
                if (this.SearchState == SearchState.PartComplete || this.SearchState == SearchState.Complete || this.SearchState == SearchState.Aborted)
                {
                    this.SearchImageTip.Visibility = System.Windows.Visibility.Collapsed;
                    this.TxtSearchTip.Text = e.Message;
                    this.TxtSearching.Visibility = System.Windows.Visibility.Collapsed;
                    this.SearchTipPanel.Visibility = System.Windows.Visibility.Visible;
                    this.TxtSearchTip.Visibility = System.Windows.Visibility.Visible;
                }

     
                Console.WriteLine("SearchState:{0}", this.SearchState);
           
            }));
        }
        
        #region 互动屏适配新加

        public event RoutedEventHandler ChangeWaitingSelectWordEvent;

        #endregion

        #endregion

        #region Overrides
        /// <summary>
        /// Closes any open input method editor before base closing runs, so the on-screen keyboard
        /// does not outlive the panel.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            InputMethodEditor.CloseIME();
            base.OnClosed(e);
        }

        /// <summary>
        /// Base disposal runs first. Then the search is aborted before the view model is disposed,
        /// and its handlers are detached so it no longer calls back into this panel.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (_searchView != null)
            {
                _searchView.AbortSearch();
                _searchView.Dispose();
                _searchView.ResourceItemsSelected -= SearchViewResourceItemsSelected;
                _searchView.CurrentPathChanged -= SearchViewCurrentPathChanged;
                _searchView.ResourceSearchStateChanged -= SearchViewResourceSearchStateChanged;
            }
            // Clears the shared keyword collection in place, so anything bound to it sees it
            // empty.
            Keywords.Clear();          
            BtnSearchMore.Click -= BtnSearchMoreClick;
            Loaded -= ResourceSearchPanel_Loaded;
        }

        /// <summary>
        /// Exposes the template thumb used as the header drag handle to the base class.
        /// </summary>
        public override Thumb DragHeader
        {
            get { return TbmDragHeader; }
        }

        /// <summary>
        /// Exposes the template thumb used as the bottom drag handle to the base class.
        /// </summary>
        public override Thumb DragBottom
        {
            get { return TbmDragBottom; }
        }

        #region 资源覆盖Canvas

        /// <summary>
        /// Exposes the coverCanvas grid to callers so they can place content over the resource
        /// list.
        /// </summary>
        public Grid CoverCanvas
        {
            get { return coverCanvas; }
        }

        #endregion

        /// <summary>
        /// Backed by KeywordsProperty. The getter uses "as", so it returns null if the stored value
        /// is not an ObservableCollection&lt;string&gt;. Only this class and derived classes can
        /// replace the collection.
        /// </summary>
        public override ObservableCollection<String> Keywords
        {
            get
            {
                return GetValue(KeywordsProperty) as ObservableCollection<string>;
            }
            protected set { SetValue(KeywordsProperty, value); }
        }

        public bool CanChangeSearchLanguage
        {
            get { return (bool)GetValue(CanChangeSearchLanguageProperty); }
            set { SetValue(CanChangeSearchLanguageProperty, value); }
        }

        /// <summary>
        /// Internal state mirror set by SearchViewResourceSearchStateChanged; binding to it lets
        /// XAML react to the search state.
        /// </summary>
        internal SearchState SearchState
        {
            get { return (SearchState)GetValue(SearchStateProperty); }
            set { SetValue(SearchStateProperty, value); }
        }

        /// <summary>
        /// The keyword of the last query, as held by the view model. CmbFilterSelectionChanged uses
        /// it to tell whether any search has run yet.
        /// </summary>
        public string OriginalKeyword
        {
            get { return _searchView.OriginalKeyword; }
        }

        public WordSearchInkData wordSearchInkdata { get; set; }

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

        /// <summary>
        /// Re-raises the view model's selection through the base class event with the same
        /// arguments.
        /// </summary>
        private void SearchViewResourceItemsSelected(object sender, ResourceItemsSelectedEventArgs e)
        {                    
            OnResourceItemsSelected(e);                  
        }

        /// <summary>
        /// A change of current path forces single selection, which drops any multi-select mode the
        /// user had turned on.
        /// </summary>
        private void SearchViewCurrentPathChanged(object sender, EventArgs e)
        {
            ResourceSelectionMode = ResourceSelectionMode.Single;
        }

        /// <summary>
        /// Re-runs the last query under the newly chosen filter category.
        /// </summary>
        private void CmbFilterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Before any search, changing the filter only records nothing and runs no query.
            if (string.IsNullOrEmpty(_searchView.OriginalKeyword))
            {
                return;
            }
            // Re-selecting the filter already in use does not trigger a second identical query.
            if (e.AddedItems.Count > 0 && !Equals(_searchView.Filter, e.AddedItems[0]))
            {
                _searchView.CmbFilterSelectionChanged(e.AddedItems[0]);
                _searchView.QueryResource(_searchView.OriginalKeyword);
            }
        }

        /// <summary>
        /// Clears the selection on every page change, so items chosen on one page are not still
        /// selected while another page is shown.
        /// </summary>
        private void ResourcePagerPageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            ResourceItemsView.UnselectAll();
        }

        private void CmbKeywordsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Hides the button at once so it cannot be pressed twice. The state handler shows it again
        /// on the next PartComplete.
        /// </summary>
        private void BtnSearchMoreClick(object sender, RoutedEventArgs e)
        {
            this.BtnSearchMore.Visibility = System.Windows.Visibility.Hidden;
            _searchView.SearchMore();
        }

        /// <summary>
        /// Swaps the drop-down's default placement for PlaceKeywordsPopup each time it opens. If
        /// the template has no PART_Popup, the default placement is kept.
        /// </summary>
        private void CmbKeywordsDropDownOpened(object sender, EventArgs e)
        {
            var cmb = (ComboBox)sender;
            var popup = cmb.Template.FindName("PART_Popup", cmb) as System.Windows.Controls.Primitives.Popup;
            if (popup != null)
            {
                popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Custom;
                popup.CustomPopupPlacementCallback = PlaceKeywordsPopup;
            }
        }

        /// <summary>
        /// Centres the popup horizontally under the combo box. For example, a 200-wide popup under
        /// a 120-wide box gets x = -(200-120)/2 = -40 and y = the box height, so it hangs 40 units
        /// past each edge.
        /// </summary>
        private System.Windows.Controls.Primitives.CustomPopupPlacement[] PlaceKeywordsPopup(Size popupSize, Size targetSize, Point offset)
        {
            var placement = new System.Windows.Controls.Primitives.CustomPopupPlacement(new Point(-(popupSize.Width - targetSize.Width) / 2, targetSize.Height), System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical);
            var placements = new System.Windows.Controls.Primitives.CustomPopupPlacement[] { placement };
            return placements;
        }



        /// <summary>
        /// Only resets the stored selection indexes when needReQueryResource is set; it starts no
        /// query.
        /// </summary>
        public void ReQueryResource(string orginalKeyword)
        {
            if (needReQueryResource)
            {
                this.OldSelectIndex_Cn = -1;
                this.OldSelectIndex_En = -1;
            }
        }
        /// <summary>
        /// Opens the chosen items by raising the selection event tagged with the word-search
        /// source, then records them as opened. An empty list does nothing.
        /// </summary>
        protected override void OpenResources(List<ResourceItem> resources)
        {
            if (resources.Count > 0)
            {              
                OnResourceItemsSelected(new ResourceItemsSelectedEventArgs(resources,FileSource.WordSearchProgram));
                OpenedFileRecorder.Instance.RecordOpenedFiles(resources);
            }
        }

        #endregion
        /// <summary>
        /// 加载主题
        /// </summary>
        private void LoadThemes()
        {
            // A failure on any line is logged and the remaining texts and fonts keep their
            // previous values.
            try
            {
                LanguageFontSize = 14;
                LanguageFontFamily = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "ResThCtrl_ResLib_txt", "font").ToString();
                this.tb_AISearch.Text = GlobalVariables.GetResourceByConfig("WordSearch", "Intelligentsearch_txt").ToString();
                this.txt_SearchMore.Text = GlobalVariables.GetResourceByConfig("WordSearch", "MoreRes_txt").ToString();
                this.txtMulti.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SelectMultRes_txt").ToString();
                this.txtCancel.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Cancel_txt").ToString();
                this.txtSelAll.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SeleteAllRes_txt").ToString();
                this.TxtSearching.Text = GlobalVariables.GetResourceByConfig("WordSearch", "searching_txt").ToString();
                this.txtNoResources.Text = GlobalVariables.GetResourceByConfig("WordSearch", "NoSearchResult_txt").ToString();


                // Fonts are read with "as FontFamily", so a config entry of another type yields
                // null.
                this.tb_AISearch.FontFamily = GlobalVariables.GetResourceByConfig("WordSearch", "Intelligentsearch_txt", "font") as FontFamily;
                this.BtnSearchMore.FontFamily = GlobalVariables.GetResourceByConfig("WordSearch", "MoreRes_txt", "font") as FontFamily;
                this.PART_BtnSelectAllResource.FontFamily = GlobalVariables.GetResourceByConfig("WordSearch", "SeleteAllRes_txt", "font") as FontFamily;
                this.CmbFilter.FontFamily = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Allclassify_txt", "font") as FontFamily;              
                this.keyWords.FontFamily = GlobalVariables.GetResourceByConfig("WordSearch", "keyWordsMessage", "font") as FontFamily;
                this.txtCancel.FontFamily = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Cancel_txt", "font") as FontFamily;
                this.txtSelAll.FontFamily = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SeleteAllRes_txt", "font") as FontFamily;
                this.txtMulti.FontFamily = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SelectMultRes_txt", "font") as FontFamily;
                this.txt_SearchMore.FontFamily = GlobalVariables.GetResourceByConfig("WordSearch", "MoreRes_txt", "font") as FontFamily;
                this.TxtSearching.FontFamily = GlobalVariables.GetResourceByConfig("WordSearch", "searching_txt", "font") as FontFamily;
                this.txtNoResources.FontFamily = GlobalVariables.GetResourceByConfig("WordSearch", "NoSearchResult_txt", "font") as FontFamily;
                this.TxtSearchTip.FontFamily = GlobalVariables.GetResourceByConfig("WordSearch", "searching_txt", "font") as FontFamily;

                // The theme name is lower-cased first, so any casing of "uighur" matches. That
                // theme gets right-to-left tip text and both texts at size 14.
                if (ApplicationConfig.Theme.ToLower().Equals("uighur"))
                {
                    this.TxtSearchTip.FlowDirection = FlowDirection.RightToLeft;
                    this.txt_SearchMore.FontSize = 14;
                    this.TxtSearchTip.FontSize = 14;
                }
            }
            catch (System.Exception ex)
            {
                
                Logger.Log.Error("ResourceSearchPanel.LoadThemes Error[{0}]", ex.Message);
            }
        }
        #region 文本框里的操作

        /// <summary>
        /// Runs the search typed by the user. The box is disabled first, which ends editing.
        /// </summary>
        private void BtnSearchClick(object sender, RoutedEventArgs e)
        {
            var keyWords = this.keyWords.Text.Trim();
            this.keyWords.IsEnabled = false;
            // Brushes are compared by reference, so only the shared Brushes.Black instance set by
            // the focus and click handlers counts as real input. The hint text, shown in a new
            // SolidColorBrush, is never searched.
            if (this.keyWords.Foreground == System.Windows.Media.Brushes.Black && !string.IsNullOrEmpty(keyWords))
            {
                _searchView.QueryResource(this.keyWords.Text.ToString());
            }
            // Writes the trimmed text back, so surrounding spaces disappear from the box even when
            // no search ran.
            this.keyWords.Text = keyWords;
        }

        /// <summary>
        /// Runs a search from outside the panel. It marks the box as holding real text, clears any
        /// filter chosen for an earlier search, and then queries.
        /// </summary>
        public override void QueryResource(string keyWords)
        {
            this.keyWords.IsEnabled = false;
            this.keyWords.Foreground = System.Windows.Media.Brushes.Black;
            // With a null or empty keyword, the box is only disabled and blackened, and its text
            // is left unchanged.
            if (!string.IsNullOrEmpty(keyWords))
            {
                this.keyWords.Text = keyWords;
                _searchView.ResetFilter();
                _searchView.QueryResource(keyWords);
            }
        }

        public override void Open(bool withAnimation = true)
        {
            base.Open(withAnimation);            
        }
        #endregion
        
        #region 输入框的操作

        /// <summary>
        /// Caps the box at 40 characters by removing the character just before the caret, which is
        /// usually the one just typed. For example, at length 41 with the caret at 41, index 40 is
        /// removed and the caret returns to 40. With the caret at 0, the last character is removed
        /// instead.
        /// </summary>
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb.Text.Length > 40)
            {
                int caret = tb.SelectionStart;
                if (caret < 1)
                {
                    caret = tb.Text.Length;
                }
                // Assigning Text raises TextChanged again, so text still over 40 is trimmed once
                // more.
                tb.Text = tb.Text.Remove(caret - 1, 1);
                tb.SelectionStart = caret - 1; 
            }
        }

        /// <summary>
        /// On focus, hint text is cleared so the user starts typing into an empty box. Real text is
        /// kept.
        /// </summary>
        private void KeyWordsGetFocus(object sender, RoutedEventArgs e)
        {
            if (this.keyWords.Foreground != System.Windows.Media.Brushes.Black)
            {
                this.keyWords.Text = string.Empty;
            }
            this.keyWords.Foreground = System.Windows.Media.Brushes.Black;
        }

        /// <summary>
        /// Toggles the on-screen keyboard. A zero KeyboardHandle is treated as "not open".
        /// </summary>
        private void keyBoardClick(object sender, RoutedEventArgs e)
        {
            if (IMEHelper.Instance.KeyboardHandle== IntPtr.Zero)
            {
                // The window handle is read here on the UI thread, before the worker thread
                // starts. The thread closes the other two input editors and then opens the
                // keyboard, so at most one input editor is open.
                HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
                new Thread(new ThreadStart(()=>
                {
                    InputMethodEditor.CloseIFlyVoiceIME("PC_Win32_iFlyVoice");
                    InputMethodEditor.CloseIFlyInkIME("iFlyInk");
                    InputMethodEditor.OpenIME(hwndSource.Handle);
                })).Start();
                
                // Enables and focuses the box with the caret at the end, so keyboard input lands
                // after any existing text.
                if (!this.keyWords.IsFocused)
                {
                    this.keyWords.IsEnabled = true;
                    this.keyWords.Focus();
                    this.keyWords.SelectionStart = this.keyWords.Text.Length;
                }
                UserTracking.Instance.FeatureTrack(EnumApplicationId.ResourceDownLoad, WhiteboardModel.UserTrackMoodule.WordSearch, "使用屏幕键盘", string.Empty);
            }
            else
            {
                // Closing the keyboard restores the hint when the box is blank, matching
                // SetKeyWordsLostFocus.
                InputMethodEditor.CloseIME();
                if (string.IsNullOrEmpty(this.keyWords.Text.Trim()))
                {
                    this.keyWords.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF666666"));
                    this.keyWords.Text = GlobalVariables.GetResourceByConfig("WordSearch", "keyWordsMessage").ToString();
                }
            }          
        }


        /// <summary>
        /// Restores the hint in a blank box, but only when the event's source is not the keyWords
        /// box itself.
        /// </summary>
        private void KeyWordsLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.keyWords.Text.Trim()))
            {
                if (!(e.Source is TextBox && (e.Source as TextBox).Name.Equals("keyWords")))
                {
                    this.keyWords.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF666666"));
                    this.keyWords.Text = GlobalVariables.GetResourceByConfig("WordSearch", "keyWordsMessage").ToString();
                }
            }
           
        }
        /// <summary>
        /// Clicking the box re-enables it, because BtnSearchClick, QueryResource and outside clicks
        /// leave it disabled. Hint text is cleared and the caret goes to the end.
        /// </summary>
        private void TextBoxClick(object sender, MouseButtonEventArgs e)
        {
            if (!this.keyWords.IsEnabled)
            {
                this.keyWords.IsEnabled = true;
                this.keyWords.Focus();
                if (this.keyWords.Foreground !=  System.Windows.Media.Brushes.Black)
                {
                    this.keyWords.Text = string.Empty;
                }
                this.keyWords.Foreground = System.Windows.Media.Brushes.Black;
                this.keyWords.SelectionStart = this.keyWords.Text.Length;
            }
            // Marked handled even when the box was already enabled, so the click does not go on to
            // ResourceSearchPanel_MouseDown, which would disable it again.
            e.Handled = true;
        }
        /// <summary>
        /// 清空输入框
        /// </summary>  
        private void ClearKeyWordsClick(object sender, RoutedEventArgs e)
        {
            // The box is enabled before Focus, because a disabled element cannot take focus.
            this.keyWords.IsEnabled = true;
            this.keyWords.Text = string.Empty;
            this.keyWords.Focus();
        }
        /// <summary>
        /// Closes the keyboard editor and the ink editor before opening the voice editor, so only
        /// one input editor is active. Focus then returns to the box to receive the input.
        /// </summary>
        private void BtnVoice_Click(object sender, RoutedEventArgs e)
        {
            InputMethodEditor.CloseIME();
            InputMethodEditor.CloseIFlyInkIME("iFlyInk");
            InputMethodEditor.OpenIFlyVoiceIME("PC_Win32_iFlyVoice");
            UserTracking.Instance.FeatureTrack(EnumApplicationId.ResourceDownLoad, WhiteboardModel.UserTrackMoodule.WordSearch, "使用语音输入", string.Empty);
            this.keyWords.Focus();
        }
        /// <summary>
        /// The same switch as the voice button, but it leaves the ink editor open. Focus returns to
        /// the box for the handwritten text.
        /// </summary>
        private void BtnInk_Click(object sender, RoutedEventArgs e)
        {
            InputMethodEditor.CloseIME();
            InputMethodEditor.CloseIFlyVoiceIME("PC_Win32_iFlyVoice");
            InputMethodEditor.OpenIFlyInkIME("iFlyInk");
            UserTracking.Instance.FeatureTrack(EnumApplicationId.ResourceDownLoad, WhiteboardModel.UserTrackMoodule.WordSearch, "使用手写输入", string.Empty);
            this.keyWords.Focus();
        } 
        #endregion

        /// <summary>
        /// Sends usage tracking for each opened item, choosing the record by the item's SourceData
        /// and BaseResourceType. A null list sends nothing. An item that matches no branch is
        /// skipped.
        /// </summary>
        protected override void FeatureTrack(List<ResourceItem> resources)
        {
            EnumApplicationId resourceLib = GlobalVariables._resExlporerOwner;
            if (resources != null)
            {
                foreach (ResourceItem item in resources)
                {
                    // Indexed resources are checked first, so they are tracked here whatever their
                    // BaseResourceType is.
                    if (item.SourceData is ResourceIndex)
                    {
                        ResourceIndex index = (ResourceIndex)item.SourceData;
                        // Enum values are logged as their integer codes together with the book
                        // code.
                        string para = string.Format("资源来源:{0},资源类型:{1},资源用途:{2},课程信息:{3}",
                                                    ((int)index.Category).ToString(), ((int)index.ResourceType).ToString(),
                                                    ((int)index.Usage).ToString(), index.Book.Code);
                        string action = string.Empty;
                        if (item.IsNetworkResource)
                        {
                            
                          action=  GetNetworkResourceUserTrackAction(index);
                            
                            UserTracking.Instance.FeatureTrack(resourceLib, UserTrackMoodule.WordSearch, action, para);
                            // Network items are logged with usage code 2; the local branch below
                            // uses 3.
                            UserTracking.Instance.FileUsage(resourceLib, UserTrackMoodule.WordSearch, index, 2);
                        }
                        else
                        {
                          action=  this.GetLocalResourceUserTrackAction(index);
                            // For local application resources, the detail string is replaced by
                            // the file's extension, or by an empty string when the file no longer
                            // exists.
                            if (index.Category == ResourceCategory.Application)
                            {
                                para = File.Exists(index.ResourceFile)
                                           ?
                                               new FileInfo(index.ResourceFile).Extension
                                           :
                                               string.Empty;
                            }
                            UserTracking.Instance.FeatureTrack(resourceLib, UserTrackMoodule.WordSearch, action, para);
                            UserTracking.Instance.FileUsage(resourceLib, UserTrackMoodule.WordSearch, index, 3);
                        }
                    }
                    else if (item.BaseResourceType == BaseResourceType.Poem)
                    {
                        if (item.SourceData is Poem)
                        {
                            Poem poem = item.SourceData as Poem;
                            UserTracking.Instance.FeatureTrack(resourceLib, UserTrackMoodule.WordSearch, WhiteboardModel.UserTrackAction.WordSearch_UsePoemCard, poem.PoemName);
                            UserTracking.Instance.FileUsage2(resourceLib, UserTrackMoodule.WordSearch, string.Empty, "诗歌对答", ".poem", ResourceUsage.PersonalOffice, 3);
                        }
                    }
                    else if (item.BaseResourceType == BaseResourceType.Matts)
                    {
                        if (item.SourceData is FileSystemInfo)
                        {
                            FileSystemInfo info = item.SourceData as FileSystemInfo;
                            UserTracking.Instance.FeatureTrack(resourceLib, UserTrackMoodule.WordSearch, WhiteboardModel.UserTrackAction.WordSearch_UseMatts, info.Name);
                            UserTracking.Instance.FileUsage2(resourceLib, UserTrackMoodule.WordSearch, string.Empty, "笔顺库", ".swf", ResourceUsage.PersonalOffice, 3);
                        }
                    }
                    else if (item.BaseResourceType == BaseResourceType.EnWord)
                    {
                        if (item.SourceData is WordItem)
                        {
                            WordItem wordItem = item.SourceData as WordItem;
                            UserTracking.Instance.FeatureTrack(resourceLib, UserTrackMoodule.WordSearch, WhiteboardModel.UserTrackAction.WordSearch_UseEnWord, wordItem.Word);
                            UserTracking.Instance.FileUsage2(resourceLib, UserTrackMoodule.WordSearch, string.Empty, "英文词典", string.Empty, ResourceUsage.PersonalOffice, 3);
                        }
                    }
                    else if (item.SourceData is FileSystemInfo)
                    {
                        FileSystemInfo info = item.SourceData as FileSystemInfo;
                        // Files or folders without an extension are not tracked.
                        if (!string.IsNullOrEmpty(info.Extension))
                        {
                            UserTracking.Instance.FeatureTrack(resourceLib, UserTrackMoodule.WordSearch, WhiteboardModel.UserTrackAction.WordSearch_UseUDiskResources, info.Extension);
                            UserTracking.Instance.FileUsage2(resourceLib, UserTrackMoodule.WordSearch, string.Empty, "U盘资源", info.Extension, ResourceUsage.PersonalOffice, 3);
                        }
                    }
                    else if (item.SourceData is Resource)
                    {
                        Resource vresource = (Resource)item.SourceData;
                        // The extension is taken from the resource title read as a file name, so a
                        // title without a dot yields an empty extension.
                        string ext = new FileInfo(vresource.Title).Extension;
                        UserTracking.Instance.FeatureTrack(resourceLib, UserTrackMoodule.WordSearch, WhiteboardModel.UserTrackAction.UseVirLabResources, vresource.Title);
                        UserTracking.Instance.FileUsage2(resourceLib, UserTrackMoodule.WordSearch, vresource.Title, "虚拟实验", ext, ResourceUsage.PersonalOffice, 3);
                    }
                }
            }
        }

    }



   
}
