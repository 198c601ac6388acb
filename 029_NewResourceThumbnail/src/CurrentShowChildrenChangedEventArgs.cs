/*
 * Event data carrying a read-only collection of UI elements; the constructor stores it as given,
 * null included, and the private setter keeps handlers from replacing it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace NewResourceThumbnail
{
    public class CurrentShowChildrenChangedEventArgs:EventArgs
    {
        public CurrentShowChildrenChangedEventArgs(ReadOnlyCollection<UIElement> currentShowChildren)
        {
            CurrentShowChildren = currentShowChildren;
        }
        /// <summary>
        /// 核心展示区域项集合
        /// </summary>
        public ReadOnlyCollection<UIElement> CurrentShowChildren
        {
            get;
            private set;
        }
    }
}
