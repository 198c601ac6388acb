/*
 * Code-behind for a WPF user control: the constructor loads its XAML-defined layout through
 * InitializeComponent, and the click handler runs no code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace NewResourceThumbnail.Controls
{
    /// <summary>
    /// PagerListView.xaml 的交互逻辑
    /// </summary>
    public partial class PagerListView : UserControl
    {
        public PagerListView()
        {
            InitializeComponent();
        }
        private void ResourceItemsViewClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
