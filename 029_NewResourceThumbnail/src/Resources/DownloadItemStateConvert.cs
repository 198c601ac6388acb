/*
 * Value converter that turns a download state into the localized caption for a download-list
 * entry. Completed and failed downloads get the delete text, active downloads the cancel text and
 * queued ones the waiting text. Any other state gives an empty string. The state is parsed from
 * value's string form, and ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using WhiteboardModel;

namespace NewResourceThumbnail.Resources
{
    class DownloadItemStateConvert:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DownloadState state = (DownloadState)Enum.Parse(typeof(DownloadState), value.ToString());
            switch (state)
            {
                // Both finished outcomes share one caption, looked up in the ResourceThumbnail
                // section of the configured resources.
                case DownloadState.DownloadCompleted:
                case DownloadState.Error:
                    return GlobalVariables.GetResourceByConfig("ResourceThumbnail", "DownloadingManager_Delete").ToString();
                case DownloadState.Downloading:
                     return GlobalVariables.GetResourceByConfig("ResourceThumbnail", "DownloadingManager_CancelDownload").ToString();
                case DownloadState.WaitingForDownload:
                     return GlobalVariables.GetResourceByConfig("ResourceThumbnail", "DownloadingManager_WaitingDownload").ToString();
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
