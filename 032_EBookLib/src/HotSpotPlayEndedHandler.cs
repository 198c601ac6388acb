/*
 * Handler signature for hotspot play-ended events, taking HotSpotPlayEndedEventArgs.
 */
using System;

namespace EBookLib
{
    public delegate void HotSpotPlayEndedHandler(Object sender, HotSpotPlayEndedEventArgs e);
}
