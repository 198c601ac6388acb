/*
 * User control that lists a page's block items and reports which one the user clicks, unchecking
 * the other items first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WhiteboardModel;
using NewResourceThumbnai;

namespace NewResourceThumbnail
{
    /// <summary>
    /// BlockListCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class BlockListCtrl : UserControl
    {
        #region 事件

        /// <summary>
        /// 页面分类点击事件
        /// </summary>
        public EventHandler<BlockItemClickEventArgs> BlockItemClick;
        #endregion

        /// <summary>
        /// 记录分页的区块列表，枚举提供方法获取该集合为列表
        /// </summary>
        public static readonly DependencyProperty BlockItemCollectionProperty =
            DependencyProperty.Register("BlockItemCollection", typeof(BlockItemCollection), typeof(BlockListCtrl), new UIPropertyMetadata(null));
        public BlockItemCollection BlockItemCollection
        {
            get { return (BlockItemCollection)GetValue(BlockItemCollectionProperty); }
            set { SetValue(BlockItemCollectionProperty, value); }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public BlockListCtrl()
        {
            // The collection is created before InitializeComponent and given to lstItems directly,
            // not through a binding. Assigning a different collection to the property later does
            // not change what the list shows, so add or remove items in this instance.
            BlockItemCollection = new BlockItemCollection();
            InitializeComponent();
            this.lstItems.ItemsSource = BlockItemCollection;
        }

        /// <summary>
        /// 点击分隔卷图标
        /// </summary>
        private void BlockButton_Click(object sender, RoutedEventArgs e)
        {
            // When no handler is attached nothing happens, and the other items are not unchecked
            // either.
            if (BlockItemClick != null)
            {
                // The clicked RadioButton's Tag holds the block ID. A sender of another type, or a
                // null Tag, throws here.
                string id = (sender as RadioButton).Tag.ToString();
                foreach (BlockItem item in BlockItemCollection)
                {
                    // Example: with items A, B and C, clicking B sets A and C to unchecked and
                    // leaves B as the button set it. The event is then raised with ID B.
                    if (item.ID != id)
                        item.IsChecked = false;
                }
                (new BlockItemClickEventArgs() { ID = id }).Raise(this, ref BlockItemClick);
            }

        }
    }

}
