/*
 * One-way binding converter that displays a Grade by its Name. Convert casts without checking, so
 * a null or non-Grade value throws, and ConvertBack always returns null.
 */
using Model;
using System;
using System.Globalization;
using System.Windows.Data;

namespace NewResourceThumbnail
{
    /// <summary>
    /// 年级转换
    /// </summary>
    public class GradeNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Grade g = (Grade)value;
            return g.Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
