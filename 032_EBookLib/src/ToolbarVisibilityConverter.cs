using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace EBookLib
{
    /// <summary>
    /// 热区工具栏Visibility转换器。
    /// 1. 当点击状态未开始和已经完成时不显示；
    /// 2. 当允许显示工具栏时不显示
    /// </summary>
    public class ToolbarVisibilityConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// 当允许显示工具栏，或点击状态未开始、已经完成时隐藏，否则显示
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both casts throw if a binding supplies another type or an unset value, so the
            // bindings must always deliver a HotspotState and a bool, in that order.
            HotspotState currentHotspotState = (HotspotState)value[0];

            bool showToolbarFlag = (bool)value[1];

            // A true flag hides the toolbar in any state. Otherwise only Normal and Finish hide it.
            if ((showToolbarFlag == true)
                || currentHotspotState == HotspotState.Normal
                || currentHotspotState == HotspotState.Finish)
            {
                return Visibility.Hidden;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
