/*
 * Shows an audio clip as a pop-up button that drives a MediaPlayer kept in the shared
 * AudioMediaCacheDict under the audio file path. The first click creates and opens the player, and
 * later clicks reuse it. mPlayStatus decides whether a click stops the clip, resumes a pause or
 * restarts from zero. Before playing, the control broadcasts a pause message through the page
 * subject, and Update handles messages from other senders. On unload an idle player is released at
 * once, while a playing one is queued with an AudioPlayerObserver for release on page change;
 * loading again takes it off that queue. The tiny style chooses the icon size.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ComponentInterface;
using ComponentBase;
using Model;

namespace VideoControl
{
    public class AudioControlContainer : BaseControl
    {
        #region Private Variable
        /// <summary>
        /// 播放模式
        /// </summary>
        private ViewPlayType mViewPlayType = ViewPlayType.Pop;
        /// <summary>
        /// 图片显示按钮
        /// </summary>
        private PopButton mGalleryBtn = null;
        /// <summary>
        /// 音频文件地址
        /// </summary>
        private string path = null;
        /// <summary>
        /// 播放状态
        /// </summary>
        private AudioPlayStatus mPlayStatus = AudioPlayStatus.Stop;//音频默认状态为停止
        #endregion

        #region Private Method
        public AudioControlContainer(IControlCreator creator)
            : base(creator)
        {
            initEvent();
        }
        public AudioControlContainer(IControlCreator creator, IBookPageLoader loader)
            : base(creator,loader)
        {
            initEvent();
        }
        private void initEvent()
        {
            // Loaded and Unloaded can fire more than once as the control enters and leaves the
            // tree. Both handlers work through the shared cache, so a clip started on one visit is
            // found again on the next.
            Loaded += AudioControlContainer_loaded;
            Unloaded += AudioControlContainer_Unloaded;
        }
        /// <summary>
        /// 控件加载完成
        /// </summary>
        private void AudioControlContainer_loaded(object sender, RoutedEventArgs e)
        {
            // A cached player for this path is one still registered when the control comes back,
            // such as a clip left playing at the last unload. With none, there is nothing to
            // reconnect.
            MediaPlayer player = AudioMediaCacheDict.GetInstance().GetMedia(path);
            if (player == null)
            {
                return;
            }
            //状态设置 
            mPlayStatus = AudioPlayStatus.Play;

            // SetClicked(false) is paired with the Play status here, while stop, pause and end
            // call SetClicked(true).
            mGalleryBtn.SetClicked(false);


            //退出电子书时保存要关闭的音乐
            ISubject subject = ctrlCreator.GetPageGenerator().GetSubject();
            // A fresh observer is built only for its MediaPath. List membership compares observers
            // by path, so it matches the one stored at unload.
            AudioPlayerObserver observer = new AudioPlayerObserver(player,subject);
            if (!observer.RemoveFromList())//如果集合中没有此音频，则不在存储此音频
            {
                return;
            }
            // Runs only when the list held an observer for this path, pairing with
            // RegisterObserver in the unload handler.
            subject.RemoveObserver(observer);
        }
        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Init()
        {
            base.Init();
            //名字
            if (TB_WidgetName != null)
            {
                TB_WidgetName.Text = GetWidgetName(GetControlInfo(), this);
            }

            // IconType is only reassigned here; its change callback, not Init, rebuilds the button
            // when the value changes.
            InitIconType();
        }
        /// <summary>
        /// 控件卸载
        /// </summary>
        private void AudioControlContainer_Unloaded(object sender, RoutedEventArgs e)
        {
            MediaPlayer player = AudioMediaCacheDict.GetInstance().GetMedia(path);
            if (player==null)
            {
                return;
            }
            // Marking the path isolated lets the cache close and drop the player by itself when
            // playback ends or fails.
            AudioMediaCacheDict.GetInstance().MediaToIsolated(player.Source.LocalPath);
            if (mPlayStatus != AudioPlayStatus.Play)//如果音频资源未开始播放，则播放完成后移除
            {
                // An idle player is closed and removed at once, so the next click creates a new
                // player.
                AudioMediaCacheDict.GetInstance().RemoveMedia(player);
                return;
            }
            else//如果音频资源开始播放，则当前页面播放完之后退出电子书时移除
            {
                ISubject subject = ctrlCreator.GetPageGenerator().GetSubject();
                AudioPlayerObserver observer = new AudioPlayerObserver(player,subject);
                // AddToList returns false when an observer for this path is already queued, so the
                // subject never gets a second one for the same clip.
                if (!observer.AddToList())
                {
                    return;
                }
                subject.RegisterObserver(observer);
            }
        }
        /// <summary>
        /// 获得播放类型
        /// </summary>
        /// <returns></returns>
        public override ViewPlayType GetViewType()
        {
            return mViewPlayType;
        }
        /// <summary>
        /// 显示播放按钮
        /// </summary>
        public void CreatePopButton(AudioControlInfo info, StyleCollection styles, ViewIconType iconType)
        {
            // Each call rebuilds the button from scratch and resets the play type to Pop.
            // SetIconMode relies on this to redraw after the icon size changes.
            mViewPlayType = ViewPlayType.Pop;
            string audioPath = info.GetMediaPath(info.Source);
            // With no file on disk the control gets no button, and path keeps its previous value,
            // which is null on the first call.
            if (!File.Exists(audioPath))
            {
                return;
            }
            GroupUIInfo groupInfo = GetControlInfo();
            mGalleryBtn = new PopButton(groupInfo, styles,iconType);
            // Only the new button is wired to AudioPlay_Click; a button from an earlier call is
            // dropped when Content is replaced.
            mGalleryBtn.Click += AudioPlay_Click;
            Content = mGalleryBtn;

            // path is set last and is the cache key that every other method uses to find the
            // player.
            path = audioPath;
        }
        /// <summary>
        /// 播放音频
        /// </summary>
        private void AudioPlay_Click(object sender, RoutedEventArgs e)
        {
            // Click cases traced: cached and Play stops the clip; cached and Pause resumes where
            // it paused; cached and Stop restarts at zero; not cached creates and opens a new
            // player first.
            MediaPlayer player = AudioMediaCacheDict.GetInstance().GetMedia(path);

            if (player!= null)//如果缓存中有此音频资源
            {
                if (mPlayStatus == AudioPlayStatus.Play)//如果播放状态为开始，则停止播放
                {
                    StopAudio();
                    return;
                }
            }
            else//如果缓存中没有此音频资源
            {
                // FirstAddMedia registers the player in the cache before opening it, so the next
                // click finds it and can stop it.
                player = FirstAddMedia();
            }
            // The message carries this control as Source, so its own Update ignores it while other
            // media controls react.
            ctrlCreator.GetPageGenerator().GetSubject().Message = new PauseMessge(this);//其他媒体文件停止播放
            ctrlCreator.GetPageGenerator().GetSubject().NotifyObserver();
            // Position is kept only after a pause. For example, a clip paused at 12 s resumes at
            // 12 s, while a stopped or ended clip starts again at 0.
            if (mPlayStatus != AudioPlayStatus.Pause)
            {
                player.Position = new TimeSpan();
            }
            player.Play();
            mPlayStatus = AudioPlayStatus.Play;
        }
        /// <summary>
        /// 播放视频播放结束事件
        /// </summary>
        private void AudioPlayer_MediaEnded(object sender, EventArgs e)
        {
            // The cache also handles MediaEnded and may release an isolated player. Here the
            // status returns to Stop so the next click restarts from zero.
            mPlayStatus = AudioPlayStatus.Stop;
            // Dispatcher.Invoke runs the button change on the control's own dispatcher thread.
            Dispatcher.Invoke(new Action(() =>
            {
                mGalleryBtn.SetClicked(true);
            }));
        }
        /// <summary>
        /// 播放视频播放失败事件
        /// </summary>
        private void AudioPlayer_MediaFailed(object sender, EventArgs e)
        {
            // A failure is treated like an end: status Stop and the button reset. A later click on
            // a still-cached player tries to play it again from zero.
            mPlayStatus = AudioPlayStatus.Stop;
            Dispatcher.Invoke(new Action(() =>
            {
                mGalleryBtn.SetClicked(true);
            }));
        }
        /// <summary>
        /// 停止播放音频
        /// </summary>
        private void StopAudio()
        {
            MediaPlayer player = AudioMediaCacheDict.GetInstance().GetMedia(path);
            if (player != null)//如果资源存在
            {
                // Only a playing clip is stopped; a paused clip keeps its Pause status and
                // position.
                if (mPlayStatus == AudioPlayStatus.Play)
                {
                    mPlayStatus = AudioPlayStatus.Stop;
                    player.Stop();
                    mGalleryBtn.SetClicked(true);
                }
            }
        }
        /// <summary>
        /// 暂停播放音频
        /// </summary>
        private void PauseAudio()
        {
            MediaPlayer player = AudioMediaCacheDict.GetInstance().GetMedia(path);
            if (player != null)//如果资源存在
            {
                // Pausing also requires Play, so a second pause, or a pause on a stopped clip,
                // does nothing.
                if (mPlayStatus == AudioPlayStatus.Play)
                {
                    mPlayStatus = AudioPlayStatus.Pause;
                    player.Pause();
                    mGalleryBtn.SetClicked(true);
                }
            }
        }
        /// <summary>
        /// 源从缓存添加（延迟加载）
        /// </summary>
        /// <returns></returns>
        private MediaPlayer FirstAddMedia()
        {
            MediaPlayer player = new MediaPlayer();
            AudioMediaCacheDict.GetInstance().AddMedia(path, player);
            // These handlers are added alongside the cache's own, which AddMedia attached first.
            player.MediaEnded += AudioPlayer_MediaEnded;
            player.MediaFailed += AudioPlayer_MediaFailed;
            player.Open(new Uri(path));
            // FirstAddMedia runs only after a cache miss, so the instance returned from the cache
            // is the player just created.
            return AudioMediaCacheDict.GetInstance().GetMedia(path);
        }

        #region IObserver Update
        /// <summary>
        /// 唯一的观察者
        /// </summary>
        public override void Update()
        {
            // Messages sent by this control itself, such as its own pause broadcast before
            // playing, are ignored.
            if (ctrlCreator.GetPageGenerator().GetSubject().Message.Source == this)
            {
                return;
            }
            // Close and page messages stop playback, Stop releases the player entirely, and pause
            // messages pause it; any other type is ignored.
            switch ((MsgType)ctrlCreator.GetPageGenerator().GetSubject().Message.GetMsgType())
            {
                case MsgType.CloseMediaCtrl:
                case MsgType.SwitchPage:
                case MsgType.ChangePage:
                    StopAudio();
                    break;
                case MsgType.Stop:
                    RemoveMedia();
                    break;
                case MsgType.Pause:
                case MsgType.PauseMediaCtrl:
                    PauseAudio();
                    break;

            }
       }
        private void RemoveMedia()
        {
            MediaPlayer player = AudioMediaCacheDict.GetInstance().GetMedia(path);
            if (player == null)
            {
                return;
            }
            StopAudio();
            // The path is marked isolated before removal, and RemoveMedia then clears it from the
            // isolated list again.
            AudioMediaCacheDict.GetInstance().MediaToIsolated(player.Source.LocalPath);
            // After StopAudio the status can no longer be Play, so this branch always runs and the
            // player is closed and removed from the cache.
            if (mPlayStatus != AudioPlayStatus.Play)
            {
                AudioMediaCacheDict.GetInstance().RemoveMedia(player);
            }
        }
        #endregion

        #endregion

        #region Change IconType
        /// <summary>
        /// 初始化控件的IconType
        /// </summary>
        private void InitIconType()
        {
            // Defaults to Normal. Mini is used only when the "tiny" style is exactly "true".
            ViewIconType iconType = ViewIconType.Normal;
            AudioControlInfo audioControlInfo = GetControlInfo() as AudioControlInfo;
            if (audioControlInfo != null)
            {
                if (audioControlInfo.StylesCollection.ContainsKey("tiny"))
                {
                    iconType = audioControlInfo.StylesCollection["tiny"] == "true" ? ViewIconType.Mini : ViewIconType.Normal;
                }
            }
            // Assigning the value IconType already holds raises no change callback. So while
            // IconType is at its default Normal, only Mini triggers SetIconMode here.
            IconType = iconType;
        }
        //依赖属性
        public ViewIconType IconType
        {
            get { return (ViewIconType)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); }
        }
        /// <summary>
        /// The callback makes every IconType change, whether from the menu or from Init, write the
        /// tiny style and rebuild the button.
        /// </summary>
        private static DependencyProperty IconTypeProperty = DependencyProperty.Register("IconType", typeof(ViewIconType), typeof(AudioControlContainer), new UIPropertyMetadata(ViewIconType.Normal, new PropertyChangedCallback(IconTypePropertyChanged)));
        private static void IconTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var audioContainer = (AudioControlContainer)sender;
            ViewIconType iconType = (ViewIconType)e.NewValue;
            audioContainer.SetIconMode(iconType);
        }
        private void SetIconMode(ViewIconType iconType)
        {
            // The chosen size is written back as tiny "true" or "false", so InitIconType reads the
            // same choice on the next Init.
            AudioControlInfo info = GetControlInfo() as AudioControlInfo;
            if (iconType == ViewIconType.Mini)//选择了小图标
            {
                if (info.StylesCollection.ContainsKey("tiny"))
                {
                    info.StylesCollection["tiny"] = "true";
                }
                else
                {
                    info.StylesCollection.Add("tiny", "true");
                }
            }
            else
            {
                if (info.StylesCollection.ContainsKey("tiny"))
                {
                    info.StylesCollection["tiny"] = "false";
                }
                else
                {
                    info.StylesCollection.Add("tiny", "false");
                }
            }
            // CreatePopButton replaces Content with a new button, and IconType already holds the
            // new value when this callback runs.
            CreatePopButton(info, info.StylesCollection, IconType);
        }
        //菜单切换
        protected override void ChangeIconType_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IconType == ViewIconType.Normal)//大
            {
                IconType = ViewIconType.Mini;//切换为小
            }
            else//小（目前电子书控件的小图标大小为20*20）
            {
                IconType = ViewIconType.Normal;//切换为大 
            }
        }
        #endregion

        #region Preview
        /// <summary>
        /// 预览命令执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        override protected void Preview_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // e.Parameter is the control to preview, which need not be this one; only its Audio
            // children are shown.
            AudioControlContainer audioControl = e.Parameter as AudioControlContainer;
            AudioControlInfo audioControlInfo = audioControl.GetControlInfo() as AudioControlInfo;
            foreach (BasicUIInfo x in audioControlInfo.ControlInfos)
            {
                BasicUIType type = x.GetUIType();
                switch (type)
                {
                    case BasicUIType.Audio:
                        AudioInfo childAudio = (AudioInfo)x;
                        string filePath = audioControlInfo.GetMediaPath(childAudio.Source);
                        // Each audio child gets its own modal WindowAudio, and ShowDialog blocks,
                        // so several children open one after another.
                        WindowAudio win = new WindowAudio();
                        win.FileSource = filePath;
                        // The dialog is owned by the ancestor window named EBookWin, searched for
                        // starting from this control.
                        Window parentWin = BaseControl.GetParentObject<Window>(this, "EBookWin");
                        win.Owner = parentWin;
                        win.ShowDialog();
                        break;
                }
            }
        }
        #endregion

    }
}
