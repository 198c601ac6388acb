using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ResourceElementCtl
{
    /// <summary>
    /// A picture on a card. FileName is stored without its folder; the card resolves it.
    /// </summary>
    public class ImageControl : ContentControl
    {
        public string FileName { get; set; }
        public int Num { get; set; }
        public bool IsSelected { get; set; }
        public bool IsGroup { get; set; }
        public Guid ID { get; set; }
        public Guid ParentID { get; set; }

        public void Load(string file)
        {
            FileName = file;
            Content = new Image { Source = new BitmapImage(new Uri(file)), Stretch = System.Windows.Media.Stretch.Fill };
        }
    }
}
