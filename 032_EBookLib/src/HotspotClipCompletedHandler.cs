/*
 * Handler signature for hotspot clip-completed events, taking HotspotClipCompletedEventArgs.
 */
using System;

namespace EBookLib
{
    public delegate void HotspotClipCompletedHandler(Object sender, HotspotClipCompletedEventArgs e);
}
