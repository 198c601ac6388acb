/*
 * Base class for bindable objects: subclasses call NotifyPropertyChanged with a property name to
 * raise PropertyChanged.
 */
using System.Windows;
using System.Windows.Controls;
using Logger;
using Model;
using Utils;
using System.Windows.Media.Animation;

namespace AdvancedCard.ImitateRead
{
    public class PropertyNotifyObject : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string info)
        {
            // Does nothing when no handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }
    }
}
