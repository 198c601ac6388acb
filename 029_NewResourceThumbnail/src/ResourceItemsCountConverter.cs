using System;
using System.Globalization;
using System.Windows.Data;

namespace NewResourceThumbnail
{
    /// <summary>
    /// The pager's total: the panel's child count, or the view's count when the server pages
    /// (values: ChildrenCount, ResourceItemsCount, RemotePager).
    /// </summary>
    public class ResourceItemsCountConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool remotePager = values[2] is bool && (bool)values[2];
            object count = remotePager ? values[1] : values[0];
            return count is int ? count : 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
