/*
 * Hosts a zip-archive browser over a ZipView view model: the constructor checks the file, builds
 * the view and subscribes to its selection, path-change and display events. Opening or
 * multi-selecting items asks the view to unpack them, and the view's display event hands the items
 * back as a selection when the mode is Single or Multi. Every Loaded reapplies localized texts and
 * calls ZipViewLoad, and the sort combo box rebuilds the item view's sort descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WhiteboardModel;

namespace NewResourceThumbnail
{
    /// <summary>
    /// ZipPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ZipPanel
    {
        /// <summary>
        /// Bound from markup through DataContext = this; LoadThemes sets it only when the theme is
        /// "uighur".
        /// </summary>
        public static readonly DependencyProperty LanguageFontFamilyProperty
            = DependencyProperty.Register("LanguageFontFamily", typeof(string),
                typeof(ZipPanel), new UIPropertyMetadata("Microsoft YaHei"));
        /// <summary>
        /// 语言字体
        /// </summary>
        public string LanguageFontFamily
        {
            get { return (string)GetValue(LanguageFontFamilyProperty); }
            set { SetValue(LanguageFontFamilyProperty, value); }
        }
        #region ToolBarItem
        /// <summary>
        /// 左侧侧标签头部拖动区域
        /// </summary>
        public System.Windows.Controls.Primitives.Thumb DragHeader
        {
            get { return TbmDragHeader; }
        }

        /// <summary>
        /// 左侧侧标签底部拖动区域
        /// </summary>
        public System.Windows.Controls.Primitives.Thumb DragBottom
        {
            get { return TbmDragBottom; }
        }
        #endregion

        #region fileds
        /// <summary>
        /// Assigned once in the constructor and never replaced.
        /// </summary>
        private readonly ViewModel.ZipView _zipView;
        #endregion

        #region construct
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="zipPath"></param>
        public ZipPanel(string zipPath)
        {
            // Only an existing file is accepted, checked before any UI is built.
            if (!System.IO.File.Exists(zipPath))
            {
                throw new ArgumentException("无效的Zip压缩包路径");
            }

            InitializeComponent();
            this.DataContext = this;
            _zipView = new ViewModel.ZipView(zipPath);
            _zipView.ResourceItemsSelected += SearchViewResourceItemsSelected;
            _zipView.CurrentPathChanged += SearchViewCurrentPathChanged;
            // Display requests from the view arrive through RaiseDisplay, which turns them into
            // panel selections.
            _zipView.RaiseDisplay += RaiseDisplay;
            this.Loaded += ZipPanel_Loaded;
            base.ResourceView = _zipView;
        }
        #endregion

        private void ZipPanel_Loaded(object sender, RoutedEventArgs e)
        {
            LoadThemes();
            // ZipViewLoad runs on every Loaded event, after the themes are applied, not only the
            // first time.
            _zipView.ZipViewLoad();

        }
        private void SearchViewResourceItemsSelected(object sender, ResourceItemsSelectedEventArgs e)
        {
            this.OnResourceItemsSelected(e);
        }

        /// <summary>
        /// 多选响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void SelectMultiResourceItemCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is copied into a new list before UnPackZip is called.
            List<ResourceItem> items = this.ResourceItemsView.SelectedItems.Cast<ResourceItem>().ToList();
            _zipView.UnPackZip(items);
        }

        protected override void OpenResources(List<ResourceItem> resources)
        {
            _zipView.UnPackZip(resources);
        }

        private void RaiseDisplay(object sender, RoutedEventArgs e)
        {
            // The items travel in RoutedEventArgs.Source; anything that is not a
            // List<ResourceItem> becomes null and is passed on as null.
            var items = e.Source as List<ResourceItem>;
            // Only Single and Multi modes report the items as a Zip-sourced selection; Auto and
            // the All-style modes drop them.
            switch (this.ResourceSelectionMode)
            {
                case ResourceSelectionMode.Single:
                case ResourceSelectionMode.Multi:
                    OnResourceItemsSelected(new ResourceItemsSelectedEventArgs(items, FileSource.Zip));
                    break;
                case ResourceSelectionMode.Auto:
                case ResourceSelectionMode.AllByCurAndOtherTab:
                case ResourceSelectionMode.AllByCurTab:
                case ResourceSelectionMode.All:
                default:
                    break;
            }
            // The mode returns to Single after every display, whatever it was; a path change below
            // does the same.
            ResourceSelectionMode = ResourceSelectionMode.Single;
        }

        private void SearchViewCurrentPathChanged(object sender, EventArgs e)
        {
            ResourceSelectionMode = ResourceSelectionMode.Single;
        }
        /// <summary>
        /// 取消资源选择状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResourcePagerPageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            // Any selection is cleared whenever the pager changes page.
            this.ResourceItemsView.UnselectAll();
        }

        #region 资源排序
        /// <summary>
        /// 按资源属性和选择的排序规则加载资源
        /// </summary>
        /// <param name="sortMode">资源排序模式</param>
        /// <param name="direction">排序方式</param>
        private void SortConditionChanged(ResourceItemSortMode sortMode, SortDirection direction)
        {
            // Existing descriptions are cleared first, so those from HandleSort replace rather
            // than add to them; an empty result leaves the view unsorted.
            this.ResourceItemsView.Items.SortDescriptions.Clear();
            foreach (var item in this.ResourceView.HandleSort(sortMode, direction))
            {
                this.ResourceItemsView.Items.SortDescriptions.Add(item);
            }
        }

        private void CmbSortModeSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var comboBox = (ExComboBox)sender;
            // AddedItems is empty when the selection is cleared, and the current sort is then
            // kept.
            if (e.AddedItems.Count > 0)
            {
                var conditionIndex = (ResourceItemSortMode)e.AddedItems[0];
                var direction = comboBox.SortDirection;
                SortConditionChanged(conditionIndex, direction);
            }
        }

        private void CmbSortModeSortDirectionChanged(object sender, SortDirectionChangedEventArgs e)
        {
            var comboBox = (ExComboBox)sender;
            // A direction change with no sort mode selected does nothing.
            if (comboBox.SelectedItem != null)
            {
                var conditionIndex = (ResourceItemSortMode)comboBox.SelectedItem;
                SortConditionChanged(conditionIndex, e.Direction);
            }
        }
        #endregion
        #region Themes
        private void LoadThemes()
        {
            try
            {
                string theme = Model.ApplicationConfig.Theme;
                // ToLower throws on a null theme; the catch logs it and none of the texts are set.
                if (theme.ToLower() == "uighur")
                {
                    LanguageFontFamily = ((FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SelectMultRes_txt", "font")).ToString();
                }
                this.txtMulti.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SelectMultRes_txt").ToString();
                this.txtCancel.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Cancel_txt").ToString();
                this.txtSelAll.Text = GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SeleteAllRes_txt").ToString();
                this.txtMulti.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SelectMultRes_txt", "font");
                this.txtCancel.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Cancel_txt", "font");
                this.txtSelAll.FontFamily = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "SeleteAllRes_txt", "font");
            }
            catch (Exception err)
            {
                // Any failure, such as a resource that is not a FontFamily, skips the remaining
                // assignments and is only logged.
                Logger.Log.Error("ZipPanel.LoadThemes Error[{0}]", err.Message);
            }
        }
        #endregion

    }
}
