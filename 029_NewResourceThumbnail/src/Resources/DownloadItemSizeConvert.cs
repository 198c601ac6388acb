/*
 * Formats a byte count for WPF binding as a two-decimal number with the largest unit among GB, MB,
 * KB and B (steps of 1024) whose value is at least 1. ConvertBack is not supported.
 */
using System;
using System.Windows.Data;

namespace NewResourceThumbnail.Resources
{
    public class DownloadItemSizeConvert:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The bound value must be a boxed long, or the unboxing cast throws. For example, 1536
            // gives 1.50KB and 512 gives 512.00B.
            long size = (long)value;
            string result = string.Empty;
            double gbResult = size / 1024.0 / 1024.0 / 1024.0;
            if (gbResult >= 1)
            {
                return result + gbResult.ToString("0.00") + "GB";
            }
            double mbResult = size / 1024.0 / 1024.0;
            if (mbResult >= 1)
            {
                return result + mbResult.ToString("0.00") + "MB";
            }
            double kbResult = size / 1024.0;
            if (kbResult>=1)
            {
                return result + kbResult.ToString("0.00") + "KB";
            }
            return result + size.ToString("0.00") + "B";
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
