/*
 * Handler signature for hotspot clip-start events, taking HotspotClipStartEventArgs.
 */
using System;

namespace EBookLib
{
    public delegate void HotspotClipStartHandler(Object sender, HotspotClipStartEventArgs e);
}
