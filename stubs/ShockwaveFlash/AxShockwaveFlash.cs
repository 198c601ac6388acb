// Stand-in for the Flash player ActiveX control (Flash.ocx) as hosted by AxShockwaveFlashObjects:
// not the real player, it renders nothing. It keeps the movie, the frame and the play state that
// the project reads, and holds only the members the project calls.
using System.IO;
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
    public class AxShockwaveFlash : Control
    {
        private string movie;
        private int frame;
        private bool playing;

        /// <summary>
        /// The movie file: setting it starts from the first frame and plays when the file exists.
        /// </summary>
        public string Movie
        {
            get { return movie; }
            set
            {
                movie = value;
                frame = 0;
                playing = !string.IsNullOrEmpty(value) && File.Exists(value);
            }
        }

        public int CurrentFrame()
        {
            return frame;
        }

        public void GotoFrame(int frameNum)
        {
            frame = frameNum;
        }

        public bool IsPlaying()
        {
            return playing;
        }
    }
}
