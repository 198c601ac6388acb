/*
 * Maps a HotspotState to the brush used for hotspot text in WPF bindings, where Normal gives black
 * and any other state gives blue; converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

using System.Windows;

namespace EBookLib.Hotsopt.Resource
{
    public class HotspotTextColorConverter : IValueConverter
    {
        #region IValueConverter Members.

        /// <summary>
        /// 热区状态不是未开始时，热区文本颜色为蓝色，否则为黑色
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing cast: a null or non-HotspotState value throws here instead of falling back
            // to a default brush.
            HotspotState hotspotState = (HotspotState)value;

            // Every state other than Normal gives blue, Finish included. Each call creates a new
            // brush.
            if (hotspotState != HotspotState.Normal)
            {
                return new SolidColorBrush(Colors.Blue);
            }

            return new SolidColorBrush(Colors.Black);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings can use this converter, because any attempt to convert back
            // throws.
            throw new NotImplementedException();
        }

        #endregion // IValueConverter Members.
    }
}
