/*
 * Extends AudioElement with playback bound to a Hotspot. It mirrors play state into the IsPlaying
 * dependency property and into Hotspot.State, and raises HotSpotPlayEnded when playback ends,
 * fails or is stopped. Play(hotSpot, audioFile) closes the current player, assigns Hotspot and
 * Source, then plays. Play, Pause and Stop hide the base methods and update state around the base
 * call. End and failure handlers are attached on Loaded. Speed changes flow from the SpeedRatio
 * dependency property through its change callback into AudioElement.SpeedRatio, and the last value
 * is also kept in a static field shared by every instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Utils;

namespace EBookLib.NAudioPlayer
{
    /// <summary>
    /// hotspot's audio player
    /// </summary>
    public class HotspotAudioPlayer : AudioElement
    {
        #region dependency properties

        /// <summary>
        /// Whether it is playing now
        /// </summary>
        public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool), typeof(HotspotAudioPlayer), new PropertyMetadata(false));

        /// <summary>
        /// speed ratio property for data binding
        /// </summary>
        public static readonly DependencyProperty SpeedRatioProperty = DependencyProperty.Register("SpeedRatio", typeof(float), typeof(HotspotAudioPlayer), new PropertyMetadata(1.0f, SpeedRatioPropertyChanged));

        /// <summary>
        /// Pushes the new value into the base player's SpeedRatio, which applies it as tempo when a
        /// player exists. It also stores the value in the static _currentSpeadRatio, which
        /// OnAudioPlayFailed reapplies; because the field is static, the last change on any
        /// instance wins.
        /// </summary>
        private static void SpeedRatioPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            _currentSpeadRatio = (float)e.NewValue;
            AudioElement player = (AudioElement)source;
            player.SpeedRatio = _currentSpeadRatio;
        }

        /// <summary>
        /// indicate whether the toolbar is hidden
        /// </summary>
        public static readonly DependencyProperty IsHiddenHotspotToolbarProperty =
            DependencyProperty.Register("IsHiddenHotspotToolbar", typeof(bool), typeof(HotspotAudioPlayer), new UIPropertyMetadata(false));

        #endregion

        #region members

        /// <summary>
        /// Whether it is playing now
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return (bool)GetValue(IsPlayingProperty);
            }
            set
            {
                SetValue(IsPlayingProperty, value);
            }
        }

        /// <summary>
        /// Hides AudioElement.SpeedRatio, so code holding an AudioElement reference sets the base
        /// value directly and bypasses this dependency property.
        /// </summary>
        public float SpeedRatio
        {
            get
            {
                return (float)GetValue(SpeedRatioProperty);
            }
            set
            {
                SetValue(SpeedRatioProperty, value);
            }
        }

        public bool IsHiddenHotspotToolbar
        {
            get
            {
                return (bool)GetValue(IsHiddenHotspotToolbarProperty);
            }
            set
            {
                SetValue(IsHiddenHotspotToolbarProperty, value);
            }
        }

        private Hotspot _hotspot;

        /// <summary>
        /// the hotspot who playing the audio
        /// </summary>
        public Hotspot Hotspot
        {
            get
            {
                return _hotspot;
            }
            private set
            {
                _hotspot = value;
            }
        }

        /// <summary>
        /// Backing delegate for HotSpotPlayEnded. It is invoked directly by OnAudioPlayFailed,
        /// OnAudioPlayEndedOrFailed and Stop.
        /// </summary>
        private HotSpotPlayEndedHandler _hotSpotPlayEnded;

        /// <summary>
        /// occurs when play a hotspot audio and the play was ended
        /// </summary>
        public event HotSpotPlayEndedHandler HotSpotPlayEnded
        {
            add
            {
                // Lock-free add: combine with a snapshot and publish it with CompareExchange. If
                // another thread replaced the field in between, the returned value differs from
                // the snapshot and the loop retries with it.
                HotSpotPlayEndedHandler handler1 = _hotSpotPlayEnded;
                HotSpotPlayEndedHandler handler2;
                do
                {
                    handler2 = handler1;
                    HotSpotPlayEndedHandler handler3 = (HotSpotPlayEndedHandler)System.Delegate.Combine(handler2, value);

                    handler1 = System.Threading.Interlocked.CompareExchange<HotSpotPlayEndedHandler>(
                        ref _hotSpotPlayEnded, handler3, handler2);
                }
                while (handler1 != handler2);
            }
            remove
            {
                HotSpotPlayEndedHandler handler1 = _hotSpotPlayEnded;
                HotSpotPlayEndedHandler handler2;
                do
                {
                    handler2 = handler1;
                    // Same retry loop as add, using Delegate.Remove instead of Combine.
                    HotSpotPlayEndedHandler handler3 = (HotSpotPlayEndedHandler)System.Delegate.Remove(handler2, value);

                    handler1 = System.Threading.Interlocked.CompareExchange<HotSpotPlayEndedHandler>(
                        ref _hotSpotPlayEnded, handler3, handler2);
                }
                while (handler1 != handler2);
            }
        }

        #endregion

        #region construct
        
        /// <summary>
        /// init instance of HotspotAudioPlayer
        /// </summary>
        public HotspotAudioPlayer()
        {
            Loaded += HotSpotPlayerLoaded;
        }

        private void HotSpotPlayerLoaded(object sender, RoutedEventArgs e)
        {
            // Detaching before attaching keeps each handler attached once even if Loaded fires
            // several times.
            AudioFailed -= HotspotAudioPlayer_AudioFailed;
            AudioEnded -= HotspotAudioPlayer_AudioEnded;
            AudioFailed += HotspotAudioPlayer_AudioFailed;
            AudioEnded += HotspotAudioPlayer_AudioEnded;
        }

        private void HotspotAudioPlayer_AudioFailed(object sender, ExceptionRoutedEventArgs e)
        {
            LogUtil.Log.Error("HotSpotPlayer AudioPlayerMediaFailed:",e.ErrorException);
            // Failures caused by a COMException are only logged, with no state reset and no
            // HotSpotPlayEnded.
            if (e.ErrorException is COMException)
            {
                return;
            }

            OnAudioPlayFailed((AudioElement)sender);
        }

        private void OnAudioPlayFailed(AudioElement audioElement)
        {   //针对播放失败的情况：热点的，重置播放速度；导读音频，清空URI，进度归零。
            // While the hotspot is still Playing, only the stored speed is reapplied and the
            // player is kept. Otherwise Stop resets state, clears Source and raises
            // HotSpotPlayEnded itself; the event is then raised again below with _hotspot already
            // null.
            if (Hotspot != null && Hotspot.State == HotspotState.Playing)
            {
                audioElement.SpeedRatio = _currentSpeadRatio;
            }
            else
            {
                Stop();
            }
            
            IsPlaying = false;
            //抛出播放结束事件，通知外部逻辑
            if (_hotSpotPlayEnded != null)
            {
                HotSpotPlayEndedEventArgs args = new HotSpotPlayEndedEventArgs(_hotspot);
                _hotSpotPlayEnded(this, args);
            }
        }

        private void HotspotAudioPlayer_AudioEnded(object sender, RoutedEventArgs e)
        {
            OnAudioPlayEndedOrFailed();
        }

        private void OnAudioPlayEndedOrFailed()
        {
            IsPlaying = false;
            //设置状态

            if (Hotspot != null && HasTimeSpan)
            {
                // The hotspot becomes Finish only when HasTimeSpan holds, that is, when the
                // position is within 1000 ms of the total time. An end event further from the end
                // leaves its state as it was.
                Hotspot.State = HotspotState.Finish;
            }

            //抛出播放结束事件，通知外部逻辑
            if (_hotSpotPlayEnded != null)
            {
                HotSpotPlayEndedEventArgs args = new HotSpotPlayEndedEventArgs(_hotspot);
                _hotSpotPlayEnded(this, args);
            }
        }

        #endregion

        /// <summary>
        /// Static, so one value is shared across all HotspotAudioPlayer instances.
        /// </summary>
        private static float _currentSpeadRatio;

        /// <summary>
        /// set hotspot info to current player
        /// </summary>
        public void SetHotspot(Hotspot hs)
        {
            Hotspot = hs;
        }

        private DateTime _failedTime;

        /// <summary>
        /// Hides AudioElement.Play, so this runs only when called through a HotspotAudioPlayer
        /// reference. The reset fires when the position is at least 1 s past the total. Example:
        /// with total 10 s, a position of 11.5 s rewinds to 0, while exactly 10 s counts as
        /// HasTimeSpan and does not.
        /// </summary>
        public new void Play()
        {//已经播放完成的音 再次播放 从头播放
            if (!HasTimeSpan && CurrentTime>=TotalTime)
            {
                CurrentTime = TimeSpan.FromMilliseconds(0);
            }

            // base.Play catches its own exceptions and raises AudioFailed instead of throwing, so
            // the lines below still run after a failed start.
            base.Play();
            IsPlaying = true;
            if (Hotspot != null)
            {
                Hotspot.IsHiddenToolbar = IsHiddenHotspotToolbar;
                //设置状态
                Hotspot.State = HotspotState.Playing;
            }
        }

        /// <summary>
        /// play hotSpot, set data and prepair ,then play
        /// </summary>
        public void Play(Hotspot hotSpot, string audioFile)
        {
            Console.WriteLine("Play hotSpot:{0}", hotSpot != null ? hotSpot.AudioID : null);
            // A null hotspot or empty file makes this call do nothing and leaves current playback
            // as it is.
            if (hotSpot != null && !String.IsNullOrEmpty(audioFile))
            {
                // Close disposes the current player first. Setting Source then goes through the
                // base SetSourceFile, which creates a new player for the file.
                Close();

                Hotspot = hotSpot;
                Source = audioFile;
                IsEnabled = true;

                // Resolves to the hiding Play above, so IsPlaying is set and the hotspot is marked
                // Playing.
                Play();
            }
        }

        /// <summary>
        /// pause current playing audio
        /// </summary>
        public new void Pause()
        {
            // base.Pause does nothing unless the player is Playing, but IsPlaying and the Pause
            // state are set in every case.
            base.Pause();
            IsPlaying = false;
            if (Hotspot != null)
            {
                Hotspot.State = HotspotState.Pause;
            }
        }

        /// <summary>
        /// stop current playing audio
        /// </summary>
        public new void Stop()
        {
            // Kept because Hotspot is cleared below before the event is raised.
            Hotspot stoppedHotspot = _hotspot;
            base.Stop();
            IsPlaying = false;
            if (Hotspot != null)
            {
                Hotspot.State = HotspotState.Normal;
                //这里清空热点引用和播放地址是为了防止重复界面关闭重复播放 如果播放的正常 就不会执行UI交互关闭
                Hotspot = null;
                // When a source was set, assigning null makes SetSourceFile dispose the base
                // player, and the stored source becomes null.
                Source = null;
            }

            // Raised on every Stop call, even when nothing was playing and the hotspot is null.
            if (_hotSpotPlayEnded != null)
            {

                // The hotspot was cleared above, so listeners receive the one that was stopped.
                HotSpotPlayEndedEventArgs args = new HotSpotPlayEndedEventArgs(stoppedHotspot);

                _hotSpotPlayEnded(this, args);
            }
        }
    }
}
