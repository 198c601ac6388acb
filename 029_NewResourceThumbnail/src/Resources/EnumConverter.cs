/*
 * Compares a bound value with the converter parameter for flag-style bindings, and writes the
 * parameter back only on true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace NewResourceThumbnail.Resources
{
    public class EnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // False or any other non-true value returns Binding.DoNothing, so clearing the flag
            // leaves the source unchanged.
            if (value.Equals(true) == false)
                return Binding.DoNothing;

            return parameter;
        }
    }
}
