/*
 * Bundles a System.Drawing bitmap of the card and the list of hotspots into routed event args;
 * both are fixed in the constructor, while IsoPath stays writable.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;

using Model;

namespace EBookLib
{
    /// <summary>
    /// 遍历所有热区，当它们都播放完后触发该事件
    /// </summary>
    public class HotspotClipCompletedEventArgs : RoutedEventArgs
    {
        public HotspotClipCompletedEventArgs(Bitmap cardImage, IList<HotSpot> hotSpots, RoutedEvent routedEvt, object source)
            : base(routedEvt, source)
        {
            CardImage = cardImage;

            HotSpots = hotSpots;
        }

        /// <summary>
        /// The constructor does not set this, so it stays null until a caller assigns it.
        /// </summary>
        public string IsoPath { get; set; }

        public Bitmap CardImage { get; private set; }

        public IList<HotSpot> HotSpots { get; private set; }
    }
}
