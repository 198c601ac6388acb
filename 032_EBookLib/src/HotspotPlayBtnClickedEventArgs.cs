using System;
using System.Windows;

namespace EBookLib
{
    /// <summary>
    /// Event signature pairing the sender with HotspotPlayBtnClickedEventArgs for play-button click
    /// notifications.
    /// </summary>
    public delegate void HotspotPlayBtnClickedHandler(Object sender, HotspotPlayBtnClickedEventArgs e);

    /// <summary>
    /// 播放按钮被点击: the hotspot's state, the language to play and whether it differs from the last one played.
    /// </summary>
    public class HotspotPlayBtnClickedEventArgs : RoutedEventArgs
    {
        public HotspotPlayBtnClickedEventArgs(HotspotState state, int languageID, bool isSwitchAudio, RoutedEvent routedEvt, object source)
            : base(routedEvt, source)
        {
            this.State = state;
            this.LanguageID = languageID;
            this.IsSwitchAudio = isSwitchAudio;
        }

        public HotspotState State { get; private set; }
        public int LanguageID { get; private set; }
        public bool IsSwitchAudio { get; private set; }
    }
}
