using System;
using System.Windows;
using System.Windows.Controls;
using NewResourceThumbnail.Common;

namespace NewResourceThumbnail
{
    /// <summary>
    /// The download list dropped down from the panel's downloading button: one row per queued
    /// item with its progress; its button cancels a running or waiting download and removes a
    /// finished or failed one, and a failed one can be downloaded again.
    /// </summary>
    public partial class DownloadingPanel : UserControl
    {
        public DownloadingPanel()
        {
            InitializeComponent();
            LstDownloading.ItemsSource = DownloadManager.Instance.DownloadList;
            DownloadManager.Instance.DownloadListChanged += (s, e) =>
                Dispatcher.BeginInvoke(new Action(() => LstDownloading.ItemsSource = DownloadManager.Instance.DownloadList));
        }

        private void BtnStateClick(object sender, RoutedEventArgs e)
        {
            DownloadItem item = (DownloadItem)((FrameworkElement)sender).Tag;
            if (item.State == DownloadState.Downloading || item.State == DownloadState.WaitingForDownload)
            {
                DownloadManager.Instance.CancelDownload(item);
            }
            else
            {
                DownloadManager.Instance.DeleteDownload(item);
            }
            e.Handled = true;
        }

        private void BtnReDownloadClick(object sender, RoutedEventArgs e)
        {
            DownloadManager.Instance.ReDownload((DownloadItem)((FrameworkElement)sender).Tag);
            e.Handled = true;
        }
    }
}
