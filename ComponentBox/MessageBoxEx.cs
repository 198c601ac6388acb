using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace ComponentBox
{
    /// <summary>
    /// Shows a ComponentBox.MessageBox modally and returns the button pressed. Callable from any
    /// thread: the box is shown on the application's UI thread, over its main window.
    /// </summary>
    public static class MessageBoxEx
    {
        public static MessageBoxResult Show(string message)
        {
            return Show(message, null, string.Empty, MessageBoxButton.OK, MessageBoxImage.None);
        }

        /// <summary>
        /// runs (may be null) follow the message in the same text.
        /// </summary>
        public static MessageBoxResult Show(string message, List<Run> runs)
        {
            return Show(message, runs, string.Empty, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Show(message, null, caption, button, icon);
        }

        private static MessageBoxResult Show(string message, List<Run> runs, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Application app = Application.Current;
            if (app != null && !app.Dispatcher.CheckAccess())
            {
                return (MessageBoxResult)app.Dispatcher.Invoke(new Func<MessageBoxResult>(() => Show(message, runs, caption, button, icon)));
            }
            MessageBox box = new MessageBox(button, icon) { Info = message, Title = caption ?? string.Empty };
            if (runs != null)
            {
                box.InfoText.Inlines.AddRange(runs);
            }
            if (app != null && app.MainWindow != null && app.MainWindow.IsVisible)
            {
                box.Owner = app.MainWindow;
            }
            box.ShowDialog();
            return box.Result;
        }
    }
}
