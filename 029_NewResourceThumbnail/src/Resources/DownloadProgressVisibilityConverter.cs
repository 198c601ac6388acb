/*
 * Maps a bound download state to visibility. The progress is shown only while the state is Start
 * or Downloading, and it is collapsed for every other state.
 */
using System;
using System.Windows.Data;
using Model;
using System.Windows;

namespace NewResourceThumbnail.Resources
{
    /// <summary>
    /// 根据当前下载状态决定下载进度是否可见
    /// </summary>
    public class DownloadProgressVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is null or is not a DownloadState.
            DownloadState state = (DownloadState)value;
            if (state == DownloadState.Downloading || state == DownloadState.Start)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Conversion is one-way, so converting back always yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
