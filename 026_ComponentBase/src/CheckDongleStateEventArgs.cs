/*
 * Routed event arguments that add no data; the constructor hands the routed event and source
 * straight to RoutedEventArgs.
 */
using System.Windows;

namespace ComponentBase
{
    /// <summary>
    /// 判断加密狗状态事件
    /// </summary>
    public class CheckDongleStateEventArgs : RoutedEventArgs
    {
        public CheckDongleStateEventArgs(RoutedEvent routedEvent, object source):base(routedEvent,source)
        {
        }
    }
}
