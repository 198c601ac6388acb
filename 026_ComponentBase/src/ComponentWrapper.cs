using System.Windows;
using System.Windows.Controls;

namespace ComponentBase
{
    /// <summary>
    /// Shows a card's content with a close button at its top right; the button raises
    /// CloseEventHandler.
    /// </summary>
    public class ComponentWrapper : Grid
    {
        private Button mCloseBtn;

        public event RoutedEventHandler CloseEventHandler;

        public ComponentWrapper(ContentControl content)
        {
            if (content != null)
            {
                Children.Add(content);
            }
            mCloseBtn = new Button { Content = "×", Width = 32, Height = 32, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
            mCloseBtn.Click += (s, e) => { if (CloseEventHandler != null) CloseEventHandler(this, e); };
            Children.Add(mCloseBtn);
        }

        public void SetCloseBtnHidden()
        {
            mCloseBtn.Visibility = Visibility.Hidden;
        }

        public void SetCloseBtnVisible()
        {
            mCloseBtn.Visibility = Visibility.Visible;
        }
    }
}
