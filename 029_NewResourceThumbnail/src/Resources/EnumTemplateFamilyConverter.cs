/*
 * A one-way WPF converter that maps sort-mode and filter enum values to a font family name.
 * Non-enum values pass through unchanged. Enum values go to GetDescriptionFontFromThemes, which
 * starts from a fixed default family. It replaces that family with a font looked up through
 * GlobalVariables.GetResourceByConfig in the "ResourceThumbnail" section, using a key chosen per
 * enum member, and returns the family's string form. Enum types other than the two handled ones,
 * and members without a case, keep the default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using WhiteboardModel;

namespace NewResourceThumbnail.Resources
{
    public class EnumTemplateFamilyConverter : IValueConverter
    {
        #region IValueConverter 成员

        /// <summary>
        /// Any Enum qualifies, including enums of other types; those come back as the default
        /// family name rather than unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Enum)
            {
                return GetDescriptionFontFromThemes(value);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported; a two-way binding would push null to the source.
            return null;
        }

        #endregion
        private string GetDescriptionFontFromThemes(object value)
        {
            // Fallback family returned when no case below replaces it.
            FontFamily f = new FontFamily("Microsoft YaHei");
            if (value is ResourceItemSortMode)
            {
                ResourceItemSortMode mode = (ResourceItemSortMode)value;
                // The key string picks the configured font. ByCreationTime and ByModifyTime both
                // use "time", so they always get the same font. The looked-up resource is cast to
                // FontFamily, so a resource of another type throws InvalidCastException.
                switch (mode)
                {
                    case ResourceItemSortMode.Default:
                        f = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Default_txt", "font");
                        break;
                    case ResourceItemSortMode.ByCreationTime:
                        f = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "time", "font");
                        break;
                    case ResourceItemSortMode.ByExtension:
                        f = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "type", "font");
                        break;
                    case ResourceItemSortMode.ByModifyTime:
                        f = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "time", "font");
                        break;
                    case ResourceItemSortMode.ByName:
                        f = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "name", "font");
                        break;
                    case ResourceItemSortMode.BySize:
                        f = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "size", "font");
                        break;
                    default:
                        break;
                }
            }
            // Checked independently of the block above, but a value has only one type, so at most
            // one switch runs.
            if (value is ResourceItemFilter)
            {
                ResourceItemFilter filter = (ResourceItemFilter)value;
                switch (filter)
                {
                    case ResourceItemFilter.All:
                        f = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Allclassify_txt", "font");
                        break;
                    case ResourceItemFilter.CardPackage:
                        f = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "card", "font");
                        break;
                    case ResourceItemFilter.Courseware:
                        f = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "courseware", "font");
                        break;
                    case ResourceItemFilter.Dictionary:
                        f = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Dict_txt", "font");
                        break;
                    case ResourceItemFilter.Material:
                        f = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "material", "font");
                        break;
                    case ResourceItemFilter.Poem:
                        f = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "poetry", "font");
                        break;
                    case ResourceItemFilter.VirExpriment:
                        f = (FontFamily)GlobalVariables.GetResourceByConfig("ResourceThumbnail", "VirLab_txt", "font");
                        break;
                    default:
                        break;
                }
            
            }
            // FontFamily.ToString gives the family source string; for example, the default yields
            // "Microsoft YaHei".
            return f.ToString();
        }
    }
}
