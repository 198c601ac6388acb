/*
 * A one-way WPF value converter that turns a bool mute flag into a button style: true gives
 * fullScreenMuteStyle and false gives fullScreenVolumeStyle.
 */
using System;
using System.Windows;
using System.Windows.Data;


namespace WhiteboardModel
{
    public class FullScreenVolumeStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Style style = new Style();

            // A parentless element is used only for resource lookup, so the search reaches
            // application resources; a missing key returns null.
            FrameworkElement root = new FrameworkElement();
            // The value must be a bool, because any other value throws on the unbox.
            if (!(bool)value)
            {
                style = root.TryFindResource("fullScreenVolumeStyle") as Style;
            }
            else
            {
                style = root.TryFindResource("fullScreenMuteStyle") as Style;
            }

            return style;
        }

        /// <summary>
        /// Only one-way binding is supported, so this returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
