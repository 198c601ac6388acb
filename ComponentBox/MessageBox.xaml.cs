/*
 * Builds a modal message window whose buttons follow a MessageBoxButton value and whose icon
 * follows a MessageBoxImage value. Each button it adds stores its result in Result and closes the
 * dialog by setting DialogResult, so callers read Result after ShowDialog returns. The text goes
 * in through Info, or through InfoText when more inlines follow it.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace ComponentBox
{
    /// <summary>
    /// The program's message window: Info is the text, and the button pressed is Result (None
    /// when the window is closed otherwise).
    /// </summary>
    public partial class MessageBox : Window
    {
        public MessageBox()
            : this(MessageBoxButton.OK, MessageBoxImage.None)
        {
        }

        internal MessageBox(MessageBoxButton buttons, MessageBoxImage image)
        {
            InitializeComponent();
            // An enum value outside these four cases adds no button at all.
            switch (buttons)
            {
                case MessageBoxButton.OK:
                    AddButton(MessageBoxResult.OK);
                    break;
                case MessageBoxButton.OKCancel:
                    AddButton(MessageBoxResult.OK);
                    AddButton(MessageBoxResult.Cancel);
                    break;
                case MessageBoxButton.YesNo:
                    AddButton(MessageBoxResult.Yes);
                    AddButton(MessageBoxResult.No);
                    break;
                case MessageBoxButton.YesNoCancel:
                    AddButton(MessageBoxResult.Yes);
                    AddButton(MessageBoxResult.No);
                    AddButton(MessageBoxResult.Cancel);
                    break;
            }
            Icon icon = GetSystemIcon(image);
            // A null icon, as for MessageBoxImage.None, collapses the image so the text keeps its
            // space.
            if (icon == null)
            {
                iconImage.Visibility = Visibility.Collapsed;
            }
            else
            {
                iconImage.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }

        public string Info
        {
            get { return infoText.Text; }
            set { infoText.Text = value; }
        }

        internal TextBlock InfoText
        {
            get { return infoText; }
        }

        /// <summary>
        /// Stays None, the enum's default, when the window is closed without a button.
        /// </summary>
        internal MessageBoxResult Result { get; private set; }

        private void AddButton(MessageBoxResult result)
        {
            // The caption is the localized text keyed by the result's name, such as "Yes" or
            // "Cancel".
            Button button = new Button { Content = Texts.Get(result.ToString()), MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
            button.IsDefault = result == MessageBoxResult.OK || result == MessageBoxResult.Yes;
            button.IsCancel = result == MessageBoxResult.Cancel;
            button.Click += (sender, e) =>
            {
                Result = result;
                // Setting DialogResult closes the modal window. For YesNoCancel, pressing No gives
                // DialogResult false and Result No, so Result is what tells No apart from Cancel.
                DialogResult = result != MessageBoxResult.Cancel && result != MessageBoxResult.No;
            };
            buttonPanel.Children.Add(button);
        }

        /// <summary>
        /// Error and Stop share Hand's value, Warning shares Exclamation's, and Information shares
        /// Asterisk's, so those values get icons too.
        /// </summary>
        private static Icon GetSystemIcon(MessageBoxImage image)
        {
            switch (image)
            {
                case MessageBoxImage.Hand:
                    return SystemIcons.Hand;
                case MessageBoxImage.Question:
                    return SystemIcons.Question;
                case MessageBoxImage.Exclamation:
                    return SystemIcons.Exclamation;
                case MessageBoxImage.Asterisk:
                    return SystemIcons.Asterisk;
                default:
                    return null;
            }
        }
    }
}
