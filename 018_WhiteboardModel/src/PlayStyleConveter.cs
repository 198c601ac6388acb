/*
 * Multi-binding converter that picks a button style from the media state passed as its second
 * value: Play returns the resource "pauseStyle", and every other state returns "playStyle".
 */
using System;
using System.Windows;
using System.Windows.Data;
using Model;

namespace WhiteboardModel
{
    public class PlayStyleConveter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object obj = values[0];
            string mediaState = values[1] as string;
            // A null, empty or non-string state counts as Play, so the pause style is shown.
            if(string.IsNullOrEmpty(mediaState))
                mediaState = MediaPlayState.Play.ToString();

            // Parse is case-sensitive and throws for a non-empty string that names no
            // MediaPlayState member; for example, a lower-case "play" fails.
            MediaPlayState curState = (MediaPlayState)Enum.Parse(typeof(MediaPlayState), mediaState);

            Style style = new Style();
            // A new element has no parent, so TryFindResource falls back to application-level
            // resources and returns null, not an exception, when the key is missing.
            FrameworkElement f = new FrameworkElement();
            style = (Style)f.TryFindResource("playStyle");
            switch (curState)
            {
                case MediaPlayState.Play:
                    style = (Style)f.TryFindResource("pauseStyle");
                    break;
                case MediaPlayState.Pause:
                case MediaPlayState.Stop:
                    style = (Style)f.TryFindResource("playStyle");
                    break;
                default:
                    style = (Style)f.TryFindResource("playStyle");
                    break;
            }

            return style;
        }

        /// <summary>
        /// One-way only: nothing is converted back.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
