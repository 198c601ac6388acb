/*
 * One-way converter that displays a Model.Subject by its Name.
 */
using System;
using System.Windows.Data;

namespace NewResourceThumbnail
{
    public class SubjectNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-Subject value throws InvalidCastException; a null value throws on the Name
            // access.
            Model.Subject subject = (Model.Subject)value;
            return subject.Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
