/*
 * WaitingControl shows or hides a waiting display by toggling itself together with the WaitingGrid
 * and ConverGrid held by the MainWinElements singleton. Both methods use a synchronous dispatcher
 * Invoke at Render priority, so each call returns only after the visibility change has run.
 * WaitingUIArgs carries a single IsVisible flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WhiteboardModel
{
    /// <summary>
    /// Interaction logic for WaitingControl.xaml
    /// </summary>
    public partial class WaitingControl : UserControl
    {
        public WaitingControl()
        {
            InitializeComponent();
        }

        public void ShowWaiting()
        {
            // Marshals through this control's own dispatcher, whereas HideWaiting uses the main
            // window's dispatcher.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                MainWinElements.Instance.WaitingGrid.Visibility = System.Windows.Visibility.Visible;
                this.Visibility = System.Windows.Visibility.Visible;
                MainWinElements.Instance.ConverGrid.Visibility = System.Windows.Visibility.Visible;
            }));
        }

        public void HideWaiting()
        {
            MainWinElements.Instance.MainWindow.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                // Hidden, not Collapsed, so all three elements keep their layout space while
                // invisible.
                MainWinElements.Instance.WaitingGrid.Visibility = System.Windows.Visibility.Hidden;
                this.Visibility = System.Windows.Visibility.Hidden;
                MainWinElements.Instance.ConverGrid.Visibility = System.Windows.Visibility.Hidden;
            }));
        }
    }

    public class WaitingUIArgs
    {
        public bool IsVisible
        {
            get;
            set;
        }
    }
}
