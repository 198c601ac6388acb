/*
 * WPF converter that shows a Volumn by its Name; null or any value that is not a Volumn makes it
 * throw.
 */
using System;
using System.Windows.Data;
using Model;

namespace NewResourceThumbnail
{
    public class VolumnNameConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Volumn v = (Volumn)value;
            return v.Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way; converting back always gives null.
            return null;
        }

        #endregion
    }
}
