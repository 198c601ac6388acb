/*
 * Implements a WPF pager control: TotalItemsCount and PageSize give TotalPageCount, while
 * PageIndex is coerced into range and raises PageIndexChanged whenever its effective value
 * changes. The page-number strip holds PageButtonCount radio buttons plus two ellipsis text
 * blocks. It is rebuilt when the button count or page count changes, and relabelled and shown or
 * hidden around the current page on every change. The routed commands and the public page methods
 * only move PageIndex. All clamping and redrawing flows from the coercion and change callbacks.
 * Button labels are 1-based while PageIndex is 0-based.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Model;
using WhiteboardModel;

namespace NewResourceThumbnail
{
	/// <summary>
	/// ResourcePager.xaml 的交互逻辑
	/// </summary>
	public partial class ResourcePager : UserControl
	{
	    /// <summary>
	    /// Raised from the PageIndex change callback with the old and new effective index, before
	    /// the button strip is relabelled; it does not fire when coercion leaves the value
	    /// unchanged.
	    /// </summary>
	    public event EventHandler<PageIndexChangedEventArgs> PageIndexChanged;

	    /// <summary>
	    /// Holds the raw page index last requested, before coercion clamped it. Each pager
	    /// instance keeps its own value.
	    /// </summary>
	    private int _newPageIndex = 0;

	    /// <summary>
	    /// Item count to page over; its default is 0, and any change recomputes TotalPageCount and
	    /// may pull PageIndex back to the last page.
	    /// </summary>
	    public static readonly DependencyProperty TotalItemsCountProperty = DependencyProperty.Register(
	        "TotalItemsCount", typeof (int), typeof (ResourcePager),
	        new PropertyMetadata(TotalPageCountConditonChanged));

	    /// <summary>
	    /// Items per page, default 10; a value of zero or less yields zero pages.
	    /// </summary>
	    public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register(
	        "PageSize", typeof (int), typeof (ResourcePager), new PropertyMetadata(10, TotalPageCountConditonChanged));

	    /// <summary>
	    /// Zero-based current page, default 0; every set passes through CoercePageIndexProperty
	    /// before the change callback sees it.
	    /// </summary>
	    public static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register(
	        "PageIndex", typeof (int), typeof (ResourcePager), new PropertyMetadata(0, PageIndexPropertyChanged, CoercePageIndexProperty));

	    /// <summary>
	    /// Number of page-number radio buttons, default 9; the strip holds two more slots for the
	    /// ellipsis text blocks.
	    /// </summary>
	    public static readonly DependencyProperty PageButtonCountProperty = DependencyProperty.Register(
	        "PageButtonCount", typeof (int), typeof (ResourcePager), new PropertyMetadata(9, CreatePageButtonConditionChanged));

	    /// <summary>
	    /// Only this class can write TotalPageCount, through the private setter, and each change
	    /// rebuilds and relabels the button strip.
	    /// </summary>
	    private static readonly DependencyPropertyKey TotalPageCountPropertyKey = DependencyProperty.RegisterReadOnly(
	        "TotalPageCount", typeof (int), typeof (ResourcePager), new PropertyMetadata(CreatePageButtonConditionChanged));

	    public static readonly DependencyProperty TotalPageCountProperty = TotalPageCountPropertyKey.DependencyProperty;

	    /// <summary>
	    /// The commands are shared statics, but each pager attaches its own handlers in
	    /// BinndCommand, so they act on the pager whose tree they are raised in.
	    /// </summary>
	    public static readonly RoutedCommand ChangePageCmd = new RoutedCommand();
	    public static readonly RoutedCommand PrevPageCmd = new RoutedCommand();
	    public static readonly RoutedCommand NextPageCmd = new RoutedCommand();
	    public static readonly RoutedCommand FirstPageCmd = new RoutedCommand();
	    public static readonly RoutedCommand LastPageCmd = new RoutedCommand();
	    public static readonly RoutedCommand PrevScreenCmd = new RoutedCommand();
	    public static readonly RoutedCommand NextScreenCmd = new RoutedCommand();


		#region 属性

	    public int TotalItemsCount
	    {
            get { return (int)GetValue(TotalItemsCountProperty); }
            set { SetValue(TotalItemsCountProperty, value); }
	    }

        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }

        public int PageButtonCount
        {
            get { return (int)GetValue(PageButtonCountProperty); }
            set { SetValue(PageButtonCountProperty, value); }
        }
        
        public int TotalPageCount
        {
            get { return (int)GetValue(TotalPageCountProperty); }
            private set { SetValue(TotalPageCountPropertyKey, value); }
        }

        #endregion

		#region 方法


        #region PropertyChangedCallback

        /// <summary>
        /// Shared callback for TotalItemsCount and PageSize, so either one recomputes the page
        /// count and then repairs PageIndex against it.
        /// </summary>
        private static void TotalPageCountConditonChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var pager = (ResourcePager)sender;

            if (pager.PageSize > 0) //避免除数为零
            {
                // Ceiling division, e.g. 23 items at 10 per page gives 2 whole pages, and the
                // remainder of 3 adds a third.
                var totalpage = pager.TotalItemsCount / pager.PageSize;

                if ((pager.TotalItemsCount % pager.PageSize) > 0)
                {
                    totalpage++;
                }

                // Assigning the read-only property fires CreatePageButtonConditionChanged at once,
                // before the PageIndex adjustments below.
                pager.TotalPageCount = totalpage;
            }
            else
            {
                pager.TotalPageCount = 0;
            }
            // Re-applies a request that was clamped earlier, e.g. PageIndex set to 5 while there
            // were 3 pages became 2; once items grow to 10 pages, this sets it back to 5.
            if (pager.PageIndex < pager._newPageIndex)
            {
                pager.PageIndex = pager._newPageIndex;
            }
            // Moves to the last page when the current page starts at or past the item count, e.g.
            // 20 items at size 10 with PageIndex 2: 20 >= 20, 20 % 10 is 0, so the target is 1.
            if ((pager.PageIndex * pager.PageSize) >= pager.TotalItemsCount)
            {
                int targetPageIndex = (pager.TotalItemsCount % pager.PageSize) == 0
                                          ? (pager.TotalItemsCount/pager.PageSize) - 1
                                          : (pager.TotalItemsCount/pager.PageSize);
                // This set runs through coercion too, which records the target as the new
                // requested index, so the earlier larger request is dropped.
                pager.PageIndex = targetPageIndex > 0 ? targetPageIndex : 0;
            }
            // Makes WPF re-query the can-execute handlers, since the page count they compare
            // against has changed.
            CommandManager.InvalidateRequerySuggested();
        }

	    private static void PageIndexPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	    {
	        var pager = (ResourcePager) sender;

            // e.NewValue is the coerced value, so listeners never see an out-of-range index.
            EventArgExtensions.Raise(new PageIndexChangedEventArgs((int)e.OldValue, (int)e.NewValue), pager, ref pager.PageIndexChanged);
            pager.CreatePageButton(pager.TotalPageCount, pager.PageButtonCount, pager.PageIndex);
	    }

	    /// <summary>
	    /// Stores the raw request in _newPageIndex before clamping, so the total-count callback can
	    /// restore it later.
	    /// </summary>
	    private static object CoercePageIndexProperty(DependencyObject sender, object data)
	    {
	        var pager = (ResourcePager)sender;
	        int newpageIndex = (int) data;

	        pager._newPageIndex = newpageIndex;
	        // Negative requests go to the first page, and requests beyond the last page go to
	        // TotalPageCount - 1, e.g. 7 with 3 pages becomes 2. With zero pages, any non-negative
	        // index passes unchanged.
	        if (newpageIndex < 0)
	        {
	            newpageIndex = 0;
	        }
            else if (newpageIndex > pager.TotalPageCount - 1 && pager.TotalPageCount > 0)
	        {
	            newpageIndex = pager.TotalPageCount - 1;
	        }

	        return newpageIndex;
	    }

        /// <summary>
        /// Runs for PageButtonCount and TotalPageCount changes; the strip is rebuilt first because
        /// the slot count depends on PageButtonCount, then relabelled for the current page.
        /// </summary>
        private static void CreatePageButtonConditionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var pager = (ResourcePager)sender;
            pager.CreatePageButton(pager.PageButtonCount);
            pager.CreatePageButton(pager.TotalPageCount, pager.PageButtonCount, pager.PageIndex);
        }

	    #endregion

        #region PageCommand

        /// <summary>
        /// Prev and next paging, first and last page, and whole-screen jumps all get can-execute
        /// checks; ChangePageCmd has none and always executes.
        /// </summary>
        private void BinndCommand()
        {
            CommandBindings.Add(new CommandBinding(ChangePageCmd, ChangePageCmdExcuted));
            CommandBindings.Add(new CommandBinding(PrevPageCmd, PrevPageCmdExcuted, CanPrevPageCmdExcute));
            CommandBindings.Add(new CommandBinding(LastPageCmd, LastPageCmdExcuted, CanLastPageCmdExcute));
            CommandBindings.Add(new CommandBinding(FirstPageCmd, FirstPageCmdExcuted, CanFirstPageCmdExcute));
            CommandBindings.Add(new CommandBinding(NextPageCmd, NextPageCmdExcuted, CanNextPageCmdExcute));
            CommandBindings.Add(new CommandBinding(PrevScreenCmd, PrevScreenCmdExcuted, CanPrevScreenCmdExcute));
            CommandBindings.Add(new CommandBinding(NextScreenCmd, NextScreenCmdExcuted, CanNextScreenCmdExcute));
        }

        /// <summary>
        /// Reads the parameter as a 1-based page number, e.g. "7" sets PageIndex to 6; coercion
        /// clamps it.
        /// </summary>
        private void ChangePageCmdExcuted(object sender, ExecutedRoutedEventArgs e)
        {
            (this).PageIndex = int.Parse(e.Parameter.ToString()) - 1;
        }

        private void PrevPageCmdExcuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Coercion keeps the result at 0 or above.
            PageIndex--;
        }

        private void CanPrevPageCmdExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = PageIndex > 0 && TotalPageCount > 0;
        }

        private void NextPageCmdExcuted(object sender, ExecutedRoutedEventArgs e)
        {
            PageIndex++;
        }

        private void CanNextPageCmdExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With zero pages this compares against -1, so the command is disabled.
            e.CanExecute = PageIndex < TotalPageCount - 1;
        }

        private void FirstPageCmdExcuted(object sender, ExecutedRoutedEventArgs e)
        {
            PageIndex = 0;
        }

        private void CanFirstPageCmdExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExcuteFirstPageCmd();
        }

        private bool CanExcuteFirstPageCmd()
        {
            // First and last jumps are offered only when more pages exist than buttons, so the
            // strip cannot show every page.
            return TotalPageCount > PageButtonCount && PageIndex > 0 && TotalPageCount > 0;
        }

        private void LastPageCmdExcuted(object sender, ExecutedRoutedEventArgs e)
        {
            PageIndex = TotalPageCount - 1;
        }

        private void CanLastPageCmdExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExcuteLastPageCmd();
        }

        private bool CanExcuteLastPageCmd()
        {
            return TotalPageCount > PageButtonCount && PageIndex < TotalPageCount - 1;
        }

        private void PrevScreenCmdExcuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Jumps back one window of buttons; coercion turns results below zero into the first
            // page.
            PageIndex -= PageButtonCount;
        }

        private void CanPrevScreenCmdExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled while _startPageIndex is above zero.
            e.CanExecute = _startPageIndex > 0;
        }

        private void NextScreenCmdExcuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Jumps forward one window of buttons; coercion clamps the result to the last page.
            PageIndex += PageButtonCount;
        }

        private void CanNextScreenCmdExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled while _endPageIndex is before the last page.
            e.CanExecute = _endPageIndex < TotalPageCount - 1;
        }

        #endregion

        #region Page

        /// <summary>
        /// These entry points call the command handlers directly, skipping the can-execute checks;
        /// coercion still clamps, e.g. NextPage on the last page leaves PageIndex unchanged.
        /// </summary>
        public void LastPage()
        {
            LastPageCmdExcuted(null, null);
        }
        public void FirstPage()
        {
            FirstPageCmdExcuted(null, null);
        }
        public void PrePage()
        {
            PrevPageCmdExcuted(null,null);
        }
        public void NextPage()
        {
            NextPageCmdExcuted(null, null);
        }
        #endregion
        
        #endregion

	    /// <summary>
	    /// Read by the screen-jump can-execute handlers.
	    /// </summary>
	    private int _startPageIndex;
	    private int _endPageIndex;

		/// <summary>
		/// Builds the strip for the default PageButtonCount of 9; a later PageButtonCount set from
		/// markup rebuilds it through the change callback.
		/// </summary>
		public ResourcePager()
		{
            InitializeComponent();
            BinndCommand();
		    // At design time the panel's markup content is left in place here.
		    if (!DesignerProperties.GetIsInDesignMode(this))
		    {
                PageBtnPanel.Children.Clear();
		    }
            CreatePageButton(PageButtonCount);
            // Localized labels are applied once the control is loaded rather than in the
            // constructor.
            Loaded += ResourcePager_Loaded;
		}

        /// <summary>
        /// 多语言
        /// </summary>
        private void LoadThemes()
        {
            // Any failure while reading the localized texts or fonts is logged, and the labels
            // keep whatever they had before.
            try
            {
                int fontSize = 14;
                int englishFontSize = 14;
                // The theme name is compared in lower case, so any casing of "uighur" takes this
                // branch.
                if (ApplicationConfig.Theme.ToLower() == "uighur")
                {
                    txtPrePage.FontSize = fontSize;
                    txtNextPage.FontSize = fontSize;
                }
                else
                {
                    txtPrePage.FontSize = englishFontSize;
                    txtNextPage.FontSize = englishFontSize;
                }

                // Both labels and their font families come from the "ResourceThumbnail" section of
                // the configured resources.
                txtPrePage.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "prePage").ToString();
                txtNextPage.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "nextPage").ToString();
                txtPrePage.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "prePage", "font");
                txtNextPage.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "nextPage", "font");
            }
            catch(Exception ex)
            {
                Logger.Log.Error("ResourcePager.LoadTheme Error:[{0}]", ex.Message);
            }
        }

        /// <summary>
        /// 根据总页码数、显示的页码数以及当前页创建按钮
        /// </summary>
        /// <param name="totalPageCount">总页码数</param>
        /// <param name="pageButtonCount">一页显示的页码数</param>
        /// <param name="pageIndex">当前页</param>
        private void CreatePageButton(int totalPageCount, int pageButtonCount, int pageIndex)
        {
            // Relabels the existing buttons and then re-queries command state, because the enabled
            // state of the page commands depends on the new layout.
            SetButtonStatus(totalPageCount, pageButtonCount, PageIndex);
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Builds pageButtonCount + 2 slots, where slots 1 and pageButtonCount are "…" text blocks.
        /// With 9 this gives slots 0 to 10: buttons at 0, 2 to 8 and 10, with ellipses at 1 and 9.
        /// </summary>
        private void CreatePageButton(int pageButtonCount)
        {
	        PageBtnPanel.Children.Clear();
            var style = (Style) TryFindResource("RBtn_page");
	        for (int i = 0; i < pageButtonCount + 2; i++)
	        {
                // The content set here is only an initial label; SetButtonStatus rewrites every
                // label before the strip shows real pages.
                var btn = new RadioButton()
                {
                    Content = (i + 1),
                    FontFamily = new FontFamily("Arial"),
                    FontSize = 16,
                    Margin = new Thickness(6, 0, 6, 0),
                    Width = 24,
                    Height = 24,
                    Style = style
                };

	            // The radio button built on this pass is discarded when the slot is an ellipsis,
	            // so the radio button count equals pageButtonCount.
	            if (i == 1 || i == pageButtonCount)
	            {
	                var txt = new TextBlock()
	                {
	                    FontSize = 14,
	                    Foreground = Brushes.Black,
	                    Margin = new Thickness(0, 2, 0, 0),
	                    Text = "…"
	                };
	                PageBtnPanel.Children.Add(txt);
	            }
	            else
	            {
	                PageBtnPanel.Children.Add(btn);
	            }
	        }

            // Starts with the first button checked; SetButtonStatus moves the check to the current
            // page.
            PageBtnPanel.Children.OfType<RadioButton>().ToList()[0].IsChecked = true;
        }

        /// <summary>
        /// The radio list btns skips the ellipses, so btns[i] and PageBtnPanel.Children[i] differ
        /// past slot 0. The ellipses are hidden by panel index, the buttons are labelled by list
        /// index.
        /// </summary>
        private void SetButtonStatus(int totalPageCount, int pageButtonCount, int pageIndex)
        {
            try
            {
                #region

                // An index past the last page falls back to the first page.
                if (pageIndex > totalPageCount - 1)
                {
                    pageIndex = 0;
                }
                foreach (UIElement btn in PageBtnPanel.Children)
                {
                    // Hidden keeps each element's layout space, unlike Collapsed.
                    btn.Visibility = Visibility.Hidden;
                }

                var btns = PageBtnPanel.Children.OfType<RadioButton>().ToList();

                // With no items, only button "1" shows, checked.
                if (TotalItemsCount == 0)
                {
                    btns[0].Visibility = Visibility.Visible;
                    btns[0].IsChecked = true;
                }
                else
                {
                    int index = 0;
                    #region

                    // Every page fits, so buttons 1 to totalPageCount show in order, and the
                    // ellipses stay hidden.
                    if (totalPageCount <= pageButtonCount)
                    {
                        for (int i = 0; i < totalPageCount; i++)
                        {
                            btns[i].Content = (i + 1);
                            btns[i].Visibility = Visibility.Visible;
                        }

                        // pageIndex is at most totalPageCount - 1 here, so it selects a visible
                        // button.
                        index = pageIndex > btns.Count ? 0 : pageIndex;
                    }
                        #endregion
                    #region 当前页处于前pageButtonCount/2页

                    else
                    {
                        foreach (UIElement btn in PageBtnPanel.Children)
                        {
                            btn.Visibility = Visibility.Visible;
                        }
                        // Near the start, e.g. 9 buttons and 20 pages with pageIndex 0 to 4, the
                        // strip shows 1 to 8, then "…", then 20, and the current page is checked
                        // at its own index.
                        if (pageIndex <= pageButtonCount/2)
                        {
                            PageBtnPanel.Children[1].Visibility = Visibility.Hidden;
                            btns[btns.Count - 1].Content = totalPageCount;
                            for (int i = 0; i < pageButtonCount - 1; i++)
                            {
                                btns[i].Content = (i + 1);
                            }

                            index = pageIndex;
                        }
                            #endregion
                        #region 当前页处于后pageButtonCount/2 页

                        else if (pageIndex > totalPageCount - pageButtonCount/2 - 2)
                        {
                            PageBtnPanel.Children[pageButtonCount].Visibility = Visibility.Hidden;
                            btns[0].Content = 1;
                            int len = pageButtonCount - 1;
                            var k = 0;
                            for (int i = len; i >= 1; i--)
                            {
                                btns[i].Content = (totalPageCount - k);
                                ++k;
                            }

                            // Maps the page to its button, e.g. pageIndex 15 gives 9 - 5 = 4, and
                            // btns[4] is labelled 20 - 4 = 16.
                            index = pageButtonCount - (totalPageCount - pageIndex);
                        }
                            #endregion
                        #region 处于中间位置

                        else
                        {
                            // Middle case, e.g. pageIndex 10 with 9 buttons and 20 pages: the
                            // strip shows 1, "…", 8 to 14, "…", 20, and page 11 sits in the centre
                            // button btns[4].
                            btns[0].Content = 1;
                            btns[btns.Count - 1].Content = totalPageCount;

                            btns[pageButtonCount/2].Content = pageIndex + 1;
                            // The start label is pageIndex + 1 minus the buttons left of centre,
                            // e.g. 10 - 3 + 1 = 8; the loop relabels the centre button with the
                            // same value set above.
                            var showStartIndex = pageIndex - ((pageButtonCount - 2)/2) + 1;

                            for (int i = 1; i < btns.Count - 1; i++)
                            {
                                btns[i].Content = showStartIndex + i - 1;
                            }

                            index = pageButtonCount/2;
                        }

                        #endregion
                    }

                    btns[index].IsChecked = true;

                    #endregion
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, leaving the strip partly updated.
                Logger.Log.Error("ResourcePager.SetButtonStatus Error[{0}]", ex.Message);
            }
        }

        /// <summary>
        /// Checks the button whose label equals pageIndex + 1 and unchecks every other child.
        /// </summary>
        private void CheckedCurrentPage(int pageIndex)
        {
            if (PageBtnPanel != null)
            {
                foreach (var btn in PageBtnPanel.Children)
                {
                    var btnRb = (RadioButton) btn;
                    if ((int) btnRb.Content == pageIndex + 1)
                    {
                        btnRb.IsChecked = true;
                    }
                    else
                    {
                        btnRb.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Loading runs LoadThemes, so the localized labels and fonts are set each time the control
        /// loads.
        /// </summary>
        private void ResourcePager_Loaded(object sender, RoutedEventArgs e)
        {
            LoadThemes();
        }
    }
}
