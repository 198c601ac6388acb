/*
 * A ComboBox with a sort-direction toggle button and extra bindable layout settings. Clicking the
 * template's sort button flips SortDirection between ASC and DESC and raises SortDirectionChanged.
 * Clicking an already selected item in the drop-down raises the same event without changing the
 * direction. To make that possible, selection changes attach a mouse handler to each newly
 * selected item's container and detach it from deselected ones. Items whose container does not
 * exist yet are queued until the item container generator reports ContainersGenerated.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NewResourceThumbnail
{
    [TemplatePart(Name = "PART_BtnSortDirection", Type = typeof(Button))]
    public sealed class ExComboBox : ComboBox
    {
        /// <summary>
        /// Defaults are SortDirection ASC, ShowSortButton true and DropDownPlacement Bottom;
        /// HeaderDecorateTemplate has no default value.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty =
            DependencyProperty.Register("SortDirection",
            typeof(SortDirection), typeof(ExComboBox), new PropertyMetadata(SortDirection.ASC));

        public static readonly DependencyProperty ShowSortButtonProperty =
            DependencyProperty.Register("ShowSortButton", typeof(bool), typeof(ExComboBox), new PropertyMetadata(true));

        public static readonly DependencyProperty DropDownPlacementProperty =
            DependencyProperty.Register("DropDownPlacement", typeof(PlacementMode), typeof(ExComboBox), new PropertyMetadata(PlacementMode.Bottom));

        public static readonly DependencyProperty HeaderDecorateTemplateProperty =
            DependencyProperty.Register("HeaderDecorateTemplate", typeof(ControlTemplate), typeof(ExComboBox));

        public event EventHandler<SortDirectionChangedEventArgs> SortDirectionChanged;

        public ControlTemplate HeaderDecorateTemplate
        {
            get { return (ControlTemplate)GetValue(HeaderDecorateTemplateProperty); }
            set { SetValue(HeaderDecorateTemplateProperty, value); }
        }

        public PlacementMode DropDownPlacement
        {
            get { return (PlacementMode)GetValue(DropDownPlacementProperty); }
            set { SetValue(DropDownPlacementProperty, value); }
        }

        public SortDirection SortDirection
        {
            get { return (SortDirection)GetValue(SortDirectionProperty); }
            set { SetValue(SortDirectionProperty, value); }
        }

        public bool ShowSortButton
        {
            get { return (bool)GetValue(ShowSortButtonProperty); }
            set { SetValue(ShowSortButtonProperty, value); }
        }

        /// <summary>
        /// Selected items whose ComboBoxItem container was not yet generated when they were
        /// selected; ItemContainerGeneratorStatusChanged drains and clears this list.
        /// </summary>
        private readonly List<object> _pendingAddHandlerItems = new List<object>();

        public ExComboBox()
        {
            // Subscribed for the control's lifetime so queued items get their handler once
            // containers appear.
            this.ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
        }

        private Button _btnSortDir;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must provide a Button named PART_BtnSortDirection, or the Click
            // subscription fails on null. The null check keeps Click from being attached twice
            // when the template is applied again.
            if (_btnSortDir == null)
            {
                _btnSortDir = (Button)Template.FindName("PART_BtnSortDirection", this);
                _btnSortDir.Click += BtnSortDirClick;
            }

        }

        private void BtnSortDirClick(object sender, RoutedEventArgs e)
        {
            // Anything other than DESC becomes DESC, so ASC → DESC and DESC → ASC. The property is
            // set before the event, so handlers read the new value.
            SortDirection = SortDirection == SortDirection.DESC ?
                    SortDirection.ASC : SortDirection.DESC;

            OnSortDirectionChanged();
        }

        private void OnSortDirectionChanged()
        {
            // The event arguments carry the SortDirection value at the moment the event is raised.
            EventArgExtensions.Raise(new SortDirectionChangedEventArgs(SortDirection), this, ref SortDirectionChanged);
        }

        /// <summary>
        /// 重新选择已经选择过的Item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SelectedItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Raises SortDirectionChanged with the unchanged direction, so a click on the item
            // that is already selected still notifies listeners even though no selection change
            // occurs.
            OnSortDirectionChanged();
        }

        void ItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            // Only acts once generation has finished. Each queued item still in Items gets the
            // handler on its container; items no longer in the list are dropped.
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                foreach (object obj in _pendingAddHandlerItems)
                {
                    int i = Items.IndexOf(obj);
                    if (i > -1)
                    {
                        ComboBoxItem cmbItem = ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
                        if (cmbItem != null)
                        {
                            cmbItem.PreviewMouseLeftButtonDown += SelectedItemPreviewMouseLeftButtonDown;
                        }
                    }
                }

                // The queue is emptied even for items whose container is still missing, so those
                // are not retried.
                _pendingAddHandlerItems.Clear();
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // For each newly selected item the handler goes onto its ComboBoxItem when one exists.
            // The as-cast yields null both when no container is generated and when the container
            // is not a ComboBoxItem; either way the item is queued.
            foreach (object obj in e.AddedItems)
            {
                int i = Items.IndexOf(obj);
                if (i > -1)
                {
                    ComboBoxItem cmbItem = ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
                    if (cmbItem != null)
                    {
                        cmbItem.PreviewMouseLeftButtonDown += SelectedItemPreviewMouseLeftButtonDown;
                    }
                    else
                    {
                        _pendingAddHandlerItems.Add(obj);
                    }
                }
            }

            // Deselected items lose the handler when their container exists; removing a handler
            // that was never added has no effect.
            foreach (object obj in e.RemovedItems)
            {
                int i = Items.IndexOf(obj);
                if (i > -1)
                {
                    ComboBoxItem cmbItem = ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
                    if (cmbItem != null)
                    {
                        cmbItem.PreviewMouseLeftButtonDown -= SelectedItemPreviewMouseLeftButtonDown;
                    }
                }
            }
        }
    }
}
