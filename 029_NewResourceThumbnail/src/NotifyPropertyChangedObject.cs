/*
 * Base class that lets derived types raise PropertyChanged for a named property, so WPF bindings
 * can refresh.
 */
using System.ComponentModel;

namespace NewResourceThumbnail
{
    public abstract class NotifyPropertyChangedObject : INotifyPropertyChanged
    {
        #region Notify of Property Change
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion //Notify of Property Change
    }
}
