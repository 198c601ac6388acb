/*
 * Hosts a card-package browser over a CardPackageView view model. Each constructor validates the
 * path, builds the view model, subscribes to its selection event and gives it to the base class as
 * ResourceView. On Loaded the package data is loaded the first time, and localized texts and fonts
 * are applied every time. Opening or multi-selecting items routes them to DisplayCards, and
 * Dispose detaches the handlers and disposes the view model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WhiteboardModel;

namespace NewResourceThumbnail
{
    /// <summary>
    /// CardPackagePanel.xaml 的交互逻辑
    /// </summary>
    public partial class CardPackagePanel
    {
        /// <summary>
        /// Bound from markup through DataContext = this; LoadThemes replaces the default only when
        /// the theme is "uighur", storing the font's string form.
        /// </summary>
        public static readonly DependencyProperty LanguageFontFamilyProperty
            = DependencyProperty.Register("LanguageFontFamily", typeof(string),
                typeof(CardPackagePanel), new UIPropertyMetadata("Microsoft YaHei"));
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

        #region fields
        /// <summary>
        /// Owned by this panel: Dispose disposes it and sets it to null.
        /// </summary>
        private ViewModel.CardPackageView _cardPackageView;
        #endregion

        //第一次打开资源包管理时加载资源包数据
        private bool isFirstLoad = true;

        #region construct
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="packagePath"></param>
        public CardPackagePanel(string packagePath)
        {
            // Only an existing file passes here, while the FileItemInfo overload also accepts a
            // directory; the check runs before InitializeComponent, so nothing is built for a bad
            // path.
            if (!System.IO.File.Exists(packagePath))
            {
                throw new ArgumentException("无效的卡包路径");
            }

            InitializeComponent();

            // Makes the panel its own binding source, so markup can bind to LanguageFontFamily and
            // the panel's other members.
            this.DataContext = this;

            _cardPackageView = new ViewModel.CardPackageView(packagePath);
            // Selections raised by the view model are re-raised through the base
            // OnResourceItemsSelected, so listeners of the panel receive them.
            _cardPackageView.ResourceItemsSelected += CardPackageResourceItemsSelected; 
            this.Loaded += CardPackPanel_Loaded;
            base.ResourceView = _cardPackageView;
        }

        public CardPackagePanel(FileItemInfo info)
        {
            // A FileItemInfo path may name either a file or a directory.
            if (!System.IO.File.Exists(info.FilePath) && !System.IO.Directory.Exists(info.FilePath))
            {
                throw new ArgumentException("无效的卡包路径");
            }

            InitializeComponent();

            this.DataContext = this;

            _cardPackageView = new ViewModel.CardPackageView(info);
            _cardPackageView.ResourceItemsSelected += CardPackageResourceItemsSelected;
            this.Loaded += CardPackPanel_Loaded;
            base.ResourceView = _cardPackageView;
        }
        #endregion

        private void CardPackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the panel re-enters the visual tree; this flag limits
            // CardPackageLoad to the first time.
            if (isFirstLoad)
            {
                _cardPackageView.CardPackageLoad();
                isFirstLoad = false;
            }

            // Runs on every Loaded, not only the first.
            LoadThemes();

        }

        /// <summary>
        /// 多选项响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void SelectMultiResourceItemCmdExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Shows the waiting indicator before reading the selection; within this method only
            // the failure path below sends a message to hide it again.
            WhiteboardModel.WaitingUIArgs uiArgs = new WhiteboardModel.WaitingUIArgs();
            uiArgs.IsVisible = true;
            WhiteboardModel.GlobalVariables.Instance.SendToolBarMessage(this,
                   WhiteboardModel.ToolBarNotifyKey.SetWaitingUI.ToString(), uiArgs);
            // Cast and ToList copy the selection into a new list, so later changes to
            // SelectedItems do not alter what DisplayCards receives.
            System.Collections.Generic.List<ResourceItem> items =
                ResourceItemsView.SelectedItems.Cast<ResourceItem>().ToList();
            try
            {
                _cardPackageView.DisplayCards(items);
            }
            catch (Exception err)
            {
                // Only the message is logged, and the indicator is hidden with a fresh
                // WaitingUIArgs whose IsVisible is false.
                Logger.Log.Error("CardPackagePanel.SelectMultiResourceItemCmdExecuted Error[{0}]", err.Message);
                uiArgs = new WhiteboardModel.WaitingUIArgs();
                uiArgs.IsVisible = false;
                WhiteboardModel.GlobalVariables.Instance.SendToolBarMessage(this,
                             WhiteboardModel.ToolBarNotifyKey.SetWaitingUI.ToString(), uiArgs);
            }
        }

        /// <summary>
        /// Same DisplayCards path as multi-select, but no waiting indicator is shown first; on
        /// failure the hide message is still sent.
        /// </summary>
        protected override void OpenResources(System.Collections.Generic.List<ResourceItem> resources)
        {
            try
            {
                _cardPackageView.DisplayCards(resources);
            }
            catch (Exception err)
            {
                Logger.Log.Error("CardPackagePanel.OpenResources Error[{0}]", err.Message);
                WhiteboardModel.WaitingUIArgs uiArgs = new WhiteboardModel.WaitingUIArgs();
                uiArgs.IsVisible = false;
                WhiteboardModel.GlobalVariables.Instance.SendToolBarMessage(this,
                             WhiteboardModel.ToolBarNotifyKey.SetWaitingUI.ToString(), uiArgs);
            }
        }

        private void CardPackageResourceItemsSelected(object sender, ResourceItemsSelectedEventArgs e)
        {
            this.OnResourceItemsSelected(e);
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

        #region Themes
        private void LoadThemes()
        {
            try
            {
                string theme = Model.ApplicationConfig.Theme;
                // ToLower throws on a null theme, and the catch below then logs it with no texts
                // applied.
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
                Logger.Log.Error("CardPackagePanel.LoadThemes Error[{0}]", err.Message);
            }
        }
        #endregion

        public override void Dispose()
        {
            // Detaches Loaded and the view-model event before disposing, then nulls the field so a
            // second Dispose skips this block.
            base.Dispose();
            this.Loaded -= CardPackPanel_Loaded;
            if (_cardPackageView != null)
            {
                _cardPackageView.ResourceItemsSelected -= CardPackageResourceItemsSelected;
                _cardPackageView.Dispose();
                _cardPackageView = null;
            }
        }

    }
}
