/*
 * Routed event arguments that carry an exception, set through the public field after construction,
 * along with the routed event and its source.
 */
using System;
using System.Windows;

namespace BaseMediaControl
{
    public class GifImageExceptionRoutedEventArgs : RoutedEventArgs
    {
        public Exception ErrorException;
        public GifImageExceptionRoutedEventArgs(RoutedEvent routedEvent, object obj)
            : base(routedEvent, obj)
        {

        }
    }
}
