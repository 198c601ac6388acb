/*
 * Handler signature for hotspot click events, taking HotspotClickedEventArgs.
 */
using System;

namespace EBookLib
{
    public delegate void HotspotClickedHandler(Object sender, HotspotClickedEventArgs e);
}
