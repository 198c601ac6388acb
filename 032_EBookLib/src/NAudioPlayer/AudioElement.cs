using System;
using System.Reflection;
using System.Windows;
using Utils;

namespace EBookLib.NAudioPlayer
{
    /// <summary>
    /// control that plays a audio
    /// </summary>
    public class AudioElement : FrameworkElement
    {
        #region route events

        /// <summary>
        /// occurs after an error has been detected that will cause the current play operation to fail
        /// </summary>
        public static readonly RoutedEvent AudioFailedEvent = EventManager.RegisterRoutedEvent("AudioFailed", RoutingStrategy.Bubble, typeof(EventHandler<ExceptionRoutedEventArgs>), typeof(AudioElement));

        /// <summary>
        /// occurs when the audio playback has reached its end
        /// </summary>
        public static readonly RoutedEvent AudioEndedEvent = EventManager.RegisterRoutedEvent("AudioEnded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AudioElement));

        #endregion

        #region private fields

        /// <summary>
        /// Null until a non-empty Source is first assigned. The CurrentTime getter, TotalTime and
        /// HasTimeSpan read it with no null check.
        /// </summary>
        private AudioPlayer _audioPlayer;
        /// <summary>
        /// An empty value means no source. SetSourceFile uses it to decide whether a player already
        /// exists.
        /// </summary>
        private string _audioFile = String.Empty;
        /// <summary>
        /// Kept apart from the player so a ratio set before any player exists still takes effect
        /// when Play runs.
        /// </summary>
        private float _speedRatio = 1.0f;

        #endregion

        #region public members

        /// <summary>
        /// source file of current audio
        /// </summary>
        public string Source
        {
            get
            {
                return _audioFile;
            }
            set
            {
                string newFile = value;
                SetSourceFile(newFile);
            }
        }

        /// <summary>
        /// get or set speed ratio of the audio
        /// </summary>
        public float SpeedRatio
        {
            get
            {
                return _speedRatio;
            }
            set
            {
                _speedRatio = value;
                if (_audioPlayer != null)
                {
                    ChangeTempo();
                }
            }
        }

        /// <summary>
        /// get or set current time(position)
        /// </summary>
        public TimeSpan CurrentTime
        {
            get
            {
                return _audioPlayer.CurrentPlayTime;
            }
            set
            {
                if (_audioPlayer == null)
                {
                    return;
                }
                _audioPlayer.CurrentPlayTime = value;
            }
        }

        /// <summary>
        /// get total time(duration) of current audio
        /// </summary>
        public TimeSpan TotalTime
        {
            get
            {
                return _audioPlayer.TotalTime;
            }
        }

        /// <summary>
        /// gets a boolean whether current audio has timeSpan
        /// </summary>
        public bool HasTimeSpan
        {
            get
            {
                var currentTime = _audioPlayer.CurrentPlayTime;
                // True when the position is within one second of the end. Example: total 30 s,
                // position 29.4 s gives a gap of 600 ms, which is under 1000, so true.
                return (Math.Abs(currentTime.TotalMilliseconds -_audioPlayer.TotalTime.TotalMilliseconds) < 1000);
            }
        }

        private void InitAudioPlayer(string newFile)
        {
            _audioPlayer = new AudioPlayer(newFile);
            _audioPlayer.PlayEnded += AudioPlayerPlayEnded;
        }

        private void AudioPlayerPlayEnded(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs RaiseEvent on the element's own thread, which the element
            // requires. It blocks the caller until all handlers return.
            Dispatcher.Invoke(new Action(() => RaiseEvent(new RoutedEventArgs(AudioEndedEvent, this))));
        }

        /// <summary>
        /// occurs after an error has been detected that will cause the current play operation to fail
        /// </summary>
        public event EventHandler<ExceptionRoutedEventArgs> AudioFailed
        {
            add
            {
                AddHandler(AudioFailedEvent, value);
            }
            remove
            {
                RemoveHandler(AudioFailedEvent, value);
            }
        }

        /// <summary>
        /// occurs when the audio has finished playing all
        /// </summary>
        public event RoutedEventHandler AudioEnded
        {
            add
            {
                AddHandler(AudioEndedEvent, value);
            }
            remove
            {
                RemoveHandler(AudioEndedEvent, value);
            }
        }

        /// <summary>
        /// method to play current audio
        /// </summary>
        public void Play()
        {
            try
            {
                float oldRatio = SpeedRatio;
                // Tempo is reapplied on every play, so a ratio set while no player existed is
                // still used.
                _audioPlayer.Tempo = oldRatio;
                _audioPlayer.Play();
            }
            catch (Exception ex)
            {
                // Any exception, including calling Play with no player, is turned into AudioFailed
                // instead of propagating. AudioFailed handlers take ExceptionRoutedEventArgs, whose
                // constructor WPF keeps internal.
                Dispatcher.Invoke(new Action(() => RaiseEvent((RoutedEventArgs)Activator.CreateInstance(typeof(ExceptionRoutedEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { AudioFailedEvent, this, ex }, null))));
            }
        }

        /// <summary>
        /// pause current audio
        /// </summary>
        public void Pause()
        {
            if (_audioPlayer == null)
            {
                return;
            }
            // Pause only acts from Playing. In any other state the call is ignored.
            if (_audioPlayer.State != AudioState.Playing)
            {
                return;
            }
            _audioPlayer.Pause();
        }

        /// <summary>
        /// stop current audio
        /// </summary>
        public void Stop()
        {
            if (_audioPlayer == null)
            {
                return;
            }
            // Nothing to stop if playback never started or has already stopped.
            if (_audioPlayer.State == AudioState.Stopped || _audioPlayer.State == AudioState.Uninitialized)
            {
                return;
            }
            _audioPlayer.Stop();
        }
        
        /// <summary>
        /// close current playing audio
        /// </summary>
        public void Close()
        {
            if (_audioPlayer == null)
            {
                return;
            }
            _audioPlayer.Dispose();
        }

        #endregion

        /// <summary>
        /// Source transitions: empty to empty does nothing; empty to file creates a player; file to
        /// empty disposes it; file to file stops, disposes and recreates.
        /// </summary>
        private void SetSourceFile(string newFile)
        {
            try
            {
                if (string.IsNullOrEmpty(_audioFile))//nothing playing before
                {
                    if (string.IsNullOrEmpty(newFile))//nothing to play now 
                    {
                        return;
                    }
                    InitAudioPlayer(newFile);
                }
                else
                {
                    if (string.IsNullOrEmpty(newFile))//something playing before,but want to stop,so set source to empty
                    {
                        _audioPlayer.Dispose();
                    }
                    else//something playing before,want to change to a new file
                    {
                        _audioPlayer.Stop();
                        _audioPlayer.Dispose();
                        InitAudioPlayer(newFile);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so setting Source never throws.
                LogUtil.Log.Error(ex);
                newFile = String.Empty;
            }
            finally
            {
                // Runs even when creating the player failed; the source is then cleared, so the
                // next change takes the empty branch.
                _audioFile = newFile;
            }
        }

        private void ChangeTempo()
        {
            _audioPlayer.Tempo = SpeedRatio;
        }
    }
}
