/*
 * Binding converter that shows any value as its ToString text; converting back always yields null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace NewResourceThumbnail.Resources
{
    /// <summary>
    /// 下载项TextBlock的文本Convert
    /// </summary>
    public class DownloadItemNameConvert : System.Windows.Data.IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must not be null, since ToString is called on it directly.
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion 
    }
}
