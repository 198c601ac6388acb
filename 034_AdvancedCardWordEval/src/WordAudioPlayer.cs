using System;
using System.Windows.Controls;
using System.Windows.Threading;

// One source for both word cards (039 links this file): each card's XAML names the player in its
// own namespace.
#if CN_WORD_EVAL
namespace AdvancedCard.CnWordEval
#else
namespace AdvancedCard.WordEval
#endif
{
    public class WordAudioPlayEndedEventArgs : EventArgs
    {
        public WordAudioPlayEndedEventArgs(string audioFile)
        {
            AudioFile = audioFile;
        }

        public string AudioFile { get; private set; }
    }

    /// <summary>
    /// Plays one word clip at a time, whole or a range in the units its card hands it: milliseconds
    /// in 039, the engine's 10 ms frames in 034. The end and failure events
    /// come on the UI thread, once per clip; a clip stopped by Close or by the next play raises none.
    /// </summary>
    public class WordAudioPlayer : Decorator
    {
        private readonly MediaElement media = new MediaElement { LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Manual };
        private readonly DispatcherTimer rangeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(20) };
#if CN_WORD_EVAL
        private const int RangeUnitMs = 1;
#else
        private const int RangeUnitMs = 10;
#endif
        private string audioFile;
        private TimeSpan rangeBegin;
        private TimeSpan rangeEnd;

        public event EventHandler<WordAudioPlayEndedEventArgs> WordAudioPlayEndedEvent;

        public event EventHandler<WordAudioPlayEndedEventArgs> WordAudioPlayFailedEvent;

        public WordAudioPlayer()
        {
            Child = media;
            media.MediaOpened += (s, e) => media.Position = rangeBegin;
            media.MediaEnded += (s, e) => End(WordAudioPlayEndedEvent);
            media.MediaFailed += (s, e) => End(WordAudioPlayFailedEvent);
            rangeTimer.Tick += (s, e) =>
                {
                    if (media.Position >= rangeEnd)
                    {
                        End(WordAudioPlayEndedEvent);
                    }
                };
        }

        public void Play(string file)
        {
            PlayRange(file, 0, -1);
        }

        /// <summary>
        /// Plays file from begin to end (in RangeUnitMs); an end not above begin plays to the end.
        /// </summary>
        public void PlayRange(string file, int begin, int end)
        {
            Close();
            audioFile = file;
            rangeBegin = TimeSpan.FromMilliseconds(begin * RangeUnitMs);
            rangeEnd = TimeSpan.FromMilliseconds(end * RangeUnitMs);
            media.Source = new Uri(file, UriKind.RelativeOrAbsolute);
            media.Play();
            if (end > begin)
            {
                rangeTimer.Start();
            }
        }

        public void Close()
        {
            audioFile = null;
            rangeTimer.Stop();
            media.Stop();
            media.Close();
            media.Source = null;
        }

        private void End(EventHandler<WordAudioPlayEndedEventArgs> handler)
        {
            string file = audioFile;
            if (file == null)
            {
                return;
            }
            Close();
            if (handler != null)
            {
                handler(this, new WordAudioPlayEndedEventArgs(file));
            }
        }
    }
}
