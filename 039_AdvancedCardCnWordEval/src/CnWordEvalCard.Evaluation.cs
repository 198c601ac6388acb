/*
 * Drives the card's read-aloud evaluation of Chinese words. Content is turned into a list of
 * WordInfo items through the TTS engine, and the learner records either the whole list or one
 * word. The evaluation engine's result is mapped back onto the words and a 0–98 total score.
 * StartRecord stores an evaluation id, and EvalSvcResulted drops results carrying any other id
 * before marshalling the rest to the UI thread. AudioPlayerWordAudioPlayEnded chains playback of
 * standard and recorded audio, choosing the next step from State and WordIndex, and every change
 * of State re-queries the commands' CanExecute so buttons follow the state machine.
 */
namespace AdvancedCard.CnWordEval
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using Evaluater;
    using MelroFen.EngineService.Interface;
    using MelroFen.EngineService.Model;
    using static MelroFen.Common.LogUtil;
    using Microsoft.Win32;
    using Model;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using System.IO;
    using System.Windows.Media.Converters;
    using System.Collections.ObjectModel;
    using CALLANIX.Model;
    using System.Threading;
    using System.Windows.Threading;
    using System.Text.RegularExpressions;
    using System.Linq;
    public partial class CnWordEvalCard
    {
        /// <summary>
        /// Words is replaced as a whole by SetWords rather than edited in place; each
        /// WordInfo.Index must equal the item's position, because commands and playback index Words
        /// with it.
        /// </summary>
        public static readonly DependencyProperty WordsProperty = DependencyProperty.Register("Words",
            typeof(ObservableCollection<WordInfo>), typeof(CnWordEvalCard), new PropertyMetadata(new ObservableCollection<WordInfo>(), new PropertyChangedCallback(WordsChanged)));

        /// <summary>
        /// State decides both command enablement and which playback step follows; its change
        /// callback hides the compare tip and re-queries the commands.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(CardState), typeof(CnWordEvalCard), new PropertyMetadata(CardState.AllWordsNormal, new PropertyChangedCallback(StateChanged)));

        /// <summary>
        /// -1 means no whole-list score yet: ProcessSingleWordResult only recomputes the total once
        /// a whole-list result has set it to 0 or more, and ProcessEvalResult shows the score only
        /// when it is non-negative.
        /// </summary>
        public static readonly DependencyProperty TotalScoreProperty = DependencyProperty.Register("TotalScore", typeof(int), typeof(CnWordEvalCard), new UIPropertyMetadata(-1));

        public static readonly DependencyProperty CurrentCmpWordProperty = DependencyProperty.Register("CurrentCmpWord", typeof(WordInfo), typeof(CnWordEvalCard), new UIPropertyMetadata(null));

        /// <summary>
        /// -1 means no word selected; WordIndexChanged moves the IsSelected flag, and out-of-range
        /// values such as Words.Count after the last word of a my-read run leave nothing selected.
        /// </summary>
        public static readonly DependencyProperty WordIndexProperty = DependencyProperty.Register("WordIndex", typeof(int), typeof(CnWordEvalCard), new PropertyMetadata(-1, new PropertyChangedCallback(WordIndexChanged)));

        public static readonly DependencyProperty IsDisplayScoreProperty = DependencyProperty.Register("IsDisplayScore", typeof(bool), typeof(CnWordEvalCard), new UIPropertyMetadata(false));
        /// <summary>
        /// Starts false in Init and turns true after the first result or a stopped recording; only
        /// Init sets it back to false.
        /// </summary>
        public static readonly DependencyProperty isShowSyllableProperty = DependencyProperty.Register("isShowSyllable", typeof(bool), typeof(CnWordEvalCard), new PropertyMetadata(false));

        /// <summary>
        /// Set by Init; nearly every engine call dereferences it, so the card must be initialised
        /// with a non-null manager before use.
        /// </summary>
        private IEngineServiceManager engineMgr = null;
        /// <summary>
        /// Raw content last passed to SetWords, written to CSSMLWords by CreateCardXml.
        /// </summary>
        private string plainWords = null;
        private string allWordsRecFile; //存储全部词语的录音文件
        /// <summary>
        /// Name of the recording the current word results belong to; when a new recording returns
        /// no sentence, ProcessAllWordResult falls back to it so my-read keeps playing audio that
        /// matches the stored positions.
        /// </summary>
        private string lastAllWordsRecFile;
        /// <summary>
        /// Id of the evaluation in flight; accessed only through CurrentEvalId, which locks
        /// syncObj.
        /// </summary>
        private string curEvalId;
        private CnEvalMode evalMode;
        private object syncObj = new object();
        /// <summary>
        /// Whether the engine session in flight records the whole list or one word; decides where
        /// meter values and results go.
        /// </summary>
        private RecordMode recordMode;
        /// <summary>
        /// The word a single-word recording was started for, so its result lands there even if
        /// CurrentCmpWord changes while the engine evaluates.
        /// </summary>
        private WordInfo recordCmpWord;
        private bool isDisplayScore;
        private bool isFirstShowCompareReadTip = true;
        /// <summary>
        /// Matches tone digits; in syllable mode each match ends one syllable of a phrase's pinyin.
        /// </summary>
        private Regex pyregex = new Regex(@"\d", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        /// <summary>
        /// ASCII and full-width punctuation plus whitespace that separate words when plain text is
        /// turned into CSSML.
        /// </summary>
        private Regex splitRegex = new Regex(@"(,|\?|:|;|\.|\!|""|，|。|？|：|；|‘|’|！|“|”|—|、|\s)",
                                   RegexOptions.Multiline | RegexOptions.IgnoreCase);
        public bool isShowSyllable
        {
            get { return (bool)GetValue(isShowSyllableProperty); }
            set { SetValue(isShowSyllableProperty, value); }
        }

        /// <summary>
        /// Passes a null manager, so Init and with it InitializeComponent are skipped; such a card
        /// needs LoadParam, SetParam or LoadFromXml before it is shown.
        /// </summary>
        public CnWordEvalCard()
            : this(null, null, CnEvalMode.Syllable, true)
        {
        }

        public CnWordEvalCard(IEngineServiceManager svr, string words, CnEvalMode evalMode, bool displayScore)
        {
            if (svr != null)
                this.Init(svr, words, evalMode, displayScore);

            // Engine events are hooked on Loaded, so Init must already have set engineMgr by then
            // or the card never receives meter or result events; Unloaded closes the player and
            // unhooks them again.
            this.Loaded += (s, e) =>
                {
                    RegisterEngineServiceEvent();
                };

            this.Unloaded += (s, e) =>
                {
                    this.AudioPlayer.Close();
                    UnRegisterEngineServiceEvent();
                };
        }

        /// <summary>
        /// Re-initialises the card with scores always displayed; a null manager leaves it
        /// unchanged.
        /// </summary>
        public void LoadParam(IEngineServiceManager svr, string words, CnEvalMode evalMode)
        {
            if (svr != null)
            {
                this.Init(svr, words, evalMode, true);
            }
        }

        private void Init(IEngineServiceManager svr, string words, CnEvalMode evalMode, bool displayScore)
        {
            // InitializeComponent must come first: setting State below runs StateChanged, which
            // reads CompareReadTip.
            InitializeComponent();
            this.isShowSyllable = false;
            CurrentEvalId = string.Empty;
            this.State = CardState.AllWordsNormal;
            // Only reserves a new file name; no file exists until a recording writes it, so
            // my-read and compare stay disabled until then.
            this.CreateAllWordRecordFile();
            // engineMgr and evalMode must be set before SetWords, which calls the TTS engine and
            // splits content by mode.
            this.engineMgr = svr;
            this.evalMode = evalMode;
            this.SetWords(words);

            this.BindCommands();
            this.isDisplayScore = displayScore;
        }


        /// <summary>
        /// Builds a fresh timestamped path in the card folder: cneval_user_all_ plus 17 digits plus
        /// .wav.
        /// </summary>
        private void CreateAllWordRecordFile()
        {
            this.allWordsRecFile = CombinePath(GetRndWavFileName("cneval_user_all_"));
        }
        public CardState State
        {
            set { this.SetValue(StateProperty, value); }
            get { return (CardState)this.GetValue(StateProperty); }
        }

        public int TotalScore
        {
            get
            {
                return (int)GetValue(TotalScoreProperty);
            }
            set
            {
                SetValue(TotalScoreProperty, value);
            }
        }

        public WordInfo CurrentCmpWord
        {
            set { this.SetValue(CurrentCmpWordProperty, value); }
            get { return (WordInfo)this.GetValue(CurrentCmpWordProperty); }
        }

        public int WordIndex
        {
            set { this.SetValue(WordIndexProperty, value); }
            get { return (int)this.GetValue(WordIndexProperty); }
        }

        public bool IsDisplayScore
        {
            get
            {
                return (bool)this.GetValue(IsDisplayScoreProperty);
            }
            set
            {
                this.SetValue(IsDisplayScoreProperty, value);
            }
        }


        public ObservableCollection<WordInfo> Words
        {
            get
            {
                return (ObservableCollection<WordInfo>)this.GetValue(WordsProperty);
            }
            set
            {
                this.SetValue(WordsProperty, value);
            }
        }

        #region EngineService event process
        private void RegisterEngineServiceEvent()
        {

            // Without a manager there is nothing to hook.
            if (this.engineMgr == null)
                return;

            this.engineMgr.EvalSvcEventSink.EvalResulted += this.EvalSvcResulted;
            this.engineMgr.EvalSvcEventSink.MeterChanging += this.EvalSvcMeterChanging;
        }

        private void UnRegisterEngineServiceEvent()
        {
            if (this.engineMgr == null)
                return;

            this.engineMgr.EvalSvcEventSink.EvalResulted -= this.EvalSvcResulted;
            this.engineMgr.EvalSvcEventSink.MeterChanging -= this.EvalSvcMeterChanging;
        }


        private static void WordIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            int oldIndex = (int)e.OldValue;
            int newIndex = (int)e.NewValue;
            CnWordEvalCard card = (CnWordEvalCard)sender;
            // Both indexes are bounds-checked, so -1 or an index past the end is accepted and only
            // skips that side.
            if (oldIndex > -1 && oldIndex < card.Words.Count)
            {
                card.Words[oldIndex].IsSelected = false;
            }

            if (newIndex > -1 && newIndex < card.Words.Count)
            {
                card.Words[newIndex].IsSelected = true;
            }

            card.ScrollToSelectedWord();
        }

        private void ScrollToSelectedWord()
        {
            ScrollViewer viewer = WordsPanel.Template.FindName("scrollViewer", WordsPanel) as ScrollViewer;

            if (viewer != null)
            {
                //查找选中的项目位置
                int index = 0;
                // Takes the first selected item; if none is selected, index stays 0 and the first
                // word is scrolled to.
                for (int i = 0; i < WordsPanel.Items.Count; i++)
                {
                    object item = WordsPanel.Items[i];
                    WordInfo wordItem = item as WordInfo;
                    if (wordItem != null && wordItem.IsSelected)
                    {
                        index = i;
                        break;
                    }
                }

                // The container is null when the item has not been generated yet; then nothing is
                // scrolled.
                DependencyObject obj = WordsPanel.ItemContainerGenerator.ContainerFromIndex(index);
                ContentPresenter contentPre = obj as ContentPresenter;
                if (contentPre == null)
                    return;
                DataTemplate template = contentPre.ContentTemplate;
                // Finds the button named wordItem inside the item template and lets it bring
                // itself into view.
                Button btn = (Button)template.FindName("wordItem", contentPre);

                if (btn != null)
                {
                    GeneralTransform trans = btn.TransformToAncestor(viewer);

                    Point scrollPos = trans.Transform(new Point());

                    btn.BringIntoView();
                }
            }
        }

        private void EvalSvcMeterChanging(object sender, ValueChangedArgs e)
        {
            //record voice
            this.Dispatcher.Invoke(new Action(() =>
                {
                    // Runs synchronously on the UI thread; the value goes to the whole-list meter
                    // or to the comparer's meter, according to the mode StartRecord set.
                    if (this.recordMode == RecordMode.RecordAllWords)
                        this.RecordVolum.Value = e.Value;
                    else
                        this.WordCompare.RecordVolum.Value = e.Value;
                }));
        }

        /// <summary>
        /// Locked because it is written on the UI thread by StartRecord and Init and read in
        /// EvalSvcResulted, which may run elsewhere since it marshals its work with BeginInvoke.
        /// </summary>
        private string CurrentEvalId
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.curEvalId;
                }
            }
            set
            {
                lock (this.syncObj)
                {
                    this.curEvalId = value;
                }
            }
        }

        private void EvalSvcResulted(object sender, EvaluatingResultArgs e)
        {
            // Drops any result whose id is not the one from the latest StartRecord, such as a late
            // result from a previous recording.
            if (!string.Equals(e.Result.EvalOptions.Id, this.CurrentEvalId))
            {
                MelroFen.Common.LogUtil.Log.DebugFormat("e.Result.EvalOptions.Id :{0}, CurrentEvalId:{1} not equal!", e.Result.EvalOptions.Id, this.CurrentEvalId);
                return;
            }

            // Result handling touches dependency properties and controls, so it is queued to the
            // UI thread without blocking the caller that raised the event.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (e.EventType == Evaluater.EventType.EvalResult)
                {
                    ProcessEvalResult(e.Result);
                    SendUserTrackData(e.Result);
                }
                // A server error only leaves the recording state so the volume meter hides; no
                // result is applied.
                if (e.EventType == Evaluater.EventType.ServerError)
                {
                    //隐藏音量进度条
                    if (this.State == CardState.AllWordsRecording)
                        this.State = CardState.AllWordsNormal;
                    else if (this.State == CardState.SingleWordRecording)
                        this.State = CardState.SingleWordNormal;
                }
            }));
        }

        private void ProcessEvalResult(EvaluatingResult value)
        {
            if (this.recordMode == RecordMode.RecordAllWords)
                this.ProcessAllWordResult(value);
            else
                this.ProcessSingleWordResult(value);

            // Runs after either kind of result, so the last-good recording name moves to the
            // current one.
            this.lastAllWordsRecFile = this.allWordsRecFile;
            // Scores show only when enabled for this card and a whole-list result exists; for
            // example, a single-word result before any whole-list one keeps TotalScore at -1 and
            // the score hidden.
            this.IsDisplayScore = this.isDisplayScore && !(this.TotalScore < 0);

            if (!this.isShowSyllable)
            {
                this.isShowSyllable = true;
            }

            // The same WordInfo instance was changed in place, so the dependency property reports
            // no change; this raises PropertyChanged for it instead.
            this.NotifyPropertyChanged("CurrentCmpWord");
        }

        private void SendUserTrackData(EvaluatingResult value)
        {
            string key = "HistoryFilePath";
            EventHandler<UserTrackArgs> userTracking = this.UserTraking;
            // Reports only when someone subscribes and the result carries a HistoryFilePath entry;
            // Data names the eval type, e.g. CnWordEvalCard_UserData_read_word.
            if ((userTracking != null) && value.GetAdditionalInfo().ContainsKey(key))
            {
                FileTrackArgs ft = new FileTrackArgs();
                ft.FileType = "directory";   //需要和UserTrack模块一致

                ft.Module = this.CardType.ToString();
                ft.FileLocation = value.GetAdditionalInfo()[key].ToString();
                ft.Data = string.Format("CnWordEvalCard_UserData_{0}", value.EvalOptions.EvalType.ToString());
                userTracking(this, ft);
            }
        }

        private void ProcessAllWordResult(EvaluatingResult value)
        {
            if (value.Sentences.Count < 1)
            {
                //发生录音错误,文本错误，丢弃这次评测结果,恢复allWordsRecFile指向
                MelroFen.Common.LogUtil.Log.Warn("eval result has no result sentence!");
                if (!string.IsNullOrEmpty(lastAllWordsRecFile))
                    this.allWordsRecFile = this.lastAllWordsRecFile;
                return;
            }

            // The total is computed over every sentence of the result before the words are
            // updated.
            this.TotalScore = this.ComputeTotalScore(value);


            SentenceEvalResult sentence = value.Sentences[0];

            // Results are matched to Words by position: DV[i] belongs to Words[i]. Extra entries
            // are only logged; if fewer come back, the trailing words keep what they had before.
            for (int i = 0; i < sentence.DV.Count; i++)
            {
                if (this.Words.Count > i)
                {
                    this.Words[i].EvalResult = sentence.DV[i];
                    // Clearing RecFile makes PlayUserVoice use the ST..ET span of the whole-list
                    // recording instead of an older single-word recording.
                    this.Words[i].RecFile = string.Empty;
                    this.Words[i].BeginPos = sentence.DV[i].ST;
                    this.Words[i].EndPos = sentence.DV[i].ET;
                    this.Words[i].IsEvaluated = true;
                }
                else
                {
                    //音符切分错误，导致评测的音节错误或减少
                    MelroFen.Common.LogUtil.Log.Warn("Wrong!!Please check evalresult!");

                }
            }
        }

        private void ProcessSingleWordResult(EvaluatingResult value)
        {
            if (this.recordCmpWord != null && value.Sentences.Count > 0)
            {
                // Only the first word of the first sentence is used, since the paper for this mode
                // holds one word.
                this.recordCmpWord.EvalResult = value.Sentences[0].DV[0];
                this.recordCmpWord.IsEvaluated = true;
                // The total is recomputed from all words only when a whole-list result already set
                // one.
                if (this.TotalScore >= 0)
                {
                    this.UpdateTotalScore();
                }
            }
        }

        private void UpdateTotalScore()
        {
            // Recomputes from every word's stored result, which needs each WordInfo to have an
            // EvalResult; that holds once a whole-list result has filled them.
            this.TotalScore = this.ComputeTotalScore(this.Words);
        }

        private void SetWords(string orgineWords)
        {
            this.plainWords = orgineWords;
            IList<CALLANIX.Model.TTSPhrase> phrases = this.GenerateTTSSentences(orgineWords, this.evalMode);
            // With the TTS engine not ready the phrase list is empty and Words keeps its previous
            // items.
            if (phrases == null || phrases.Count < 1)
            {
                return;
            }

            ObservableCollection<WordInfo> tempList = new ObservableCollection<WordInfo>();

            List<KeyValuePair<string, string>> tmpList = new List<KeyValuePair<string, string>>();
            int index = 0;
            foreach (CALLANIX.Model.TTSPhrase phrase in phrases)
            {
                tmpList.Add(new KeyValuePair<string, string>(phrase.PT, phrase.PY));
                WordInfo info = new WordInfo(phrase.PT, CALLANIX.Model.PinYinUtil.TiddyTone(phrase.PY));
                // Index is the word's position in Words, used later by commands and playback to
                // index the list.
                info.Index = index;
                tempList.Add(info);
                index++;
            }

            this.Words = tempList;

            // Pre-synthesises the standard audio on a thread-pool thread so later plays mostly
            // find the cached file.
            ThreadPool.QueueUserWorkItem(this.SynthBackgroundWork, tmpList);
        }
        #endregion

        #region DepedencyObject changed handler

        private static void WordsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private static void StateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CnWordEvalCard card = (CnWordEvalCard)sender;
            if (card.CompareReadTip.Visibility == Visibility.Visible)
            {
                card.HideCompareReadTip();
            }

            // Every command's CanExecute reads State, so WPF must re-query them after each change.
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion
        private void StartRecord(RecordMode mode)
        {
            // Tells other cards first, so they stop their own playing or recording through
            // OnMessageReceived.
            this.RecordingNotify();
            this.recordMode = mode;

            // Without a ready engine the user sees the dongle message when the dongle check fails,
            // or a retry dialog otherwise, and nothing is recorded.
            if (!this.engineMgr.IsReady(EngineType.Eval))
            {
                if (!this.engineMgr.CheckDongleExist())
                {
                    ComponentBox.DongleCheckMsg.Show();
                    MelroFen.Common.LogUtil.Log.Warn("dongle err!");
                }
                else
                {
                    new ComponentBox.MessageBox() { Info = "引擎尚未启动,请稍候再试!" }.ShowDialog();
                }
                MelroFen.Common.LogUtil.Log.Warn("Eval engine is not ready,check log !");
                return;
            }
            bool bRet = false;

            
            if (mode == RecordMode.RecordAllWords)
            {
                // GeneratePaper needs at least one word; CanAllWordsRecord ensures this for both
                // the command and F6.
                byte[] paper = this.GeneratePaper(this.Words);
                // Each whole-list recording gets a new file, so lastAllWordsRecFile still names
                // the one that earlier results came from.
                this.CreateAllWordRecordFile();
                EvalParam param = this.BuildEvalParam(this.evalMode, paper, this.allWordsRecFile);

                // The id must be stored before StartRecord, because a result carrying it may
                // arrive at any time afterwards.
                this.CurrentEvalId = param.EvalOptions.Id;

                MelroFen.Common.LogUtil.Log.InfoFormat("BuildEvalParam,eval id:{0}", this.CurrentEvalId);
                bRet = this.engineMgr.EvalSvc.StartRecord(param);
                if (bRet)
                {
                    this.State = CardState.AllWordsRecording;
                }
                else
                    MelroFen.Common.LogUtil.Log.ErrorFormat("StartRecord allwords failed,eval id:{0}", this.CurrentEvalId);
            }
            else
            {
                if (this.CurrentCmpWord == null)
                    return;
                // The USER_WORD_PREFIX name is what OnSingleWordComparePlayingEnd uses to tell the
                // user's audio from standard audio.
                string recFile = CombinePath(GetRndWavFileName(USER_WORD_PREFIX));

                byte[] paper = this.GeneratePaper(this.CurrentCmpWord);

                EvalParam param = this.BuildEvalParam(this.evalMode, paper, recFile);

                this.CurrentEvalId = param.EvalOptions.Id;
                this.recordCmpWord = this.CurrentCmpWord;
                MelroFen.Common.LogUtil.Log.InfoFormat("single BuildEvalParam,eval id:{0}", this.CurrentEvalId);

                bRet = this.engineMgr.EvalSvc.StartRecord(param);
                if (bRet)
                {
                    // RecFile is assigned only when recording started; it makes later my-read play
                    // this file instead of a span of the whole-list one.
                    this.CurrentCmpWord.RecFile = recFile;
                    this.State = CardState.SingleWordRecording;
                }
                else
                    MelroFen.Common.LogUtil.Log.ErrorFormat("StartRecord syllable failed,eval id:{0}", this.CurrentEvalId);
            }
        }

        private void StopRecording()
        {
            // With the engine not ready nothing changes, state included.
            if (!this.engineMgr.IsReady(EngineType.Eval))
            {
                return;
            }

            this.engineMgr.EvalSvc.Stop();
            // Any state other than AllWordsRecording maps to SingleWordNormal.
            if (this.State == CardState.AllWordsRecording)
                this.State = CardState.AllWordsNormal;
            else
                this.State = CardState.SingleWordNormal;

            this.isShowSyllable = true;
        }

        private void StopMyRead()
        {
            this.AudioPlayer.Close();
            // Any state other than AllMyReadVoicePlaying returns to SingleWordNormal, e.g.
            // SingleWordComparePlaying when ResetCardState calls this.
            this.State = (this.State == CardState.AllMyReadVoicePlaying ? CardState.AllWordsNormal : CardState.SingleWordNormal);
        }

        private void StopStdRead()
        {
            this.AudioPlayer.Close();
            this.State = (this.State == CardState.AllStdReadVoicePlaying ? CardState.AllWordsNormal : CardState.SingleWordNormal);
        }

        private EvalParam BuildEvalParam(CnEvalMode evalCate, byte[] paper, string recordFile)
        {
            EvalOptions option = new EvalOptions();
            option.EngineVersion = "SEE41_cn";
            // The id is the current time to the millisecond, which EvalSvcResulted later compares
            // against.
            option.Id = GetCurTimeStr();
            // Modes other than Syllable and Word leave EvalType unset.
            if (evalCate == CnEvalMode.Syllable)
            {
                option.EvalType = "read_syllable";
            }
            else if (evalCate == CnEvalMode.Word)
            {
                option.EvalType = "read_word";
            }
            option.AutoTracking = false;
            option.GetUserFields()["UseUserModel"] = false;//不使用用户模型
            option.VADTimeOut = 3000;
            return new EvalParam
            {
                EvalOptions = option,
                Paper = paper,
                RecordFile = recordFile
            };
        }

        private void CompareWord(int wordIndex, bool autoPlay)
        {
            // Selecting the word and switching to SingleWordNormal must happen before
            // CompareReadStart, which chooses the playing state.
            this.WordIndex = wordIndex;
            this.WordCompare.Visibility = System.Windows.Visibility.Visible;
            this.State = CardState.SingleWordNormal;
            this.CurrentCmpWord = Words[wordIndex];
            this.CompareReadStart(wordIndex, autoPlay);
        }

        private void CompareReadStart(int wordIndex, bool autoPlay)
        {
            this.WordCompare.ChkAutoPlay.IsChecked = autoPlay;

            // An evaluated word plays standard then user audio as a pair; otherwise only the
            // standard audio is played.
            if (this.Words[wordIndex].IsEvaluated)
                this.State = CardState.SingleWordComparePlaying;
            else
                this.State = CardState.SingleStdReadVoicePlaying;

            this.PlayStdVoice(wordIndex);
        }

        private void AudioPlayerWordAudioPlayFailed(object sender, WordAudioPlayEndedEventArgs e)
        {
            // A failed play is treated as finished so the chain advances instead of staying in a
            // playing state.
            AudioPlayerWordAudioPlayEnded(sender, e);
        }

        private void AudioPlayerWordAudioPlayEnded(object sender, WordAudioPlayEndedEventArgs e)
        {
            this.AudioPlayer.Close();

            // The next step is chosen from the state the playback was started in; states without a
            // branch just stop after Close.
            if (this.State == CardState.AllStdReadVoicePlaying)
                this.OnAllStdVoicePlayingEnd();
            else if (this.State == CardState.AllMyReadVoicePlaying)
                this.OnAllMyVoicePlayingEnd();
            else if (this.State == CardState.SingleStdReadVoicePlaying)
                this.OnSingleStdVoicePlayingEnd();
            else if (this.State == CardState.SingleMyReadVoicePlaying)
                this.OnSingleMyReadVoicePlaying();
            else if (this.State == CardState.SingleWordComparePlaying)
                this.OnSingleWordComparePlayingEnd(e.AudioFile);
        }

        private void OnAllStdVoicePlayingEnd()
        {
            // Advances one word per finished clip, with a 500 ms sleep on the UI thread between
            // words; after the last word the state returns to normal and the selection goes back
            // to the first word.
            this.WordIndex += 1;

            if (WordIndex < this.Words.Count)
            {
                Thread.Sleep(500);
                this.PlayStdVoice(WordIndex);
            }
            else
            {
                this.State = CardState.AllWordsNormal;
                this.WordIndex = 0;
            }
        }

        private void OnAllMyVoicePlayingEnd()
        {
            // After the last word WordIndex equals Words.Count, so no word stays selected.
            this.WordIndex += 1;
            if (this.WordIndex < this.Words.Count)
            {
                PlayUserVoice(this.WordIndex);
            }
            else
            {
                this.State = CardState.AllWordsNormal;
            }
        }

        private void OnSingleStdVoicePlayingEnd()
        {
            // With auto-play checked the comparer moves to the next word's standard audio; without
            // it, or at the last word, it stops.
            if (this.WordCompare.ChkAutoPlay.IsChecked != null && this.WordCompare.ChkAutoPlay.IsChecked.Value)
            {
                if (this.WordIndex + 1 < Words.Count)
                {
                    WordIndex += 1;
                    this.CurrentCmpWord = Words[WordIndex];
                    Thread.Sleep(500);
                    this.PlayStdVoice(WordIndex);
                }
                else
                {
                    this.State = CardState.SingleWordNormal;
                }
            }
            else
            {
                this.State = CardState.SingleWordNormal;
            }
        }

        private void OnSingleMyReadVoicePlaying()
        {
            // Same advance rule as for standard audio, but plays the next word's recording; an
            // unevaluated next word ends the run through PlayUserVoice's delayed StopMyRead.
            if (this.WordCompare.ChkAutoPlay.IsChecked != null && this.WordCompare.ChkAutoPlay.IsChecked.Value)
            {
                if (this.WordIndex + 1 < Words.Count)
                {
                    WordIndex += 1;
                    this.CurrentCmpWord = Words[WordIndex];
                    this.PlayUserVoice(WordIndex);
                }
                else
                {
                    this.State = CardState.SingleWordNormal;
                }
            }
            else
            {
                this.State = CardState.SingleWordNormal;
            }
        }

        private void OnSingleWordComparePlayingEnd(string audio)
        {
            // The file name shows which half of the pair just ended: user recordings (single-word
            // files and the whole-list file, all starting with USER_WORD_PREFIX) versus cached
            // standard files starting with cneval_std_.
            string file = System.IO.Path.GetFileName(audio);
            // An audio path without a file name leaves the state as it is.
            if (string.IsNullOrEmpty(file))
                return;
            if (this.WordCompare.ChkAutoPlay.IsChecked != null && this.WordCompare.ChkAutoPlay.IsChecked.Value)
            {
                Thread.Sleep(500);
                // Auto-play: after user audio, go to the next word's standard audio; after
                // standard audio, play the user audio if the word is evaluated, or else skip to
                // the next word.
                if (file.StartsWith(USER_WORD_PREFIX))
                {
                    if (this.WordIndex + 1 < Words.Count)
                    {
                        WordIndex += 1;
                        this.CurrentCmpWord = Words[WordIndex];
                        this.PlayStdVoice(WordIndex);
                    }
                    else
                    {
                        this.State = CardState.SingleWordNormal;
                    }
                }
                else
                {
                    if (this.Words[WordIndex].IsEvaluated)
                    {
                        this.PlayUserVoice(WordIndex);
                    }
                    else
                    {
                        if (this.WordIndex + 1 < Words.Count)
                        {
                            WordIndex += 1;
                            this.CurrentCmpWord = Words[WordIndex];
                            this.PlayStdVoice(WordIndex);
                        }
                        else
                        {
                            this.State = CardState.SingleWordNormal;
                        }
                    }
                }
            }
            else
            {
                // Manual: standard audio is followed by the user audio only for an evaluated word;
                // every other case ends the comparison.
                if (!file.StartsWith(USER_WORD_PREFIX))
                {
                    if (this.Words[WordIndex].IsEvaluated)
                    {
                        Thread.Sleep(500);
                        this.PlayUserVoice(WordIndex);
                    }
                    else
                    {
                        this.State = CardState.SingleWordNormal;
                    }
                }
                else
                {
                    this.State = CardState.SingleWordNormal;
                }
            }
        }

        private void PlayStdVoice(int wordIndex)
        {
            this.WordIndex = wordIndex;
            this.AudioPlayer.Close();
            if (this.Words.Count > 0)
            {
                // Synthesises on demand when the cached file is missing; if no file is available
                // nothing plays and no end event follows.
                WordInfo word = this.Words[wordIndex];
                string audioFile = SynthWordToWav(word.Txt, word.Pinyin, evalMode);
                if (!string.IsNullOrEmpty(audioFile) && File.Exists(audioFile))
                    this.AudioPlayer.Play(audioFile);
            }
        }

        private void SynthBackgroundWork(object state)
        {
            // Runs off the UI thread; SynthWordToWav returns early for entries already cached.
            List<KeyValuePair<string, string>> tmpList = (List<KeyValuePair<string, string>>)state;
            foreach (KeyValuePair<string, string> ph in tmpList)
            {
                SynthWordToWav(ph.Key, ph.Value, this.evalMode);
                Thread.Sleep(10);
            }
        }

        private void PlayUserVoice(int wordIndex)
        {
            this.WordIndex = wordIndex;

            this.AudioPlayer.Close();
            if (this.Words.Count > 0)
            {
                WordInfo word = this.Words[wordIndex];
                // Without a result there is nothing to play; a short-lived thread waits 500 ms and
                // then resets the state on the UI thread through StopMyRead.
                if (!word.IsEvaluated)
                {
                    new Thread(() =>
                    {
                        Thread.Sleep(500);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            StopMyRead();
                        }), null);

                    }).Start();
                    return;
                }

                // A single-word recording takes precedence; otherwise the word's ST..ET span of
                // the whole-list recording is played, scaled by 1000, so 1.25 and 1.9 become 1250
                // and 1900.
                if (!string.IsNullOrEmpty(word.RecFile) && File.Exists(word.RecFile))
                {
                    this.AudioPlayer.Play(word.RecFile);
                }
                else if (File.Exists(this.allWordsRecFile))
                {
                    this.AudioPlayer.PlayRange(this.allWordsRecFile, (int)(word.BeginPos * 1000), (int)(word.EndPos * 1000));
                }
            }
        }

        private string SynthWordToWav(string txt, string py, CnEvalMode evalMode)
        {
            // Blank text or pinyin yields an empty path, which callers treat as no audio.
            if (string.IsNullOrEmpty(txt.Trim()) || string.IsNullOrEmpty(py.Trim()))
            {
                return string.Empty;
            }

            string txtCSSML = GenerateCSSML(txt, py);
            // The cache key is the MD5 of text, pinyin and mode name, so the same word in another
            // mode gets its own file.
            string path = GetSingleWordStdWavPath(txt + py + evalMode);
            // A cached file is returned even when the TTS engine is down.
            if (File.Exists(path))
            {
                return path;
            }

            if (this.engineMgr.IsReady(EngineType.TTS))
            {
                SynthParams synParam = new SynthParams
                {
                    Speecher = VoiceSpeecher.SpeakerXiaoYan,
                    Speed = WordSpeed.Medium,
                    WordsType = 1,
                    SynthText = txtCSSML,
                    UseCSSML = true,
                    AudioPath = path
                };

                // Voice and WordsType depend on the card's evalMode field: syllable mode switches
                // the speaker, and other modes switch WordsType to 2.
                if (this.evalMode == CnEvalMode.Syllable)
                    synParam.Speecher = VoiceSpeecher.SpeakerWangRu;
                else
                    synParam.WordsType = 2;

                this.engineMgr.TTSSvc.SynthText(synParam);
                // The path is returned as soon as the synthesis request has been made.
                return path;
            }

            return string.Empty;
        }

        //显示对比朗读提示
        private void ShowCompareReadTip()
        {
            // Scrolls to the top so the first word is on screen, then waits 50 ms for layout
            // before measuring its position.
            this.AdjustScrollViewer(0);

            this.SetTimeout(() =>
                {
                    // Shown at most once per card; the flag is cleared only after the tip has
                    // actually appeared.
                    if (this.isFirstShowCompareReadTip)
                    {
                        if (this.CanAllWordsCompareRead() && this.WordsPanel.Items != null
                            && this.WordsPanel.Items.Count > 0)
                        {
                            FrameworkElement firstItemEle = (FrameworkElement)this.WordsPanel.ItemContainerGenerator.ContainerFromItem(this.WordsPanel.Items[0]);
                            GeneralTransform trans = firstItemEle.TransformToAncestor(this.LayoutRoot);
                            Point pos = trans.Transform(new Point(0, 0));
                            double margin_left = pos.X + firstItemEle.ActualWidth - this.CompateReadTipArrow.Margin.Left - 50;
                            double margin_top = pos.Y + firstItemEle.ActualHeight - 10;
                            double offset_x = 0;
                            // Keeps the tip from starting left of the first word by moving the tip
                            // right and its arrow left by the same amount; e.g. pos.X 20, width 40
                            // and arrow left 30 give margin_left -20, offset 40, arrow left -10
                            // and tip left 20.
                            if (margin_left < pos.X)
                            {
                                offset_x = pos.X - margin_left;
                                this.CompateReadTipArrow.Margin = new Thickness(this.CompateReadTipArrow.Margin.Left - offset_x, this.CompateReadTipArrow.Margin.Top, 0, 0);
                            }
                            this.CompareReadTip.Margin = new Thickness(margin_left + offset_x, margin_top, 0, 0);
                            this.CompareReadTip.Visibility = Visibility.Visible;

                            DoubleAnimation fadeInTween = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300));
                            this.CompareReadTip.BeginAnimation(UIElement.OpacityProperty, fadeInTween);
                            isFirstShowCompareReadTip = false;
                        }
                    }

                }, 50);
        }

        public void SetTimeout(Action action, double interval)
        {
            var timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(interval) };
            EventHandler handler = null;
            handler = new EventHandler(delegate(object sender, EventArgs e)
            {
                // Unhooks and stops before running the action, so it runs once, on the dispatcher
                // thread the timer was created on.
                timer.Tick -= handler;
                timer.Stop();
                action();
            });
            timer.Tick += handler;
            timer.Start();
        }

        public void AdjustScrollViewer(double offsetY)
        {
            // Looks up the ScrollViewer by the template part name scrollViewer; a template without
            // it makes this a no-op.
            ScrollViewer viewer = this.WordsPanel.Template.FindName("scrollViewer", this.WordsPanel) as ScrollViewer;

            if (viewer != null)
            {
                viewer.ScrollToVerticalOffset(offsetY);
            }
        }

        private void BtnCloseCompareReadTipClick(object sender, RoutedEventArgs e)
        {
            HideCompareReadTip();
        }

        private void HideCompareReadTip()
        {
            //显示渐出动画
            DoubleAnimation fadeOutTween = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(300));
            fadeOutTween.Completed += (s, a) =>
            {
                // Hidden rather than Collapsed keeps the tip's layout space; visibility changes
                // only after the 300 ms fade.
                this.CompareReadTip.Visibility = Visibility.Hidden;
            };
            this.CompareReadTip.BeginAnimation(UIElement.OpacityProperty, fadeOutTween);
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


        protected override Size MeasureOverride(Size availableSize)
        {
            this.WordsPanel.Measure(availableSize);
            Size desiredSize = this.WordsPanel.DesiredSize;
            toolbar.Measure(availableSize);
            Size btnBarSize = toolbar.DesiredSize;
            // Caps the word panel's height so that panel plus toolbar fit; e.g. available 600,
            // toolbar 50 and panel 700 give 550 + 50 = 600, while a 300 panel gives 350. The width
            // is the panel's desired width.
            if (desiredSize.Height > availableSize.Height - btnBarSize.Height)
            {
                desiredSize.Height = availableSize.Height - btnBarSize.Height;
            }
            desiredSize.Height = desiredSize.Height + btnBarSize.Height;
            return desiredSize;
        }
    }
}
