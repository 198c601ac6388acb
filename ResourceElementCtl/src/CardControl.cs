using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Model;

namespace ResourceElementCtl
{
    /// <summary>
    /// Shows a v2 card: the elements of its XAML on a canvas, their files taken from the card
    /// folder. Clicks on pictures, documents, videos and links are handed to the card's events.
    /// </summary>
    public class CardControl : ContentControl
    {
        private static readonly string[] VideoExts = { ".mp4", ".wmv", ".avi", ".flv", ".mpg", ".mov" };

        public event EventHandler ShowImageOut;
        public event EventHandler OpenFileOuter;
        public event EventHandler OpenVideoOuter;
        public event EventHandler HyperlinkClick;

        /// <summary>
        /// Called with the MediaBox whose full-screen button was pressed.
        /// </summary>
        public EventHandler OnVideoFullScreen;

        public ResourceObject ResObject { get; set; }
        public string ShowOutVideoFile { get; private set; }
        public List<string> ShowOutImageFile { get; private set; } = new List<string>();

        public void DataBind(ResourceObject resObj)
        {
            object root;
            using (FileStream stream = File.OpenRead(resObj.Xaml))
            {
                root = XamlReader.Load(stream);
            }
            Canvas page = new Canvas { Width = resObj.Width, Height = resObj.Height };
            // The XAML holds either one element or a list of them.
            foreach (UIElement element in ((root as IEnumerable) ?? new[] { root }).OfType<UIElement>().ToList())
            {
                Bind(element, resObj.LocalFilePath);
                page.Children.Add(element);
            }
            Content = page;
        }

        private void Bind(object element, string cardDir)
        {
            if (element is ImageControl)
            {
                ImageControl image = (ImageControl)element;
                image.Load(CardFile(cardDir, image.FileName));
                image.MouseLeftButtonUp += (s, e) =>
                {
                    ShowOutImageFile = new List<string> { image.FileName };
                    ShowImageOut?.Invoke(this, e);
                };
            }
            else if (element is AreaControl)
            {
                ((AreaControl)element).Load(cardDir);
            }
            else if (element is MediaBox)
            {
                MediaBox box = (MediaBox)element;
                box.FilePath = CardFile(cardDir, box.FilePath);
                box.VideoCtrl.OnFullScreen += (s, e) => OnVideoFullScreen?.Invoke(box, e);
            }
            else if (element is OleControl)
            {
                OleControl ole = (OleControl)element;
                ole.FileName = CardFile(cardDir, ole.FileName);
                ole.Content = Path.GetFileName(ole.FileName);
                ole.MouseLeftButtonUp += (s, e) =>
                {
                    if (VideoExts.Contains(Path.GetExtension(ole.FileName).ToLower()))
                    {
                        ShowOutVideoFile = ole.FileName;
                        OpenVideoOuter?.Invoke(this, e);
                    }
                    else
                    {
                        OpenFileOuter?.Invoke(ole, e);
                    }
                };
            }
            else if (element is HyperlinkControl)
            {
                HyperlinkControl link = (HyperlinkControl)element;
                link.Content = link.Url;
                link.MouseLeftButtonUp += (s, e) => HyperlinkClick?.Invoke(link, e);
            }
            else if (element is DependencyObject)
            {
                foreach (object child in LogicalTreeHelper.GetChildren((DependencyObject)element).Cast<object>().ToList())
                {
                    Bind(child, cardDir);
                }
            }
        }

        /// <summary>
        /// Card files are kept in the card folder, whatever folder the XAML names.
        /// </summary>
        private static string CardFile(string cardDir, string file)
        {
            return Path.Combine(cardDir, Path.GetFileName(file ?? string.Empty));
        }
    }
}
