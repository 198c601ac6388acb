/*
 * Turns enum values into display text for WPF bindings. Convert first builds a fallback text from
 * the value's DescriptionAttribute, or from the member name when that attribute is missing.
 * GetDescriptionFromThemes then looks up a themed string for ResourceItemSortMode and
 * ResourceItemFilter values. It keeps the fallback whenever that lookup gives nothing. Values that
 * are not enums pass through unchanged, and nothing converts back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows;
using System.ComponentModel;
using Model;
using WhiteboardModel;

namespace NewResourceThumbnail.Resources
{
    public class EnumTemplateConverter : IValueConverter
    {
        #region IValueConverter 成员

    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Only enums are translated; strings, numbers and other objects are returned as they
            // are.
            if (value is Enum)
            {
                Enum e = value as Enum;
                var attr = AttributeHelper.GetEnumAttribute<DescriptionAttribute>(e);
                // Example: a member with no DescriptionAttribute falls back to e.ToString(), which
                // is its member name.
                string defaultDescription = attr == null ? e.ToString() : attr.Description;

                // The original boxed value is passed on so the helper can test it against the
                // specific enum types it knows.
                return GetDescriptionFromThemes(value, defaultDescription);
            }

            // Any value that is not an enum reaches the target unchanged.
            return value;
        }

        /// <summary>
        /// The converter is one-way, so a binding that pushes a value back receives null rather
        /// than an enum.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// 从皮肤中获取值
        /// </summary>
        /// <param name="defaultDescription">若从皮肤资源中未找到值，则使用该值</param>
        private string GetDescriptionFromThemes(object value, string defaultDescription)
        {
            // An empty string marks "not found" for the check at the end. It stays empty for other
            // enum types and for members that no case below handles.
            string text = string.Empty;

            if (value is ResourceItemSortMode)
            {
                ResourceItemSortMode sortMode = (ResourceItemSortMode)value;
                switch (sortMode)
                {
                    // Each case reads one key from the ResourceThumbnail section through
                    // GetResourceByConfig and turns the result into text with ToString.
                    case ResourceItemSortMode.Default:
                        text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Default_txt").ToString();
                        break;
                    // ByCreationTime and ByModifyTime both read the "time" key, so the two modes
                    // show the same label.
                    case ResourceItemSortMode.ByCreationTime:
                        text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "time").ToString();
                        break;
                    case ResourceItemSortMode.ByExtension:
                        text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "type").ToString();
                        break;
                    case ResourceItemSortMode.ByModifyTime:
                        text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "time").ToString();
                        break;
                    case ResourceItemSortMode.ByName:
                        text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "name").ToString();
                        break;
                    case ResourceItemSortMode.BySize:
                        text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "size").ToString();
                        break;
                }
            }
            else if (value is ResourceItemFilter)
            {
                ResourceItemFilter filter = (ResourceItemFilter)value;
                switch (filter)
                {
                    case ResourceItemFilter.All:
                        text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Allclassify_txt").ToString();
                        break;
                    case ResourceItemFilter.CardPackage:
                        text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "card").ToString();
                        break;
                    case ResourceItemFilter.Courseware:
                        text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "courseware").ToString();
                        break;
                    case ResourceItemFilter.Dictionary:
                        // The Dictionary label depends on the global owner application: Dict2_txt
                        // when it is ResExploer, and Dict_txt for any other owner.
                        if (WhiteboardModel.GlobalVariables._resExlporerOwner == EnumApplicationId.ResExploer)
                        {
                            text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Dict2_txt").ToString();
                        }
                        else
                        {
                            text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "Dict_txt").ToString();
                        }
                        break;
                    case ResourceItemFilter.Material:
                        text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "material").ToString();
                        break;
                    case ResourceItemFilter.Poem:
                        text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "poetry").ToString();
                        break;
                    case ResourceItemFilter.VirExpriment:
                        text = WhiteboardModel.GlobalVariables.GetResourceByConfig("ResourceThumbnail", "VirLab_txt").ToString();
                        break;
                }
            }

            // Example: for ResourceItemSortMode.BySize, if the "size" lookup gives an empty
            // string, the description or member name worked out in Convert is returned instead.
            if (string.IsNullOrEmpty(text))
            {
                return defaultDescription;
            }
            else
            {
                return text;
            }
        }

        #endregion

    #endregion
    }
}
