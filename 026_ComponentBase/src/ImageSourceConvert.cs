/*
 * Turns a bound string into a BitmapImage for WPF binding. The string must be an absolute URI,
 * because the one-argument Uri constructor rejects relative ones. Null or empty input gives an
 * empty string, and ConvertBack always returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace ComponentBase 
{
    public class ImageSourceConvert : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string imagePath = value as string;

            if (string.IsNullOrEmpty(imagePath))
            {
                return "";
            }
            Uri uri = new Uri(value as string);
            BitmapImage image = new BitmapImage(uri);

            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
