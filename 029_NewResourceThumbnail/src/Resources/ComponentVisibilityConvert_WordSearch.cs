/*
 * Multi-binding converter that picks a Visibility for a word-search view element, chosen by the
 * converter parameter. "BtnMulitiSelect" reads a selection mode from values[1].
 * "NoneResourcePanel" reads two item lists and a search state from values[1] to values[3]. Any
 * other parameter yields Hidden, values[0] is never read, and ConvertBack returns null, so the
 * binding works one way only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Collections.ObjectModel;
using WhiteboardModel;

namespace NewResourceThumbnail.Resources
{
    class ComponentVisibilityConvert_WordSearch : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string pName = parameter.ToString();
            switch (pName)
            {
                case "BtnMulitiSelect":
                    {
                        // The mode is parsed from its string form, so values[1] may hold either
                        // the enum or its name; only Single shows the button, and every other mode
                        // collapses it.
                        var m = (ResourceSelectionMode)Enum.Parse(typeof(ResourceSelectionMode), values[1].ToString());
                        if (m == ResourceSelectionMode.Single) return Visibility.Visible;
                        else return Visibility.Collapsed;
                    }
                case "NoneResourcePanel":
                    {
                        var list = (ObservableCollection<ResourceItem>)values[1];
                        var itemsList = (List<ResourceItem>)values[2];
                        var state = (SearchState)Enum.Parse(typeof(SearchState), values[3].ToString());
                        if (state == SearchState.Complete || state == SearchState.PartComplete)
                        {
                            // The empty-result panel shows only after a full or partial finish and
                            // when at least one list is empty; e.g. Complete with 3 and 0 items
                            // gives Visible, while 3 and 2 items give Hidden.
                            return (list.Count > 0 && itemsList.Count > 0) ? Visibility.Hidden : Visibility.Visible;
                        }
                        return Visibility.Hidden;
                    }
            }
            return Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
