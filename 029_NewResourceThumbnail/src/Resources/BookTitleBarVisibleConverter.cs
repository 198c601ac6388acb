/*
 * Makes a bound element visible only when the first bound value has non-empty text; otherwise the
 * element is hidden but still takes its layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace NewResourceThumbnail.Resources
{
    public class BookTitleBarVisibleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the first bound value is read and any others are ignored; its ToString result
            // alone decides the outcome.
            string path = values[0].ToString();
            if (string.IsNullOrEmpty(path))
            {
                return Visibility.Hidden;
            }
            else
                return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
