/*
 * Image window that the user drags by pressing the left mouse button anywhere on it and closes
 * with Escape or a close button. The file to show is held in the FileSource dependency property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ComponentBase
{
    public partial class WindowImage : Window
    {
        public static DependencyProperty FileSourceProperty = DependencyProperty.Register("FileSource", typeof(string), typeof(WindowImage), new PropertyMetadata(string.Empty));

        public string FileSource
        {
            get { return (string)this.GetValue(FileSourceProperty); }
            set
            {
                this.SetValue(FileSourceProperty, value);
            }
        }
        public WindowImage()
        {
            InitializeComponent();
            // DragMove is called inside the left-button handler because it requires the button to
            // be pressed.
            this.MouseLeftButtonDown += (d, e) => DragMove();
            InitRoutedMethod();
        }

        private void InitRoutedMethod()
        {
            this.KeyUp += new KeyEventHandler(WindowImage_KeyUp);
        }

        private void WindowImage_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseWindow();
            }
        }

        private void close_btn_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        public void CloseWindow()
        {
            // Escape and the close button both end here, and the key handler is detached before
            // Close.
            this.KeyUp -= new KeyEventHandler(WindowImage_KeyUp);
            this.Close();
        }
    }
}
