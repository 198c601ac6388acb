using System.Windows;
using System.Windows.Controls;
using Model;
using UserTrackService;

namespace ComponentBase
{
    /// <summary>
    /// Shows a card's content under a row holding its close button, so the button covers none of
    /// the card; the button raises CloseEventHandler. A card that is an IResourceControl gets its
    /// key presses, has its usage records kept by usage tracking, and is disposed when it leaves
    /// the page.
    /// </summary>
    public class ComponentWrapper : Grid
    {
        private Button mCloseBtn;

        public event RoutedEventHandler CloseEventHandler;

        public ComponentWrapper(ContentControl content)
        {
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition());
            if (content != null)
            {
                SetRow(content, 1);
                Children.Add(content);
            }
            mCloseBtn = new Button { Content = "×", Width = 32, Height = 32, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
            mCloseBtn.Click += (s, e) => { if (CloseEventHandler != null) CloseEventHandler(this, e); };
            Children.Add(mCloseBtn);

            IResourceControl card = content as IResourceControl;
            if (card != null)
            {
                // Focused when shown, so that its keys (034: F1/F2/F3/F6) reach it.
                Focusable = true;
                Loaded += (s, e) => Focus();
                PreviewKeyDown += (s, e) => card.DoPreviewKeyDownHandler(e);
                card.UserTraking += (s, e) =>
                {
                    FileTrackArgs file = e as FileTrackArgs;
                    if (file != null)
                    {
                        UserTracking.Instance.TrackFile(EnumApplicationId.EBook, file.FileLocation, file.FileType, file.Data);
                    }
                };
                Unloaded += (s, e) => card.Dispose();
            }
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
