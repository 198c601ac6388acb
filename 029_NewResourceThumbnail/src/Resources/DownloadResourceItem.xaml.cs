/*
 * One-way binding converter that shows an element only when its download is complete.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace NewResourceThumbnail.Resources
{
    public class DownloadItemCompleteConvert : IValueConverter
    {
        #region IValueConverter 成员

        /// <summary>
        /// The value's string form is parsed as a DownloadState name or number, so both the enum
        /// value and its text work; a null value or an unknown name throws. Only DownloadCompleted
        /// gives Visible, and every other state gives Collapsed.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DownloadState state = (DownloadState)Enum.Parse(typeof(DownloadState), value.ToString());
            if (state == DownloadState.DownloadCompleted)
                return System.Windows.Visibility.Visible;
            else
                return System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }


  

}
