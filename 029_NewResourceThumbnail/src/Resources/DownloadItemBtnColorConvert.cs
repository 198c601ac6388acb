/*
 * One-way binding converter that maps a download state to a color string: one value for Error and
 * another for every other state.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace NewResourceThumbnail.Resources
{
    public class DownloadItemBtnColorConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value's text is parsed as a DownloadState name or number, so a null value or an
            // unknown name throws.
            DownloadState state = (DownloadState)Enum.Parse(typeof(DownloadState), value.ToString());
            switch (state)
            {
                case DownloadState.Error:
                    return "#FFD00000";
                default: return "#FF3366CC";
            }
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
