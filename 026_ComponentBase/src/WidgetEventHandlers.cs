using System.Windows;

namespace ComponentBase
{
    /// <summary>
    /// Handlers of the routed events that BaseControl registers.
    /// </summary>
    public delegate void WidgetClickedHandler(object sender, RoutedEventArgs e);
    public delegate void WidgetDataChanagedHandler(object sender, RoutedEventArgs e);
    public delegate void WidgetDeletingChanagedHandler(object sender, RoutedEventArgs e);
    public delegate void CheckDongleStateEventHandler(object sender, CheckDongleStateEventArgs e);
}
