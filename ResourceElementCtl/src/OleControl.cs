using System.Windows.Controls;

namespace ResourceElementCtl
{
    /// <summary>
    /// A document on a card, shown by its name; a click opens it outside the card.
    /// </summary>
    public class OleControl : ContentControl
    {
        public string FileName { get; set; }
    }
}
