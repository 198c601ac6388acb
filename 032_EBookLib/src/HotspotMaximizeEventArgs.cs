using System;

namespace EBookLib
{
    /// <summary>
    /// Event signature pairing the sender with HotspotMaximizeEventArgs for hotspot maximize
    /// notifications.
    /// </summary>
    public delegate void HotspotMaximizeHandler(Object sender, HotspotMaximizeEventArgs e);
}
