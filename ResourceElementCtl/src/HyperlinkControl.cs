using System.Windows.Controls;

namespace ResourceElementCtl
{
    /// <summary>
    /// A link on a card, shown by its address; a click hands Url to the card's HyperlinkClick.
    /// </summary>
    public class HyperlinkControl : ContentControl
    {
        public string Url { get; set; }
    }
}
