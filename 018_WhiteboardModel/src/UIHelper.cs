/*
 * Static WPF helpers that work on the visual tree and the dispatcher. They pump pending dispatcher
 * work and give every visual in a window a sequential automation name. They also test whether a
 * mouse event falls inside any of several elements, and find the first descendant or nearest
 * ancestor of a given type. Each tree walk uses VisualTreeHelper, so only visual children are
 * visited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Media;
using System.Windows.Input;

namespace WhiteboardModel
{
    public static class UIHelper
    {
        /// <summary>
        /// Wpf application doevents.
        /// Usage: UIHelper.DoEvents()
        /// </summary>
        private static Action EmptyDelegate = delegate () { };
        /// <summary>
        /// Invoke blocks until the empty delegate runs at Background priority, so queued work of
        /// higher priority, such as layout and rendering, is processed first.
        /// </summary>
        public static void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, EmptyDelegate);
        }

        /// <summary>
        /// Set automation name for every element.
        /// Name start at 'auto0'.
        /// </summary>
        /// <param name="win"></param>
        public static void SetAutomationInfo(this System.Windows.Window win)
        {
            // The counter starts at zero and is passed by reference, so numbering keeps increasing
            // across the recursion. The window itself gets no name.
            int id = 0;
            SetAutomationIdToVisualTreel(win, ref id);
        }

        public static bool ClickInElements(this MouseButtonEventArgs e, params FrameworkElement[] elements)
        {
            return ClickInElements(e, elements.ToList());
        }

        /// <summary>
        /// Returns true at the first element whose own box, from 0,0 to ActualWidth by
        /// ActualHeight, contains the click point; an empty sequence gives false. GetPosition is
        /// taken per element, so each element's transforms are included.
        /// </summary>
        public static bool ClickInElements(this MouseButtonEventArgs e, IEnumerable<FrameworkElement> elements)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");
            
            foreach (var element in elements)
            {
                var p = e.GetPosition(element);
                if (new Rect(0, 0, element.ActualWidth, element.ActualHeight).Contains(p))
                    return true;
            }

            return false;
        }

        static private void SetAutomationIdToVisualTreel(Visual visaul, ref int id)
        {
            // Pre-order walk, naming each child before its own children. Example: children A (with
            // child B) and C become auto0, auto1 and auto2. Any existing automation Name is
            // overwritten, and non-Visual children are skipped along with their subtrees.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visaul); i++)
            {
                Visual chlidVisual = VisualTreeHelper.GetChild(visaul, i) as Visual;
                if (chlidVisual != null)
                {
                    chlidVisual.SetValue(AutomationProperties.NameProperty, "auto" + (id).ToString());
                    id++;
                    SetAutomationIdToVisualTreel(chlidVisual, ref id);
                }
            }
        }

        /// <summary>
        /// Depth-first search returning the first match, or null. With a null or empty name, the
        /// first descendant of type T wins. A child of type T whose name does not match is passed
        /// over without searching beneath it.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null) return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                T childType = child as T;
                if (childType == null)
                {
                    // recursively drill down the tree
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null)
                        break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    // If the child's name is set for search
                    FrameworkElement frameworkElement = child as FrameworkElement;
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        /// <summary>
        /// Tests current itself before walking up with VisualTreeHelper.GetParent, so an element of
        /// type T returns itself. Returns null once the root is passed without a match.
        /// </summary>
        public static T FindAnchestor<T>(DependencyObject current)
        where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }
    }
}
