/*
 * Plays a hotspot's audio file in a WPF MediaElement and keeps the hotspot's State, the IsPlaying
 * flag and HotSpotPlayEnded listeners in step with playback. Play(hotspot, file) loads a source
 * and starts it. Play, Pause and Stop hide the base MediaElement methods, so each one also drives
 * a fallback NAudioSpeech player and updates the hotspot. When MediaElement reports a failure, the
 * same local file is retried through that fallback, and the fallback's events are marshalled back
 * to the control's thread. As an observer of BookSubject, the player pauses itself when another
 * hotspot or media control starts, the page changes or a pause is broadcast.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ComponentFactory;
using ComponentInterface;
using MelroFen.Speech;
using Utils;

namespace EBookLib
{
    public class HotSpotPlayer : MediaElement, IObserver
    {

        /// <summary>
        /// 播放完成、失败后的触发事件
        /// </summary>
        public event HotSpotPlayEndedHandler HotSpotPlayEnded;

        #region 属性

        /// <summary>
        /// 当前播放的热点
        /// </summary>
        private Hotspot hotspot;
        /// <summary>
        /// 播放的热点信息
        /// </summary>
        public Hotspot Hotspot
        {
            get
            {
                return this.hotspot;
            }
            private set
            {
                this.hotspot = value;
            }
        }

        /// <summary>
        /// 保存播放标志
        /// </summary>
        public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register(
            "IsPlaying", typeof(bool), typeof(HotSpotPlayer), new PropertyMetadata(false));

        /// <summary>
        /// 标志正在播放
        /// </summary>
        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        /// <summary>
        /// 保存播放速度
        /// </summary>
        public static readonly DependencyProperty SpeedRatioProperty = DependencyProperty.Register(
            "SpeedRatio", typeof(double), typeof(HotSpotPlayer), new PropertyMetadata(1.1, SpeedRatioPropertyChanged));

        /// <summary>
        /// 当前播放速度
        /// </summary>
        private static double currentSpeedRatio;
        /// <summary>
        /// 播放速度
        /// </summary>
        public double SpeedRatio
        {
            get { return (double)GetValue(SpeedRatioProperty); }
            set { SetValue(SpeedRatioProperty, value); }
        }

        /// <summary>
        /// 播放速度改变是调用
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void SpeedRatioPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // currentSpeedRatio is static, so every HotSpotPlayer shares it and it holds the last
            // value set on any of them. The callback runs only on a change, so until a SpeedRatio
            // other than the 1.1 default is set, the field keeps its zero initial value. Casting
            // to MediaElement reaches the base SpeedRatio, which this class's own SpeedRatio
            // property hides.
            currentSpeedRatio = (double)e.NewValue;
            MediaElement me = (MediaElement)source;
            me.SpeedRatio = currentSpeedRatio;
        }

        /// <summary>
        /// 隐藏热点
        /// </summary>
        public static readonly DependencyProperty IsHiddenHotspotToolbarProperty =
            DependencyProperty.Register(
                "IsHiddenHotspotToolbar", typeof(bool), typeof(HotSpotPlayer), new UIPropertyMetadata(false));
        /// <summary>
        /// 隐藏热点
        /// </summary>
        public bool IsHiddenHotspotToolbar
        {
            get { return (bool)GetValue(IsHiddenHotspotToolbarProperty); }
            set { SetValue(IsHiddenHotspotToolbarProperty, value); }
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public HotSpotPlayer()
            : base()
        {
            // Manual behaviour means media starts only when Play is called, not when Source is set
            // or the control loads. InitAlternatePlayer runs here so the fallback exists before
            // Play, Pause or Stop touch it.
            this.LoadedBehavior = MediaState.Manual;
            this.Loaded += new RoutedEventHandler(HotSpotPlayerLoaded);
            InitAlternatePlayer();
        }
        //用于MediaElement播放失败时使用
        ISpeech alternatePlayer;
        /// <summary>
        /// 初始化备用音频播放器
        /// </summary>
        private void InitAlternatePlayer()
        {
            //system.speech很吃系统，切换到naudio上
            alternatePlayer = new NAudioSpeech();
            alternatePlayer.Played += new EventHandler(speech_Played);
            alternatePlayer.Paused += new EventHandler(speech_Paused);
            // The fallback's events may arrive on any thread; Dispatcher.Invoke runs the updates
            // on the thread that owns this control, which the IsPlaying dependency property
            // requires.
            alternatePlayer.Playing += new EventHandler<ProcValueChangedArgs>((ss, ee) =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    IsPlaying = true;
                    if (hotspot != null)
                    {
                        hotspot.State = HotspotState.Playing;
                    }
                }));
            });
        }
        /// <summary>
        /// 音频播放结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void speech_Played(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            { 
                IsPlaying = false;
                // When the fallback finishes, Stop resets the hotspot to Normal, clears Hotspot
                // and Source, and raises HotSpotPlayEnded with the finished hotspot.
                Stop();
            }));
        }
        private void speech_Paused(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                IsPlaying = false;
                if (hotspot != null)
                {
                    hotspot.State = HotspotState.Pause;
                }
            }));
        }
        #region 事件处理
        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HotSpotPlayerLoaded(object sender, RoutedEventArgs e)
        {
            // Subscribed in Loaded, so failures before loading are not handled. If Loaded fires
            // again after re-adding to the tree, the handlers are still subscribed once.
            BookSubject.GetSubject().RegisterObserver(this);
            this.MediaEnded -= new RoutedEventHandler(AudioPlayerMediaEnded);
            this.MediaFailed -= new EventHandler<ExceptionRoutedEventArgs>(AudioPlayerMediaFailed);
            this.MediaEnded += new RoutedEventHandler(AudioPlayerMediaEnded);
            this.MediaFailed +=
                new EventHandler<ExceptionRoutedEventArgs>(AudioPlayerMediaFailed);
        }
        /// <summary>
        /// 播放失败
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private DateTime failedTime;
        private void AudioPlayerMediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            LogUtil.Log.Error("HotSpotPlayer AudioPlayerMediaFailed:", e.ErrorException);
            if(e.ErrorException is System.Runtime.InteropServices.COMException)
            {//异常在支持的设备上播放对应声音文件
                return;
            }
            // A failure within one second of the previous one only refreshes failedTime and
            // returns, so a burst of failures triggers a single fallback attempt, and each ignored
            // failure extends the window. failedTime starts at DateTime.MinValue, so the first
            // failure always passes; Math.Abs also covers a clock set backwards.
            var now=DateTime.Now;
            var cTime = now.Subtract(failedTime);
            if (Math.Abs(cTime.TotalMilliseconds) < 1000)
            {//一秒钟内才算
                failedTime = DateTime.Now;
                return;
            }
            failedTime = DateTime.Now;
            //重新使用自己的播放器测试
            if((sender is HotSpotPlayer))
            {
                HotSpotPlayer p=(HotSpotPlayer)sender;
                if (p.Source != null)
                {
                    // LocalPath removes escapes such as %20, so the path matches the file on disk.
                    string audioFile = p.Source.LocalPath;
                    // Only an existing local file goes to the fallback. Otherwise, or when the
                    // sender is not a HotSpotPlayer, the failure goes to OnAudioPlayFailed.
                    // Calling Stop before Play ends any earlier fallback playback.
                    if (File.Exists(audioFile))
                    {
                        LogUtil.Log.DebugFormat("MediaElement Play failed ,try to use speech player instead!");
                        alternatePlayer.Stop();
                        alternatePlayer.Play(audioFile);
                        return;
                    }
                }
            }
            OnAudioPlayFailed((MediaElement)sender);
        }

            /// <summary>
            /// 热点音频播放失败处理
            /// </summary>
            /// <param name="mediaElement"></param>
        private void OnAudioPlayFailed(MediaElement mediaElement)
        {
            // If the hotspot still counts as playing, only the shared currentSpeedRatio is
            // reapplied and the source stays loaded; otherwise Stop clears the hotspot and the
            // source.
            if (hotspot != null && hotspot.State == HotspotState.Playing)
            {
                mediaElement.SpeedRatio = currentSpeedRatio;
            }
            else
            {
                this.Stop();
            }

            this.IsPlaying = false;

            // 如果注册了事件则发出播放完成或失败的事件
            if (this.HotSpotPlayEnded != null)
            {
                // When the else branch ran Stop, Stop has already raised HotSpotPlayEnded with the
                // stopped hotspot. This second raise carries the hotspot field, which Stop set to
                // null.
                HotSpotPlayEndedEventArgs hotSpotPlayEndedEventArgs = new HotSpotPlayEndedEventArgs(this.hotspot);
                this.HotSpotPlayEnded(this, hotSpotPlayEndedEventArgs);
            }
        }

        /// <summary>
        /// 播放完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AudioPlayerMediaEnded(object sender, RoutedEventArgs e)
        {
            // Only MediaEnded reaches this method; failures go through AudioPlayerMediaFailed
            // instead.
            this.OnAudioPlayEndedOrFailed();
        }

        /// <summary>
        /// 播放完成处理
        /// </summary>
        private void OnAudioPlayEndedOrFailed()
        {
            this.IsPlaying = false;
            if (hotspot != null)
            {
                // The hotspot becomes Finish only when the media reported a known duration.
                // Hotspot and Source are kept, so a later Play finds Position at or past the end
                // and rewinds to zero.
                if (this.NaturalDuration.HasTimeSpan)
                {
                    hotspot.State = HotspotState.Finish;
                }
            }
            // 如果注册了事件则发出播放完成或失败的事件
            if (this.HotSpotPlayEnded != null)
            {
                HotSpotPlayEndedEventArgs hotSpotPlayEndedEventArgs = new HotSpotPlayEndedEventArgs(this.hotspot);
                this.HotSpotPlayEnded(this, hotSpotPlayEndedEventArgs);
            }
        }

        #endregion

        /// <summary>
        /// 设置当前播放的热点
        /// </summary>
        /// <param name="hs"></param>
        public void SetHotspot(Hotspot hs)
        {
            this.Hotspot = hs;
            // Also stores the hotspot in Hotspot.CurrentHotspot; unlike Play(hotSpot, audioFile),
            // it loads no source.
            Hotspot.CurrentHotspot = hs;
        }

        /// <summary>
        /// 播放热点
        /// </summary>
        public new void Play()
        {
            // This Play hides MediaElement.Play, so a call made through a MediaElement reference
            // runs the base method and skips this bookkeeping. Example: after a 10 s clip has
            // ended, Position equals the 10 s NaturalDuration, so playback restarts from 0.
            if (this.NaturalDuration.HasTimeSpan)
                // 如果播放完毕了则回到开头播放
                if (this.Position >= this.NaturalDuration.TimeSpan)
                {
                    this.Position = TimeSpan.FromMilliseconds(0);
                }

            // A fallback that Pause paused for this hotspot goes on; Resume does nothing otherwise.
            if (hotspot != null && hotspot.State == HotspotState.Pause)
                alternatePlayer.Resume();

            // 发送消息让其它媒体控件停止播放,热点声音时停止其他声音
            BookSubject.GetSubject().Message = new PauseMediaCtrlMessge(null);
            // The PauseMediaCtrlMessge has a null source, so this player's own Update treats it as
            // coming from elsewhere. It is sent before IsPlaying becomes true, so a player that
            // was not already playing does not pause itself; one that was playing is paused and
            // then restarted by base.Play below.
            BookSubject.GetSubject().NotifyObserver();

            base.Play();

            this.IsPlaying = true;

            if (hotspot != null)
            {
                // The hotspot's IsHiddenToolbar is set from IsHiddenHotspotToolbar on each Play.
                if (this.IsHiddenHotspotToolbar)
                {
                    hotspot.IsHiddenToolbar = true;
                }
                else
                {
                    hotspot.IsHiddenToolbar = false;
                }

                hotspot.State = HotspotState.Playing;
            }
        }

        /// <summary>
        /// 播放热点
        /// </summary>
        /// <param name="hotSpot"></param>
        /// <param name="audioFile"></param>
        public void Play(Hotspot hotSpot, string audioFile)
        {
            // A null hotSpot is logged without an AudioID.
            System.Console.WriteLine("Play hotSpot:{0}", hotSpot != null ? hotSpot.AudioID : null);
            // A null hotspot or an empty path leaves the current playback untouched. Close
            // releases the previous media before Hotspot and Source are replaced.
            if (hotSpot != null && !string.IsNullOrEmpty(audioFile))
            {
                this.Close();
                this.Hotspot = hotSpot;
                this.Source = new Uri(audioFile, UriKind.RelativeOrAbsolute);
                this.IsEnabled = true;
                this.Play();
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public new void Pause()
        {
            base.Pause();
            // The fallback player, when MediaElement failed, pauses too.
            alternatePlayer.Pause();
            this.IsPlaying = false;

            if (hotspot != null)
            {
                // The Pause state is what Play later reads to resume the fallback player.
                hotspot.State = HotspotState.Pause;
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public new void Stop()
        {
            // When Stop runs with no hotspot set, stoppedHotspot is null and listeners still get
            // HotSpotPlayEnded with a null hotspot; Source is cleared only when a hotspot was set.
            Hotspot stoppedHotspot = this.hotspot;
            base.Stop();
            alternatePlayer.Stop();
            this.IsPlaying = false;
            if (hotspot != null)
            {
                hotspot.State = HotspotState.Normal;
                // Cleared before the event below, which still carries the stopped hotspot.
                this.Hotspot = null;

                this.Source = null;
            }

            // 如果注册了事件则发出播放完成或失败的事件
            if (this.HotSpotPlayEnded != null)
            {
                HotSpotPlayEndedEventArgs hotSpotPlayEndedEventArgs = new HotSpotPlayEndedEventArgs(stoppedHotspot);
                this.HotSpotPlayEnded(this, hotSpotPlayEndedEventArgs);
            }
        }

        #region IObserver 成员

        /// <summary>
        /// 音频更新消息
        /// </summary>
        public void Update()
        {
            // Without a current hotspot, every message is ignored. For the four listed types, the
            // player pauses unless the message came from its own hotspot; other types do nothing.
            if (this.Hotspot == null)
            {
                return;
            }

            IObserverMsg msg = BookSubject.GetSubject().Message;
            switch (msg.GetMsgType())
            {
                case (int)MsgType.HotspotChanged:
                case (int)MsgType.ChangePage:
                case (int)MsgType.Pause:
                case (int)MsgType.PauseMediaCtrl:
                    {
                        if (msg.Source == this.Hotspot)
                        {
                            return;
                        }

                        if (this.IsPlaying)
                        {
                            // Pause rather than Stop keeps Hotspot and Source, so the next Play
                            // continues from the same position.
                            this.Pause();
                        }

                        break;
                    }
            }
        }

        #endregion
    }
}
