/*
 * Maps the view model's ResourceSelectionMode to the WPF SelectionMode: Single stays Single and
 * every other value becomes Multiple. value must be the boxed enum itself because it is cast
 * directly, and ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;

namespace NewResourceThumbnail.Resources
{
    /// <summary>
    /// 资源选择模式转换
    /// </summary>
    public class ResourceSelectionModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ResourceSelectionMode m = (ResourceSelectionMode)value;

            return m == ResourceSelectionMode.Single ? SelectionMode.Single : SelectionMode.Multiple;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
