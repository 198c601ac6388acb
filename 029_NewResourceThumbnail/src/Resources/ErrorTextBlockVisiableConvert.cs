/*
 * One-way binding converter that makes an element visible only when the bound download state is
 * Error, and collapses it otherwise.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace NewResourceThumbnail.Resources
{
    public class ErrorTextBlockVisiableConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parses the value's text as a DownloadState, so a null value or an unrecognized name
            // throws before any Visibility is chosen.
            DownloadState state = (DownloadState)Enum.Parse(typeof(DownloadState), value.ToString());
            var result = state == DownloadState.Error ? Visibility.Visible : Visibility.Collapsed;
            return result;
        }


        /// <summary>
        /// Back conversion is not supported and always yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
