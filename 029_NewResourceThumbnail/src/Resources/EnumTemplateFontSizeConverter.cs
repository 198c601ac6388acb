/*
 * Binding converter that maps an enum value to a font size chosen by the configured theme,
 * comparing the theme's lower-cased name with "uighur". Both sizes are 14, so enums get 14.
 * Non-enum values pass through unchanged, and ConvertBack returns null.
 */
using System;
using System.Windows.Data;

namespace NewResourceThumbnail.Resources
{
    public class EnumTemplateFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value is Enum)
            {
                string theme = Model.ApplicationConfig.Theme;
                int FirstFontsize = 14;
                int SecondFontsize = 14;

                if (theme.ToLower() == "uighur")
                {
                    return FirstFontsize;
                }
                else { return SecondFontsize; };
            }
            else
            {
                return value;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
