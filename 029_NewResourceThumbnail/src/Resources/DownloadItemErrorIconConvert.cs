/*
 * Value converter that parses the bound value's text as a DownloadState and shows the element only
 * for Error, collapsing it otherwise. A null value or text that is not a DownloadState throws.
 * Converting back yields null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NewResourceThumbnail.Resources
{
	internal class DownloadItemErrorIconConvert : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			DownloadState downloadState = (DownloadState)Enum.Parse(typeof(DownloadState), value.ToString());
			return (downloadState == DownloadState.Error) ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
