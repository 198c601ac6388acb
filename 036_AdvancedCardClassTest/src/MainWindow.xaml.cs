/*
 * Builds the main window by creating a class-test card container, giving it the design-time card
 * model, and making that container the window's whole content.
 */
using System.Windows;
using System.Windows.Controls;

namespace AdvancedCard.ClassTest
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        ClassTestCardContainer container;
        public MainWindow()
        {
            InitializeComponent();
            container = new ClassTestCardContainer();
            container.CardModel = global::Model.AdvancedCardModel.Design;
            this.Content = container;
        }
    }
}
