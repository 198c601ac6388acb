/*
 * Multi-binding converter whose result depends on how many values are bound: one value yields
 * whether it is a non-empty string, two also require the second to be Brushes.Black, and three
 * return Visibility.Visible or Hidden instead of a bool.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace NewResourceThumbnail
{
    public class BoolConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.Length == 1)
            {
                return !String.IsNullOrEmpty((value[0] as string));
            }
            else if (value.Length == 2)
            {
                // The brush test compares references, so a separately created black brush that is
                // not the shared Brushes.Black instance fails it.
                return !String.IsNullOrEmpty((value[0] as string))
                    && ((value[1] as Brush) == Brushes.Black);
            }
            else if (value.Length == 3)
            {
                // The ternary applies to the whole conjunction. value[2] counts only when it is a boxed true.
                return !String.IsNullOrEmpty((value[0] as string))
                    && ((value[1] as Brush) == Brushes.Black) && ((value[2] as bool?) == true)
                    ? Visibility.Visible : Visibility.Hidden;
            }
            // Any other count, including zero, yields null.
            return null;
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
