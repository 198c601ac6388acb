/*
 * Pairs a WPF Geometry region with an audio reference, a second audio that starts empty, and a
 * z-index for stacking.
 */
using System.Windows.Media;

namespace Model
{
    public class HotSpot
    {
        public HotSpot(Geometry geometry, string audio, int zIndex)
        {
            this.Geometry = geometry;
            this.Audio = audio;
            this.SecondAudio = System.String.Empty;
            this.ZIndex = zIndex;
        }

        public Geometry Geometry{get; set;}
        public string Audio { get; set; }
        public string SecondAudio { get; set; }
        public int ZIndex { get; set; }
    }
}
