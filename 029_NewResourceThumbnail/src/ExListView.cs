/*
 * Turns mouse gestures on the list into three events. Every press raises ListViewDragDrop, with a
 * null item when the press missed every item. A press on empty space that is not on a button arms
 * a rubber band. The band state is held in two fields: _bandStart is set on press and cleared on
 * release, and _banding turns true once the pointer passes the system drag threshold. On release,
 * the band is tested against the realized, visible item containers, and the hits are reported
 * through DragSelected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NewResourceThumbnail
{
    /// <summary>
    /// The resource list: its items panel is a VirtualizingPagerPanel. A press on an item offers it
    /// for dragging out (ListViewDragDrop); a drag from empty space is a rubber-band selection
    /// (StartThumbDragDelta once it moves), whose rectangle is reported on release (DragSelected).
    /// </summary>
    public class ExListView : ListView
    {
        /// <summary>
        /// Press point in list coordinates; null means no band is armed.
        /// </summary>
        private Point? _bandStart;
        /// <summary>
        /// Turns true on the first move past the threshold, so StartThumbDragDelta fires at most
        /// once per press.
        /// </summary>
        private bool _banding;

        public event EventHandler<DragSelectedEventArgs> DragSelected;
        public event EventHandler<StartThumbDragDeltaEventArgs> StartThumbDragDelta;
        public event EventHandler<ListViewDragDropEventArgs> ListViewDragDrop;

        /// <summary>
        /// Searches the visual tree on every read, so it is null until the template has produced
        /// the panel.
        /// </summary>
        public VirtualizingPagerPanel PagerPanel
        {
            get { return FindPanel(this); }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // ContainerFromElement walks up from the pressed element to its ListViewItem; the
            // result is null when the press was outside any item.
            ListViewItem item = ItemsControl.ContainerFromElement(this, e.OriginalSource as DependencyObject) as ListViewItem;
            EventArgExtensions.Raise(new ListViewDragDropEventArgs { DragedListViewItem = item }, this, ref ListViewDragDrop);
            // Presses on buttons are excluded, so clicking a button inside the list never arms a
            // band.
            if (item == null && !(e.OriginalSource is System.Windows.Controls.Primitives.ButtonBase))
            {
                _bandStart = e.GetPosition(this);
                _banding = false;
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            // Acts only while a band is armed, has not yet started and the left button is still
            // down.
            if (_bandStart == null || _banding || e.LeftButton != MouseButtonState.Pressed) return;
            Vector moved = e.GetPosition(this) - _bandStart.Value;
            // For example, with a threshold of 4, a move of (3, 5) starts the band because the Y
            // distance exceeds it.
            if (System.Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance || System.Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                _banding = true;
                EventArgExtensions.Raise(new StartThumbDragDeltaEventArgs(), this, ref StartThumbDragDelta);
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (_bandStart == null) return;
            // Rect built from two points normalizes the corners, so dragging up or left still
            // gives a positive size.
            Rect band = new Rect(_bandStart.Value, e.GetPosition(this));
            // Cleared before the _banding check, so a click without movement disarms the band
            // without raising anything.
            _bandStart = null;
            if (!_banding) return;
            List<object> selection = new List<object>();
            foreach (object item in Items)
            {
                FrameworkElement container = ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                // Virtualized items have no container and are skipped, so only realized items can
                // be band-selected; zero width marks a container that is not laid out.
                if (container == null || !container.IsVisible || container.ActualWidth == 0) continue;
                // Maps the container's bounds into list coordinates, the same space as the band.
                Rect bounds = container.TransformToAncestor(this).TransformBounds(new Rect(container.RenderSize));
                if (band.IntersectsWith(bounds)) selection.Add(item);
            }
            EventArgExtensions.Raise(new DragSelectedEventArgs(selection), this, ref DragSelected);
        }

        /// <summary>
        /// Depth-first search that returns the first VirtualizingPagerPanel found below parent, or
        /// null.
        /// </summary>
        private static VirtualizingPagerPanel FindPanel(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                VirtualizingPagerPanel panel = child as VirtualizingPagerPanel ?? FindPanel(child);
                if (panel != null) return panel;
            }
            return null;
        }
    }
}
