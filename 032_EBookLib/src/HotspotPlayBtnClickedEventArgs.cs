using System;

namespace EBookLib
{
    /// <summary>
    /// Event signature pairing the sender with HotspotPlayBtnClickedEventArgs for play-button click
    /// notifications.
    /// </summary>
    public delegate void HotspotPlayBtnClickedHandler(Object sender, HotspotPlayBtnClickedEventArgs e);
}
