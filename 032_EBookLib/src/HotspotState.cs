using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ResourceIO;

namespace EBookLib
{
    /// <summary>
    /// Playback states of a hotspot: normal, playing, paused or finished.
    /// </summary>
    public enum HotspotState
    {
        Normal,
        Playing,
        Pause,
        Finish
    }
}
