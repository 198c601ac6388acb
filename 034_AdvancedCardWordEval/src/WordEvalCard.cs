/*
 * Shows a list of English words and lets the user hear a standard pronunciation, record the whole
 * list or one word for scoring by an embedded evaluation engine, replay their own voice, and
 * alternate standard and own audio word by word. Routed commands and the F1–F3 and F6 keys drive a
 * state machine kept in the State dependency property, and every CanExecute check reads State, the
 * word list and whether recording files exist. Playback is chained through the player's end event,
 * which advances WordIndex and starts the next file according to State. Engine callbacks are
 * filtered by this card's GUID, marshalled onto the dispatcher, and write scores and per-word
 * audio positions back into Words. Each new take first moves the previous recording to a backup,
 * which is restored when evaluation fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml;
using System.Xml.Linq;
using ComponentBox;
using Dictionary;
using DokanLib;
using MelroFen.Common;
using MelroFen.EngineService.Interface;
using MelroFen.EngineService.Model;
using MelroFen.EngineService.Model.EmbdEval;
using Model;
using Visifire.Charts;
using Visifire.Commons.Controls;
using System.Text.RegularExpressions;
using System.Windows.Threading;
namespace AdvancedCard.WordEval
{
    /// <summary>
    /// Interaction logic for WordEvalCard.xaml
    /// </summary>
    public partial class WordEvalCard: IResourceControl, IDisposable
    {
        #region 常量
        /// <summary>
        /// 标准朗读单词音频文件前缀
        /// </summary>
        private const string STD_WORD_PREFIX = "std";

        /// <summary>
        /// 朗读单词音频文件前缀
        /// </summary>
        private const string USER_WORD_PREFIX = "user";

        /// <summary>
        /// 朗读所有单词音频文件前缀
        /// </summary>
        private const string ALL_WORDS_PREFIX = "user_all_words";

        /// <summary>
        /// 朗读过评分动画持续时间
        /// </summary>
        private const int SCORE_CHART_ANI_DRUATION = 300;
        #endregion

        #region 字段

        /// <summary>
        /// Applied in SetWords after InvalidWordChar has stripped other characters. The top-level
        /// bar splits the pattern into two alternatives, so the leading ^ belongs only to the first
        /// one.
        /// </summary>
        private static readonly Regex WordReg = new Regex("^[a-zA-Z]+(['|-]?[a-zA-Z]+\\.?$)|([a-zA-Z]*$)");

        /// <summary>
        /// Matches every character other than an ASCII letter or an apostrophe, and SetWords
        /// deletes those characters. For example "don't!" becomes "don't" and "well-known" becomes
        /// "wellknown".
        /// </summary>
        private static readonly Regex InvalidWordChar = new Regex("[^a-zA-Z']");

        /// <summary>
        /// Static, so every card instance shares it. InitWordTch sets it only when the dictionary
        /// file exists. While it is null, File.Exists(tchPath) is false, so ExtrctMp3 skips the
        /// dictionary and goes to TTS.
        /// </summary>
        private static string tchPath;

        /// <summary>
        /// A new value is made for each instance. It names this card's user temp folder, is passed
        /// to the engine with every recording, and is compared in EvalResulted so results meant for
        /// other cards are dropped.
        /// </summary>
        private readonly Guid evalCardId;

        /// <summary>
        /// Loaded, StartRecord, StopRecording and WordTTSRead use this field directly. It must
        /// therefore be supplied by the constructor or by LoadParam before the card is loaded.
        /// </summary>
        private IEngineServiceManager engineMgr;

        /// <summary>
        /// A per-card subfolder of stdTempFolder, named by evalCardId. It holds the whole-list
        /// recordings, the single-word recordings and their _bak backups.
        /// </summary>
        private readonly string userTempFolder;

        /// <summary>
        /// Shared by all cards. Standard audio is cached here under a name built only from the word
        /// text, so a word extracted once is reused by every card.
        /// </summary>
        private readonly string stdTempFolder;

        /// <summary>
        /// Null until the first whole-list recording. StartRecord gives each take a new
        /// tick-stamped name. Before the first take, File.Exists on it reads false, so the "my
        /// read" and compare checks fall back to the per-word files.
        /// </summary>
        private string allWordsRecordFile;

        /// <summary>
        /// Set by BackupAllWordRecord through a ref parameter to the _bak name of the previous
        /// take. RevertAllWordRecord restores from it when a whole-list evaluation fails.
        /// </summary>
        private string allWordsRecordBackFile;

        /// <summary>
        /// Copied from WordIndex when a single-word recording starts, so its score or rollback goes
        /// to the word that was recorded even if WordIndex moves before the result arrives. Its
        /// value is -1 until the first single-word take.
        /// </summary>
        private int recordWordIndex = -1;

        #endregion

        #region 命令

        /// <summary>
        /// These commands are static and shared by all instances. Each instance binds its own
        /// Execute and CanExecute handlers to them in BindingCommand, which the constructor calls.
        /// </summary>
        public static RoutedCommand AllWordsRecord = new RoutedCommand();

        public static RoutedCommand AllWordsStdRead = new RoutedCommand();

        public static RoutedCommand AllWordsMyRead = new RoutedCommand();

        public static RoutedCommand AllWordsCompareRead = new RoutedCommand();

        public static RoutedCommand AllWordsScoreShow = new RoutedCommand();

        public static RoutedCommand NextWord = new RoutedCommand();

        public static RoutedCommand PreviewWord = new RoutedCommand();

        public static RoutedCommand CloseWordComparer = new RoutedCommand();


        public static RoutedCommand SingleWordRecord = new RoutedCommand();

        public static RoutedCommand SingleWordStdRead = new RoutedCommand();

        public static RoutedCommand SingleWordMyRead = new RoutedCommand();

        public static RoutedCommand SingleWordCompareRead = new RoutedCommand();

        public static RoutedCommand StopRecord = new RoutedCommand();

        private void BindingCommand()
        {
            CommandBindings.Add(new CommandBinding(AllWordsRecord, AllWordsRecordExecute, AllWordsRecordEnable));

            CommandBindings.Add(new CommandBinding(AllWordsStdRead, AllWordsStdReadExecute, AllWordsStdReadEnable));

            CommandBindings.Add(new CommandBinding(AllWordsMyRead, AllWordsMyReadExecute, AllWordsMyReadEnable));

            CommandBindings.Add(new CommandBinding(AllWordsCompareRead, AllWordsCompareReadExecute, AllWordsCompareReadEnable));

            CommandBindings.Add(new CommandBinding(AllWordsScoreShow, AllWordsScoreShowExecute, AllWordsScoreShowEnable));

            CommandBindings.Add(new CommandBinding(NextWord, NextWordExecute, NextWordEnable));

            CommandBindings.Add(new CommandBinding(PreviewWord, PreviewWordExecute, PreviewWordEnable));

            CommandBindings.Add(new CommandBinding(CloseWordComparer, CloseWordComparerExecute, CloseWordComparerEnable));

            CommandBindings.Add(new CommandBinding(SingleWordRecord, SingleWordRecordExecute, SingleWordRecordEnable));

            CommandBindings.Add(new CommandBinding(SingleWordStdRead, SingleWordStdReadExecute, SingleWordStdReadEnable));

            CommandBindings.Add(new CommandBinding(SingleWordMyRead, SingleWordMyReadExecute, SingleWordMyReadEnable));

            CommandBindings.Add(new CommandBinding(SingleWordCompareRead, SingleWordCompareReadExecute, SingleWordCompareReadEnable));

            CommandBindings.Add(new CommandBinding(StopRecord, StopRecordExecute, StopRecordEnable));
        }

        /// <summary>
        /// Enabled only through CanAllWordsRecord, which requires a non-empty list and the
        /// AllWordsNormal state.
        /// </summary>
        private void AllWordsRecordExecute(object sender, ExecutedRoutedEventArgs e)
        {
            StartRecord(RecordMode.RecordAllWords);
        }

        private void AllWordsRecordEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanAllWordsRecord();
        }

        private bool CanAllWordsRecord()
        {
            return Words.Count > 0 && State == WordEvalCardState.AllWordsNormal;
        }

        /// <summary>
        /// 按音频朗读评测单词全文
        /// </summary>
        private void AllWordsStdReadExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // The same command works as a toggle. Running it while the whole-list standard reading
            // plays closes the player and puts the card back in the list state.
            if (State == WordEvalCardState.AllStdReadVoicePlaying)
            {
                AudioPlayer.Close();
                WordIndex = -1;
                State = WordEvalCardState.AllWordsNormal;
                return ;
            }

            // Sent before playback so that other cards receiving the message reset themselves.
            // OnMessageReceived ignores messages whose sender is this card.
            SendCardMessage(MessageKeyType.StartPlay);

            State = WordEvalCardState.AllStdReadVoicePlaying;
            // Playback starts at the first word. AudioPlayerWordAudioPlayEnded then increments
            // WordIndex after each file until it passes the last word.
            WordIndex = 0;
            WordStdRead(stdTempFolder, WordIndex);
        }

        private void AllWordsStdReadEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanAllWordsStdRead();
        }

        private bool CanAllWordsStdRead()
        {
            return (State == WordEvalCardState.AllWordsNormal || State == WordEvalCardState.AllStdReadVoicePlaying) && Words.Count > 0;
        }

        /// <summary>
        /// Toggles like the standard reading, but plays the user's own audio for each word through
        /// WordUserRead.
        /// </summary>
        private void AllWordsMyReadExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (State == WordEvalCardState.AllMyReadVoicePlaying)
            {
                AudioPlayer.Close();
                WordIndex = -1;
                State = WordEvalCardState.AllWordsNormal;
                return ;
            }

            SendCardMessage(MessageKeyType.StartPlay);

            State = WordEvalCardState.AllMyReadVoicePlaying;
            WordIndex = 0;
            WordUserRead(WordIndex);
        }

        private void AllWordsMyReadEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanAllWordsMyRead();
        }

        private bool CanAllWordsMyRead()
        {
            // Own audio exists either as one whole-list recording, played by range, or as a
            // separate recording for every single word.
            return Words.Count > 0 && (State == WordEvalCardState.AllWordsNormal || State == WordEvalCardState.AllMyReadVoicePlaying) && (File.Exists(allWordsRecordFile) || HasAllSingleWordRecord());
        }

        private void AllWordsCompareReadExecute(object sender, ExecutedRoutedEventArgs e)
        {
            SendCardMessage(MessageKeyType.StartPlay);

            // A non-null parameter is the button of one word in the list, and its DataContext is
            // taken as that WordInfo. A null parameter comes from the toolbar and compares the
            // whole list.
            if (e.Parameter != null)
            {
                WordInfo word = (WordInfo) ((Button) e.Parameter).DataContext;
                int wordIndex = Words.IndexOf(word);
                // This test reads State and the recording of the current WordIndex before
                // WordIndex is moved to the clicked word. When it is false, the comparer opens on
                // the clicked word with auto play off and plays only that word's standard audio.
                if (CanSingleWordCompareRead())
                {
                    CompareWord(wordIndex, false);
                }
                else
                {
                    WordIndex = wordIndex;
                    WordCompare.ChkAutoPlay.IsChecked = false;
                    WordCompare.Visibility = Visibility.Visible;
                    // Called with null arguments. Because State is not SingleStdReadVoicePlaying
                    // at this point, the call starts playback rather than stopping it.
                    SingleWordStdReadExecute(null, null);
                }
            }
            else
            {
                CompareWord(0, true);
            }
        }

        private void AllWordsCompareReadEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            // && binds tighter than ||, so this reads: (a word button with AllWordsNormal) or
            // CanAllWordsCompareRead(). A word button therefore enables the command even when no
            // recording exists yet.
            e.CanExecute = e.Parameter != null && (State == WordEvalCardState.AllWordsNormal) || CanAllWordsCompareRead();
        }

        private bool CanAllWordsCompareRead()
        {
            return Words.Count > 0 && State == WordEvalCardState.AllWordsNormal && (File.Exists(allWordsRecordFile) || HasAllSingleWordRecord());
        }

        /// <summary>
        /// Returns true for an empty list, since the loop never runs. Every caller also requires
        /// Words.Count &gt; 0. The method stops at the first word whose file is missing.
        /// </summary>
        private bool HasAllSingleWordRecord()
        {
            for (int i = 0; i < Words.Count; i++)
            {
                string userWordTemp = GetUserRecordFile(i);
                if (!File.Exists(userWordTemp))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 进入逐词对比模式
        /// </summary>
        /// <param name="wordIndex">单词索引</param>
        /// <param name="autoPlay">是否自动播放</param>
        private void CompareWord(int wordIndex, bool autoPlay)
        {
            // WordIndex is set first so that WordIndexChanged highlights the word. State passes
            // through SingleWordNormal, which triggers a command requery, before CompareReadStart
            // switches it to SingleWordComparePlaying.
            WordIndex = wordIndex;
            WordCompare.Visibility = Visibility.Visible;
            State = WordEvalCardState.SingleWordNormal;
            CompareReadStart(wordIndex, autoPlay);
        }

        /// <summary>
        /// 显示评分
        /// </summary>
        private void AllWordsScoreShowExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // ShowScoreChart itself moves State to AllWordsScoreShow. The card returns to the list
            // state only when BtnExistScoreChartClick finishes its fade-out.
            ShowScoreChart(Words);
        }

        private void AllWordsScoreShowEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = State == WordEvalCardState.AllWordsNormal;
        }

        private void NextWordExecute(object sender, ExecutedRoutedEventArgs e)
        {
            WordIndex += 1;
        }

        private void NextWordEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            // Keeps WordIndex at most Count - 1 when stepping forward. Stepping is blocked while a
            // single word is being recorded, so recordWordIndex and the shown word stay the same
            // during the take.
            e.CanExecute = WordIndex < Words.Count - 1 && State != WordEvalCardState.SingleWordRecording;
        }

        private void PreviewWordExecute(object sender, ExecutedRoutedEventArgs e)
        {
            WordIndex -= 1;
        }

        private void PreviewWordEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            // Keeps WordIndex at 0 or above when stepping back, with the same recording lock as
            // NextWordEnable.
            e.CanExecute = WordIndex > 0 && State != WordEvalCardState.SingleWordRecording;
        }

        private void SingleWordRecordExecute(object sender, ExecutedRoutedEventArgs e)
        {
            StartRecord(RecordMode.RecordSingleWord);
        }

        /// <summary>
        /// Stops the engine. The score for the take arrives later through
        /// EmbdEvalSvcEventSinkEvalResulted.
        /// </summary>
        private void StopRecordExecute(object sender, ExecutedRoutedEventArgs e)
        {
            StopRecording();
        }

        private void StopRecordEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanStopRecordEnable();
        }

        private bool CanStopRecordEnable()
        {
            return State == WordEvalCardState.AllWordsRecording || State == WordEvalCardState.SingleWordRecording;
        }

        private string GetUserRecordFile(int wordIndex)
        {
            string userRecordFile = string.Empty;
            try
            {
                userRecordFile = string.Format("{0}_{1}_{2}.wav", USER_WORD_PREFIX, Words[wordIndex].WordText, wordIndex);
                return Path.Combine(userTempFolder, userRecordFile);
            }
            catch (Exception)
            {
                return userRecordFile;
            }
            
        }

        /// <summary>
        /// Built only from the word text, for example std_apple.wav in stdTempFolder. Repeated
        /// words, and the same word on different cards, share one cached file.
        /// </summary>
        private string GetStdRecordFile(string wordText)
        {
            string stdRecordFileName = string.Format("{0}_{1}.wav", STD_WORD_PREFIX, wordText);
            return Path.Combine(stdTempFolder, stdRecordFileName);
        }

        private void SingleWordRecordEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            // Single-word recording is offered only inside the comparer view, that is in
            // SingleWordNormal.
            e.CanExecute = Words.Count > 0 && State == WordEvalCardState.SingleWordNormal;
        }

        /// <summary>
        /// 单词朗读
        /// </summary>
        private void SingleWordStdReadExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Works as a toggle. A second run while the word's standard audio plays closes the
            // player and goes back to SingleWordNormal without moving WordIndex.
            if (State == WordEvalCardState.SingleStdReadVoicePlaying)
            {
                AudioPlayer.Close();
                State = WordEvalCardState.SingleWordNormal;
                return ;
            }

            SendCardMessage(MessageKeyType.StartPlay);

            State = WordEvalCardState.SingleStdReadVoicePlaying;
            WordStdRead(stdTempFolder, WordIndex);
        }

        private void SingleWordStdReadEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanSingleWordStdRead();
        }

        private bool CanSingleWordStdRead()
        {
            return State == WordEvalCardState.SingleWordNormal || State == WordEvalCardState.SingleStdReadVoicePlaying;
        }

        private void SingleWordMyReadExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (State == WordEvalCardState.SingleMyReadVoicePlaying)
            {
                AudioPlayer.Close();
                State = WordEvalCardState.SingleWordNormal;
                return ;
            }

            SendCardMessage(MessageKeyType.StartPlay);

            State = WordEvalCardState.SingleMyReadVoicePlaying;
            WordUserRead(WordIndex);
        }

        /// <summary>
        /// A separate single-word take is preferred. Otherwise the word's slice of the whole-list
        /// recording is played, using the BeginPos and EndPos that the Pitch event filled in. Those
        /// positions are 0 when the engine returned no bound for the word.
        /// </summary>
        private void WordUserRead(int wordIndex)
        {
            string userWordFile = GetUserRecordFile(wordIndex);
            if (File.Exists(userWordFile))
            {
                AudioPlayer.Play(userWordFile);
            }
            else
            {
                AudioPlayer.PlayRange(allWordsRecordFile, Words[wordIndex].BeginPos, Words[wordIndex].EndPos);
            }
        }

        private void SingleWordMyReadEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanSingleWordMyRead();
        }

        private bool CanSingleWordMyRead()
        {
            // The single-word file is checked only for the current WordIndex, while the whole-list
            // file covers every word.
            return (State == WordEvalCardState.SingleWordNormal || State == WordEvalCardState.SingleMyReadVoicePlaying) && (File.Exists(allWordsRecordFile) || File.Exists(GetUserRecordFile(WordIndex)));
        }

        private void SingleWordCompareReadExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (State == WordEvalCardState.SingleWordComparePlaying)
            {
                AudioPlayer.Close();
                State = WordEvalCardState.SingleWordNormal;
                return ;
            }

            SendCardMessage(MessageKeyType.StartPlay);

            // Keeps whatever auto-play choice the user has ticked in the comparer. An unset
            // checkbox counts as off.
            CompareReadStart(WordIndex, WordCompare.ChkAutoPlay.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// The checkbox is written here and read by AudioPlayerWordAudioPlayEnded. It decides
        /// whether the std/user pair moves on to the next word or stops after one pair.
        /// </summary>
        private void CompareReadStart(int wordIndex, bool autoPlay)
        {
            WordCompare.ChkAutoPlay.IsChecked = autoPlay;
            State = WordEvalCardState.SingleWordComparePlaying;
            WordStdRead(stdTempFolder, wordIndex);
        }

        private void SingleWordCompareReadEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanSingleWordCompareRead();
        }

        private bool CanSingleWordCompareRead()
        {
            return (State == WordEvalCardState.SingleWordNormal || State == WordEvalCardState.SingleWordComparePlaying) && (File.Exists(allWordsRecordFile) || File.Exists(GetUserRecordFile(WordIndex)));
        }

        /// <summary>
        /// Enabled only in SingleWordNormal, so the comparer cannot be closed while a single word
        /// is recording or playing. Closing clears the selection by setting WordIndex to -1.
        /// </summary>
        private void CloseWordComparerExecute(object sender, ExecutedRoutedEventArgs e)
        {
            WordCompare.Visibility = Visibility.Hidden;
            AudioPlayer.Close();
            WordIndex = -1;
            State = WordEvalCardState.AllWordsNormal;
        }

        private void CloseWordComparerEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = State == WordEvalCardState.SingleWordNormal;
        }
        #endregion

        #region 属性

        /// <summary>
        /// One ObservableCollection object is the default value for every instance until Words is
        /// assigned. SetWords always assigns a new collection, and WordsChanged starts background
        /// extraction for it.
        /// </summary>
        public static readonly DependencyProperty WordsProperty =
            DependencyProperty.Register("Words", typeof (ObservableCollection<WordInfo>),
                                        typeof (WordEvalCard),
                                        new PropertyMetadata(new ObservableCollection<WordInfo>(), WordsChanged));

        /// <summary>
        /// -1 means no word is selected. WordIndexChanged keeps each WordInfo.IsSelected in step
        /// with this value.
        /// </summary>
        public static readonly DependencyProperty WordIndexProperty =
            DependencyProperty.Register("WordIndex", typeof (int),
                                        typeof (WordEvalCard), new PropertyMetadata(-1, WordIndexChanged));

        public static readonly DependencyProperty WordsEvalLevelProperty =
            DependencyProperty.Register("WordsEvalLevel", typeof (WordsEvalLevel),
                                        typeof (WordEvalCard), new PropertyMetadata(WordsEvalLevel.None));

        /// <summary>
        /// Setting it calls StateChanged, which requeries commands when the card returns to a
        /// normal state and hides the compare tip.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof (WordEvalCardState),
                                        typeof (WordEvalCard), new PropertyMetadata(WordEvalCardState.AllWordsNormal, StateChanged));

        public static readonly DependencyProperty TotalScoreProperty = DependencyProperty.Register(
            "TotalScore", typeof (int),
            typeof (WordEvalCard), new PropertyMetadata(0));

        /// <summary>
        /// CommandManager requeries on its own after input. The explicit requery on the two normal
        /// states lets buttons refresh when playback or evaluation ends without any user input.
        /// </summary>
        private static void StateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WordEvalCard self = (WordEvalCard)sender;
            if ((WordEvalCardState) e.NewValue == WordEvalCardState.AllWordsNormal 
                || (WordEvalCardState)e.NewValue == WordEvalCardState.SingleWordNormal)
            {
                CommandManager.InvalidateRequerySuggested();
            }

            if (self.CompareReadTip.Visibility == Visibility.Visible)
            {
                self.HideCompareReadTip();
            }
        }

        /// <summary>
        /// The background thread only pulls audio from the dictionary file (onlyUseTch true,
        /// needRead false), so nothing is synthesized or played from that thread. Words missing
        /// from the dictionary are synthesized later, on demand, by WordStdRead.
        /// </summary>
        private static void WordsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WordEvalCard self = (WordEvalCard)sender;
            ObservableCollection<WordInfo> newWords = (ObservableCollection<WordInfo>)e.NewValue;

            // 异步抽取音频文件
            new Thread(() =>
                           {
                               foreach (WordInfo wordInfo in newWords)
                               {
                                   self.ExtrctMp3(self.stdTempFolder, wordInfo.GetWordText(), false, true);
                               }
                           }).Start();
        }

        /// <summary>
        /// Values outside 0..Count-1, such as -1 or Count, clear the old highlight and set none.
        /// The end-of-list code in AudioPlayerWordAudioPlayEnded depends on this when it increments
        /// past the last word. The container looked up for scrolling is the one at newIndex + 1,
        /// and it is scrolled to only if it has already been generated.
        /// </summary>
        private static void WordIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            int oldIndex = (int) e.OldValue;
            int newIndex = (int) e.NewValue;

            WordEvalCard self = (WordEvalCard) sender;
            if (oldIndex > -1 && oldIndex < self.Words.Count)
            {
                self.Words[oldIndex].IsSelected = false;
            }
            if (newIndex > -1 && newIndex < self.Words.Count)
            {
                self.Words[newIndex].IsSelected = true;

                FrameworkElement container = self.WordsPanel.ItemContainerGenerator.ContainerFromIndex(newIndex + 1) as FrameworkElement;
                if (container != null)
                {
                    container.BringIntoView();
                }
            }
        }

        /// <summary>
        /// 单词信息列表
        /// </summary>
        public ObservableCollection<WordInfo> Words
        {
            get { return (ObservableCollection<WordInfo>)GetValue(WordsProperty); }

            set
            {
                SetValue(WordsProperty, value);
            }
        }

        /// <summary>
        /// 单词索引
        /// </summary>
        public int WordIndex
        {
            get { return (int) GetValue(WordIndexProperty); }
            set { SetValue(WordIndexProperty, value); }
        }

        /// <summary>
        /// 单词等级
        /// </summary>
        public WordsEvalLevel WordsEvalLevel
        {
            get { return (WordsEvalLevel) GetValue(WordsEvalLevelProperty); }
            set { SetValue(WordsEvalLevelProperty, value); }
        }

        /// <summary>
        /// 卡片状态
        /// </summary>
        public WordEvalCardState State
        {
            get { return (WordEvalCardState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public int TotalScore
        {
            get { return (int)GetValue(TotalScoreProperty); }
            set { SetValue(TotalScoreProperty, value); }
        }

        #endregion

        #region 属性

        /// <summary>
        /// The setter discards its value, so the reported width always equals Width.
        /// </summary>
        public double InnerWidth
        {
            get
            {
                return Width;
            }
            set
            {
            }
        }

        /// <summary>
        /// Computed on each read by running MeasureOverride with Width and MaxHeight. The setter
        /// discards its value.
        /// </summary>
        public double InnerHeight
        {
            get
            {
                var availableSize = new Size(Width, MaxHeight);
                var desiredSize = MeasureOverride(availableSize);
                return desiredSize.Height;
            }
            set
            {
            }
        }

        public string SaveID { get; set; }

        public event EventHandler<UserTrackArgs> UserTraking;

        public event MessageNotifyHandler MessageNofiying;

        /// <summary>
        /// The word list is limited to the height left after the toolbar. For example, an available
        /// height of 400, a toolbar of 50 and words wanting 500 give words capped at 350 and a
        /// result height of 400. The width is the word panel's desired width.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            WordsPanel.Measure(availableSize);
            Size wordsSize = WordsPanel.DesiredSize;
            toolbar.Measure(availableSize);
            Size toolbarSize = toolbar.DesiredSize;
            double maxWordsHeight = availableSize.Height - toolbarSize.Height;
            if (wordsSize.Height > maxWordsHeight)
            {
                wordsSize.Height = maxWordsHeight;
            }
            wordsSize.Height += toolbarSize.Height;
            return wordsSize;
        }

        #endregion

        #region 保存与加载

        /// <summary>
        /// Always returns an empty string. The card's content is written to disk by Save instead.
        /// </summary>
        public string Serialize()
        {
            return string.Empty;
        }

        /// <summary>
        /// An existing SaveID is reused. Otherwise a new GUID is used, but it is not stored back
        /// into SaveID, so each later Save makes another folder. Any exception is logged and the
        /// method returns an empty string.
        /// </summary>
        public string Save(string path)
        {
            try
            {
                string saveId = string.IsNullOrEmpty(SaveID) ? Guid.NewGuid().ToString() : SaveID;
                CreateCardXml(saveId, path, Words);
                return saveId;
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("WordEvalCard::Save, Exception:", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes savePath\id\id.xml containing a WordEvalCard root with an EvalId element and a
        /// Words element with one Word per entry. Only the word texts are stored, so scores and
        /// recordings are not saved.
        /// </summary>
        private void CreateCardXml(string id, string savePath, IEnumerable<WordInfo> words)
        {
            savePath = Path.Combine(savePath, id);
            string xmlFile = Path.Combine(savePath, id + ".xml");
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            XDocument document = new XDocument();
            XElement root = new XElement("WordEvalCard");
            document.Add(root);
            XElement evalIdElement = new XElement("EvalId", id);
            XElement wordsElement = new XElement("Words");
            foreach (WordInfo word in words)
            {
                wordsElement.Add(new XElement("Word", word.WordText));
            }
            root.Add(evalIdElement, wordsElement);
            document.Save(xmlFile);
        }

        /// <summary>
        /// A missing file throws FileNotFoundException to the caller. Any later error is logged and
        /// swallowed, leaving Words unchanged.
        /// </summary>
        public void LoadFromXml(string evalCardXml)
        {
            if (!File.Exists(evalCardXml))
            {
                throw new FileNotFoundException("描述文件不存在", evalCardXml);
            }

            try
            {
                // DTDs are prohibited and no resolver is set, so a file that contains a DTD fails
                // to load and is logged by the catch below.
                XmlReaderSettings settings = new XmlReaderSettings
                                                 {
                                                     DtdProcessing = DtdProcessing.Prohibit,
                                                     XmlResolver = null
                                                 };
                using (XmlReader reader = XmlReader.Create(evalCardXml, settings))
                {
                    XDocument document = XDocument.Load(reader);
                    // Collects every Word element at any depth. SetWords then filters the list and
                    // keeps at most 100 entries.
                    List<string> words = document.Descendants("Word").Select(word => word.Value).ToList();
                    SetWords(words);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("WordEvalCard::LoadEvalCardFromXml, Exception:", ex);
            }
        }

        #endregion

        #region 监听快捷键

        /// <summary>
        /// 处理快捷键
        /// </summary>
        /// <param name="e"></param>
        public void DoPreviewKeyDownHandler(KeyEventArgs e)
        {
            // F6 toggles recording. It starts a whole-list or single-word take from the matching
            // normal state and stops a take that is in progress.
            if (e.Key == Key.F6)
            {
                if (State == WordEvalCardState.AllWordsNormal && CanAllWordsRecord())
                {
                    StartRecord(RecordMode.RecordAllWords);
                    e.Handled = true;
                }
                else if (State == WordEvalCardState.AllWordsRecording)
                {
                    StopRecording();
                    e.Handled = true;
                }
                else if (State == WordEvalCardState.SingleWordNormal)
                {
                    StartRecord(RecordMode.RecordSingleWord);
                    e.Handled = true;
                }
                else if (State == WordEvalCardState.SingleWordRecording)
                {
                    StopRecording();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.F1)
            {
                // Each key tries the whole-list action first and the single-word action second.
                // Because the two sets of states do not overlap, only the one that fits the
                // current view runs.
                if (CanAllWordsStdRead())
                {
                    AllWordsStdReadExecute(null, null);
                    e.Handled = true;
                }
                else if (CanSingleWordStdRead())
                {
                    SingleWordStdReadExecute(null, null);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.F2)
            {
                if (CanAllWordsMyRead())
                {
                    AllWordsMyReadExecute(null, null);
                    e.Handled = true;
                }
                else if (CanSingleWordMyRead())
                {
                    SingleWordMyReadExecute(null,null);
                    e.Handled = true;
                }
                
            }
            else if (e.Key == Key.F3)
            {
                // Calls CompareWord directly rather than the command handler, so no StartPlay
                // message goes to other cards on this path.
                if (CanAllWordsCompareRead())
                {
                    CompareWord(0, true);
                    e.Handled = true;
                }
                else if (CanSingleWordCompareRead())
                {
                    SingleWordCompareReadExecute(null,null);
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// A null engine manager leaves the current one in place. The words go through SetWords, so
        /// they are filtered and truncated.
        /// </summary>
        public void LoadParam(IEngineServiceManager engineMgr, IEnumerable<string> words)
        {
            if (engineMgr != null)
            {
                this.engineMgr = engineMgr;
            }

            SetWords(words);
        }

        public WordEvalCard() : this(null)
        {
        }

        /// <summary>
        /// The default is an empty action, so callers need not assign one. SendScrollMoveAction
        /// calls it only when the chart's left zoom bar has been found and is visible.
        /// </summary>
        public Action<WordEvalCard, bool> ScrollMoveAction = (wordCard, isScroll) => { };
        

        public WordEvalCard(IEngineServiceManager engineMgr)
        {
            evalCardId = Guid.NewGuid();
            LogUtil.Log.InfoFormat("WordEvalCard::Construct Begin, poemCardId:{0}", evalCardId);
            // The style dictionary is added before InitializeComponent so that resources
            // referenced by the XAML are present when it is parsed.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/AdvancedCard.WordEval;component/WordEvalCardStyles.xaml", UriKind.Relative) });
            InitializeComponent();

            if (engineMgr != null)
            {
                this.engineMgr = engineMgr;
            }

            // Runs only while the static tchPath is still null. If an earlier attempt failed, a
            // later instance tries again.
            InitWordTch();

            stdTempFolder = Path.Combine(DirectoryStructure.UserDataPath, "WordEvalCard");
            userTempFolder = Path.Combine(stdTempFolder, evalCardId.ToString());
            Loaded += WordEvalCardLoaded;
            Unloaded += WordEvalCardUnloaded;

            BindingCommand();
            LogUtil.Log.InfoFormat("WordEvalCard::Construct End, poemCardId:{0}", evalCardId);
        }

        /// <summary>
        /// Mounts dictionary.dat from the resources folder and points tchPath at WordSound.tch
        /// inside the mounted path. If the file is missing or mounting throws, tchPath stays null,
        /// the error is logged, and standard audio comes from TTS.
        /// </summary>
        private static void InitWordTch()
        {
            if (tchPath == null)
            {
                // 初始化单词发音库 WordSound.tch
                try
                {
                    string dictionaryFile = Path.Combine(DirectoryStructure.Resources_BasePath, "dictionary.dat");
                    if (File.Exists(dictionaryFile))
                    {
                        MountedResourceItem dicMri = new MountedResourceItem(dictionaryFile);
                        string mountPath = dicMri.MountToPath;

                        tchPath = Path.Combine(mountPath, "WordSound.tch");
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Log.Error("WordEvalCard::WordEvalCard Init tchPath Exception:", ex);
                }

            }
        }

        /// <summary>
        /// Called from the Loaded handler and paired with RemoveEvalEnginEventHandler in Unloaded
        /// and Dispose. A card that is loaded again subscribes again.
        /// </summary>
        private void AddEvalEnginEventHandler()
        {
            engineMgr.EmbdEvalSvcEventSink.EvalResulted +=
                EmbdEvalSvcEventSinkEvalResulted;
            engineMgr.EmbdEvalSvcEventSink.MeterChanging +=
                EmbdEvalSvcEventSinkMeterChanging;
        }

        private void RemoveEvalEnginEventHandler()
        {
            if (engineMgr != null)
            {
                engineMgr.EmbdEvalSvcEventSink.EvalResulted -=
                    EmbdEvalSvcEventSinkEvalResulted;
                engineMgr.EmbdEvalSvcEventSink.MeterChanging -=
                    EmbdEvalSvcEventSinkMeterChanging;
            }
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// Both engines are readied here on every load if they are not ready yet. StartRecord and
        /// WordTTSRead check IsReady again before each use and report when an engine is still
        /// unavailable.
        /// </summary>
        private void WordEvalCardLoaded(object sender, RoutedEventArgs e)
        {
            LogUtil.Log.Debug("WordEvalCard::WordEvalCardLoaded");

            // 启动引擎
            if (!engineMgr.IsReady(EngineType.EmbdEval))
            {
                engineMgr.Ready(EngineType.EmbdEval);
            }

            if (!engineMgr.IsReady(EngineType.TTS))
            {
                engineMgr.Ready(EngineType.TTS);
            }

            // 注册事件
            AddEvalEnginEventHandler();            
        }

        /// <summary>
        /// Playback or recording in progress is stopped before the handlers are removed.
        /// </summary>
        private void WordEvalCardUnloaded(object sender, RoutedEventArgs e)
        {
            LogUtil.Log.Debug("WordEvalCard::WordEvalCardUnloaded");
            ResetCardState();

            // 删除事件
            RemoveEvalEnginEventHandler();
        }

        /// <summary>
        /// Deletes the file that failed to play. For a cached standard file, this makes WordStdRead
        /// extract it again next time. The method then continues exactly as if playback had ended,
        /// so a running sequence moves on to the next step.
        /// </summary>
        private void AudioPlayerWordAudioPlayFailed(object sender, WordAudioPlayEndedEventArgs e)
        {
            try
            {
                if (File.Exists(e.AudioFile))
                {
                    File.Delete(e.AudioFile);
                }
            }
            catch
            {
                LogUtil.Log.Warn("WordEvalCard::AudioPlayerWordAudioPlayFailed, cannot delete file:" + e.AudioFile);
            }

            AudioPlayerWordAudioPlayEnded(sender, e);
        }

        /// <summary>
        /// Sequences are driven from here. Each state decides whether to advance WordIndex and
        /// start the next file or return to a normal state. A stop command has already changed
        /// State before the player closes, so no branch continues after a stop.
        /// </summary>
        private void AudioPlayerWordAudioPlayEnded(object sender, WordAudioPlayEndedEventArgs e)
        {
            if (State == WordEvalCardState.AllStdReadVoicePlaying)
            {
                // WordIndex is incremented before the bound check. With 3 words, the end of word 2
                // sets WordIndex to 3, which is past the end, so the card returns to
                // AllWordsNormal. WordIndexChanged ignores the value 3.
                WordIndex += 1;
                if (WordIndex > Words.Count - 1)
                {
                    State = WordEvalCardState.AllWordsNormal;
                }
                else
                {
                    // Adds a half-second gap between words by blocking the thread that raised the
                    // end event.
                    Thread.Sleep(500);

                    WordStdRead(stdTempFolder, WordIndex);
                }
            }
            else if (State == WordEvalCardState.AllMyReadVoicePlaying)
            {
                WordIndex += 1;
                if (WordIndex > Words.Count - 1)
                {
                    State = WordEvalCardState.AllWordsNormal;
                }
                else
                {
                    Thread.Sleep(500);

                    WordUserRead(WordIndex);
                }
            }
            else if (State == WordEvalCardState.SingleStdReadVoicePlaying)
            {
                // With auto play on, the comparer keeps reading the next standard word until the
                // last one. With it off, or at the last word, it returns to SingleWordNormal and
                // WordIndex stays on the word just played.
                if (WordCompare.ChkAutoPlay.IsChecked.HasValue && WordCompare.ChkAutoPlay.IsChecked.Value)
                {
                    if (WordIndex >= Words.Count - 1)
                    {
                        State = WordEvalCardState.SingleWordNormal;
                    }
                    else
                    {
                        WordIndex += 1;
                        Thread.Sleep(500);
                        WordStdRead(stdTempFolder, WordIndex);
                    }
                }
                else
                {
                    State = WordEvalCardState.SingleWordNormal;
                }
            }
            else if (State == WordEvalCardState.SingleMyReadVoicePlaying)
            {
                if (WordCompare.ChkAutoPlay.IsChecked.HasValue && WordCompare.ChkAutoPlay.IsChecked.Value)
                {
                    if (WordIndex >= Words.Count - 1)
                    {
                        State = WordEvalCardState.SingleWordNormal;
                    }
                    else
                    {
                        WordIndex += 1;
                        Thread.Sleep(500);
                        WordUserRead(WordIndex);
                    }
                }
                else
                {
                    State = WordEvalCardState.SingleWordNormal;
                }
            }
            else if (State == WordEvalCardState.SingleWordComparePlaying)
            {
                // The name of the finished file tells which half of the pair just ended. A name
                // starting with "std" means the standard audio, so the user audio comes next.
                // ALL_WORDS_PREFIX also starts with "user", so a slice of the whole-list recording
                // counts as the user half just like a single-word file.
                string fileName = Path.GetFileName(e.AudioFile);
                if (fileName != null)
                {
                    if (WordCompare.ChkAutoPlay.IsChecked.HasValue && WordCompare.ChkAutoPlay.IsChecked.Value)
                    {
                        // Worked example with 2 words and auto play on: std of word 0 ends and
                        // user 0 plays; user 0 ends and word 1's std plays; std 1 ends and user 1
                        // plays; user 1 ends at the last index and the card goes back to
                        // SingleWordNormal.
                        if (WordIndex >= Words.Count - 1 && fileName.StartsWith(USER_WORD_PREFIX))
                        {
                            State = WordEvalCardState.SingleWordNormal;
                        }
                        else
                        {
                            Thread.Sleep(500);
                            if (fileName.StartsWith(USER_WORD_PREFIX))
                            {
                                WordIndex += 1;
                                WordStdRead(stdTempFolder, WordIndex);
                            }
                            else
                            {
                                WordUserRead(WordIndex);
                            }
                        }
                    }
                    else if (fileName.StartsWith(STD_WORD_PREFIX))
                    {
                        Thread.Sleep(500);
                        WordUserRead(WordIndex);
                    }
                    else
                    {
                        State = WordEvalCardState.SingleWordNormal;
                    }
                }
            }
        }

        /// <summary>
        /// Volume events are marshalled onto the dispatcher. During a whole-list recording they go
        /// to the main meter, and in every other state they go to the comparer's meter.
        /// </summary>
        private void EmbdEvalSvcEventSinkMeterChanging(object sender, ValueChangedArgs e)
        {
            Dispatcher.Invoke(
                new Action(
                    () =>
                        {
                            if (State == WordEvalCardState.AllWordsRecording)
                            {
                                RecordVolum.Value = e.Value;
                            }
                            else
                            {
                                WordCompare.RecordVolum.Value = e.Value;
                            }
                        }));
            Console.WriteLine(e.Value);
        }

        /// <summary>
        /// Copies the engine's bound for this index into the word. If the pitch result is null or
        /// has too few bounds, the word's old positions are left as they were.
        /// </summary>
        private void FillPitchResult(int index, WordInfo word, PitchResult re)
        {
            if (re != null && re.UserBounds != null && re.UserBounds.Count > index)
            {
                word.BeginPos = re.UserBounds[index].nBegPos;
                word.EndPos = re.UserBounds[index].nEndPos;
            }
            
        }

        /// <summary>
        /// The engine's event sink is shared, so every subscribed card receives every result. Only
        /// results tagged with this card's evalCardId pass this check.
        /// </summary>
        private void EmbdEvalSvcEventSinkEvalResulted(object sender, EmbdEvalResultArgs e)
        {
            if (e.EvalID != evalCardId)
            {
                return;
            }

            Dispatcher.Invoke(
                new Action(
                    () =>
                        {
                            if (e.EventType == EventType.EvalResult)
                            {
                                bool needSendTrackData=false;
                                // Normal states are accepted as well as recording states because
                                // StopRecording sets State to normal before the engine reports the
                                // result.
                                if (State == WordEvalCardState.SingleWordRecording || State == WordEvalCardState.SingleWordNormal)
                                {
                                    // Only the first score of the list is used for a single word.
                                    // A missing or empty list restores the previous take for that
                                    // word.
                                    if (recordWordIndex >= 0 && e.WordScoreList != null && e.WordScoreList.Count > 0)
                                    {

                                        Words[recordWordIndex].IsEvaluated = true;
                                        Words[recordWordIndex].Score = FixEvalScore(e.WordScoreList[0].nOralScore);
                                        needSendTrackData = true;
                                    }
                                        
                                    else
                                    {
                                        RevertSingleWordRecord(recordWordIndex);
                                    }

                                    State = WordEvalCardState.SingleWordNormal;

                                }
                                else if (ValidateAllWordScore(e.WordScoreList))
                                {
                                    ClearScore();
                                    needSendTrackData = true;
                                    for (int i = 0; i < Words.Count; i++)
                                    {
                                        Words[i].IsEvaluated = true;
                                        // Words beyond the length of the score list get 0. For
                                        // example, with 5 words and 3 scores, words 3 and 4 score
                                        // 0 but are still marked as evaluated.
                                        if (e.WordScoreList != null  && i < e.WordScoreList.Count)
                                        {
                                            tagScore score = e.WordScoreList[i];
                                            Words[i].Score = FixEvalScore(score.nOralScore);
                                        }
                                        else
                                        {
                                            Words[i].Score = 0;
                                        }
                                        FillPitchResult(i, Words[i], e.Pitch);
                                    }

                                    State = WordEvalCardState.AllWordsNormal;

                                    // This sets State to AllWordsScoreShow, replacing the
                                    // AllWordsNormal assigned just above.
                                    ShowScoreChart(Words);

                                    // In the background, deletes every file in the card's folder
                                    // except the current whole-list recording, including
                                    // single-word takes and _bak files. Each delete failure is
                                    // ignored. After this, WordUserRead plays slices of the
                                    // whole-list recording.
                                    new Thread(() =>
                                                   {
                                                       LogUtil.Log.Debug("delete temp file");
                                                       DirectoryInfo temp = new DirectoryInfo(userTempFolder);
                                                       FileInfo[] userTemPs = temp.GetFiles();
                                                       foreach (FileInfo userTempAudio in userTemPs)
                                                       {
                                                           LogUtil.Log.DebugFormat("userTempAudio:{0}, allWordsRecordFile:{1}", userTempAudio.FullName, allWordsRecordFile);
                                                           if (!userTempAudio.Name.Equals(Path.GetFileName(allWordsRecordFile)))
                                                           {
                                                               try
                                                               {
                                                                   File.Delete(userTempAudio.FullName);
                                                               }
                                                               catch
                                                               {

                                                               }
                                                              
                                                           }
                                                       }
                                                   }).Start();
                                }
                                else
                                {
                                    RevertAllWordRecord(allWordsRecordFile, allWordsRecordBackFile);
                                    State = WordEvalCardState.AllWordsNormal;
                                }
                                // The level and the track data are updated only after a result
                                // that produced scores, never after a rollback.
                                if (needSendTrackData)
                                {
                                    WordsEvalLevel = GetWordsEvalLevel(Words);
                                    SendUserTrackData(e);
                                }

                            }
                            else if (e.EventType == EventType.Pitch)
                            {
                                LogUtil.Log.DebugFormat("WordEvalCard::EmbdEvalSvcEventSinkEvalResulted Get Pitch, State:{0}", State);
                                // Bounds are applied only for whole-list states and a non-empty
                                // bound list. Words without a matching bound get positions 0 and
                                // 0.
                                if ((State == WordEvalCardState.AllWordsRecording || State == WordEvalCardState.AllWordsNormal 
                                    || State == WordEvalCardState.AllWordsScoreShow) && ValidateAllWordPitch(e.Pitch.UserBounds))
                                {
                                    
                                    for (int i = 0; i < Words.Count; i++)
                                    {
                                        if (e.Pitch.UserBounds != null && i < e.Pitch.UserBounds.Count)
                                        {
                                            Words[i].BeginPos = e.Pitch.UserBounds[i].nBegPos;
                                            Words[i].EndPos = e.Pitch.UserBounds[i].nEndPos;
                                        }
                                        else
                                        {
                                            Words[i].BeginPos = 0;
                                            Words[i].EndPos = 0;
                                        }
                                        
                                    }
                                }
                            }
                            else if (e.EventType == EventType.MeterChanged)
                            {
                                // 音量
                            }
                            else if (e.EventType == EventType.Error)
                            {
                                // On an engine error, the backup for the current mode is restored
                                // and the card returns to that mode's normal state. In other
                                // states the error is ignored.
                                if (State == WordEvalCardState.AllWordsRecording || State == WordEvalCardState.AllWordsNormal)
                                {
                                    RevertAllWordRecord(allWordsRecordFile, allWordsRecordBackFile);
                                    State = WordEvalCardState.AllWordsNormal;
                                }
                                else if (State == WordEvalCardState.SingleWordRecording || State == WordEvalCardState.SingleWordNormal)
                                {
                                    RevertSingleWordRecord(recordWordIndex);
                                    State = WordEvalCardState.SingleWordNormal;
                                }
                            }
                        }));
        }

        /// <summary>
        /// Raised only when a subscriber exists and the engine result carries a HistoryFilePath
        /// entry. That entry's value becomes the file location reported.
        /// </summary>
        private void SendUserTrackData(EmbdEvalResultArgs value)
        {
            string key = "HistoryFilePath";
            if (UserTraking != null && value.GetAdditionalInfo().ContainsKey(key))
            {
                FileTrackArgs fileTrackArgs = new FileTrackArgs();
                fileTrackArgs.FileType = "directory";
                fileTrackArgs.Module = "WordEvalCard";
                fileTrackArgs.FileLocation = value.GetAdditionalInfo()[key].ToString();
                fileTrackArgs.Data = "WordEvalCard_UserData";
                UserTraking(this, fileTrackArgs);
            }
        }

        /// <summary>
        /// Null, empty, or all-zero score lists are all treated as a failed evaluation.
        /// </summary>
        private bool ValidateAllWordScore(IEnumerable<tagScore> scores)
        {
            return scores != null && scores.Any(score => score.nOralScore > 0);
        }

        private bool ValidateAllWordPitch(IList<tagBoundInfo> userBounds)
        {
            return userBounds != null && userBounds.Count > 0;
        }

        /// <summary>
        /// Clamps to the range 0..98. For example -5 becomes 0, 100 becomes 98 and 75 stays 75.
        /// </summary>
        private int FixEvalScore(int score)
        {
            if (score < 0)
            {
                score = 0;
            }
            else if (score > 98)
            {
                score = 98;
            }
            return score;
        }

        /// <summary>
        /// Moves the current take to its _bak name, replacing any older backup. When srcFile is
        /// null or missing, such as before the first take, nothing moves and backFile keeps its
        /// previous value. Errors are logged only.
        /// </summary>
        private void BackupAllWordRecord(string srcFile, ref string backFile)
        {
            try
            {
                if (File.Exists(srcFile))
                {
                    backFile = GetBackupRecordFile(srcFile);
                    if (File.Exists(backFile))
                    {
                        File.Delete(backFile);
                    }

                    File.Move(srcFile, backFile);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("WordEvalCard::BackupAllWordRecord, Exception:", ex);
            }
        }

        /// <summary>
        /// If a backup exists, it replaces srcFile. StartRecord has already given
        /// allWordsRecordFile a new name, so the old take comes back under the new name, which
        /// later playback and checks then use.
        /// </summary>
        private void RevertAllWordRecord(string srcFile, string backFile)
        {
            try
            {
                if (File.Exists(backFile))
                {
                    if (File.Exists(srcFile))
                    {
                        File.Delete(srcFile);
                    }

                    File.Move(backFile, srcFile);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("WordEvalCard::RevertAllWordRecord, Exception:", ex);
            }
        }

        /// <summary>
        /// Same backup rule as BackupAllWordRecord, applied to one word's file. There is nothing to
        /// pass back because the backup name can always be derived from the word index.
        /// </summary>
        private void BackupSingleWordRecord(int wordIndex)
        {
            try
            {
                string srcWordRecord = GetUserRecordFile(wordIndex);
                if (File.Exists(srcWordRecord))
                {
                    string backFile = GetBackupRecordFile(srcWordRecord);
                    if (File.Exists(backFile))
                    {
                        File.Delete(backFile);
                    }

                    File.Move(srcWordRecord, backFile);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("WordEvalCard::BackupSingleWordRecord, Exception:", ex);
            }
        }

        /// <summary>
        /// With a backup, the previous take is put back. Without one, the failed take is deleted,
        /// so the word returns to having no recording, as it was before.
        /// </summary>
        private void RevertSingleWordRecord(int wordIndex)
        {
            try
            {
                string srcWordRecord = GetUserRecordFile(wordIndex);
                string backFile = GetBackupRecordFile(srcWordRecord);
                if (File.Exists(backFile))
                {
                    if (File.Exists(srcWordRecord))
                    {
                        File.Delete(srcWordRecord);
                    }

                    File.Move(backFile, srcWordRecord);
                }
                else
                {
                    File.Delete(srcWordRecord);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("WordEvalCard::RevertSingleWordRecord, Exception:", ex);
            }
        }

        private string GetBackupRecordFile(string recordFile)
        {
            string dirName = Path.GetDirectoryName(recordFile);
            string fileName = Path.GetFileNameWithoutExtension(recordFile);
            string backFile = Path.Combine(dirName, fileName + "_bak.wav");

            return backFile;
        }
        #endregion

        #region 业务
        /// <summary>
        /// 录音评测
        /// </summary>
        private void StartRecord(RecordMode mode)
        {
            try
            {
                SendCardMessage(MessageKeyType.StartRecord);
                if (engineMgr.IsReady(EngineType.EmbdEval))
                {
                    LogUtil.Log.Debug("WordEvalCard::StartRecord this.engineMgr.IsReady(EngineType.EmbdEval) is true");

                    if (!Directory.Exists(userTempFolder))
                    {
                        Directory.CreateDirectory(userTempFolder);
                    }
                    if (mode == RecordMode.RecordAllWords)
                    {
                        BackupAllWordRecord(allWordsRecordFile, ref allWordsRecordBackFile);
                        // Each whole-list take gets a new tick-stamped file, so the backup and the
                        // new take never share a name.
                        allWordsRecordFile = Path.Combine(userTempFolder, string.Format("{0}_{1}.wav", ALL_WORDS_PREFIX, DateTime.Now.Ticks));
                    }
                    else
                    {
                        // The index is captured here so the result is stored on this word even if
                        // WordIndex changes before the engine answers.
                        recordWordIndex = WordIndex;
                        BackupSingleWordRecord(WordIndex);
                    }

                    EmbdEvalEngineParam param = new EmbdEvalEngineParam(evalCardId)
                                                    {
                                                        nFunctionStyle = 3,
                                                        nVadWaitTimeWord = 5000,
                                                        IsOnlineMode = true,
                                                        Paper =
                                                            mode == RecordMode.RecordAllWords
                                                                ? GetAllWordsWordsPaper()
                                                                : Words[WordIndex].WordText,
                                                        RecordFile =
                                                            mode == RecordMode.RecordAllWords
                                                                ? allWordsRecordFile
                                                                : GetUserRecordFile(WordIndex)
                                                    };
                    try
                    {
                        LogUtil.Log.DebugFormat("WordEvalCard::StartRecord StartRecord, RecordMode:{0}, Paper:{1}, RecordFile:{2}",
                                                mode, param.Paper, param.RecordFile);
                        engineMgr.EmbdEvalSvc.StartRecord(param);
                        // State changes only if the engine call does not throw. If it throws, the
                        // card stays in its normal state.
                        State = mode == RecordMode.RecordAllWords ? WordEvalCardState.AllWordsRecording : WordEvalCardState.SingleWordRecording;
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log.Error("WordEvalCard::StartRecord 录音评测异常", ex);
                    }

                }
                else
                {
                    // When the engine is not ready, a missing dongle shows the dongle message.
                    // Otherwise the user is told to try again later.
                    if (!engineMgr.CheckDongleExist())
                    {
                        DongleCheckMsg.Show();
                    }
                    else
                    {
                        var window = new ComponentBox.MessageBox {Info = "引擎尚未启动,请稍候再试!"};
                        window.ShowDialog();
                    }
                    LogUtil.Log.Warn("EmbdEval Engine not ready!");
                }

            }
            catch (Exception e)
            {
                LogUtil.Log.Error(e);
            }
        }

        /// <summary>
        /// Joins the words with a space, except that a comma follows every tenth word. With 12
        /// words this gives "w1 … w10,w11 w12 " with a trailing space.
        /// </summary>
        private string GetAllWordsWordsPaper()
        {
            string allWordsText = string.Empty;
            for (int i = 0; i < Words.Count; i++)
            {
                allWordsText += Words[i].WordText + ((i + 1) % 10 == 0 ? "," : " ");
            }
            return allWordsText;
        }

        /// <summary>
        /// Adds bars in reverse order with a height of 1, then sets the real scores, so bar k holds
        /// word Count-1-k. For the words [a, b, c], the bars are c, b, a, and bar 0 shows c's
        /// score. The panel fades in over SCORE_CHART_ANI_DRUATION ms.
        /// </summary>
        private void ShowScoreChart(IList<WordInfo> scores)
        {
            ScoreChart.Series[0].DataPoints.Clear();

            State = WordEvalCardState.AllWordsScoreShow;

            DoubleAnimation animation = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(SCORE_CHART_ANI_DRUATION));
            ScoreChartPanel.BeginAnimation(OpacityProperty, animation);


            Dispatcher.Invoke(new Action(() =>
            {
                    for (int i = scores.Count - 1; i > -1; i--)
                    {
                        DataPoint point = new DataPoint()
                        {
                            YValue = 1,
                            AxisXLabel = scores[i].WordText,
                            LabelFontSize = 20,
                        };
                        ScoreChart.Series[0].DataPoints.Add(point);
                    }

                    Dispatcher.Invoke(new Action(() =>
                    {
                            for (int i = scores.Count - 1; i > -1; i--)
                            {
                                ScoreChart.Series[0].DataPoints[scores.Count - 1 - i].YValue = scores[i].Score;
                            }
                    }));

            }));

        }

        /// <summary>
        /// Also clears IsSelected, so no word stays highlighted while new scores are written.
        /// </summary>
        private void ClearScore()
        {
            foreach (WordInfo wordInfo in Words)
            {
                wordInfo.IsEvaluated = false;
                wordInfo.Score = 0;
                wordInfo.IsSelected = false;
            }
        }

        /// <summary>
        /// Uses the average score: below 60 is Bad, below 80 is Normal, otherwise Good. For
        /// example, scores 70, 90 and 50 average 70, which is Normal. An empty list gives None.
        /// </summary>
        private static WordsEvalLevel GetWordsEvalLevel(IList<WordInfo> words)
        {
            var wordsEvalLevel = WordsEvalLevel.None;
            if (words.Count > 0)
            {
                double averageScore = words.Sum(word => word.Score);
                averageScore = averageScore / words.Count;
                if (averageScore < 60)
                {
                    wordsEvalLevel = WordsEvalLevel.Bad;
                }
                else if (averageScore < 80)
                {
                    wordsEvalLevel = WordsEvalLevel.Normal;
                }
                else
                {
                    wordsEvalLevel = WordsEvalLevel.Good;
                }
            }
            return wordsEvalLevel;
        }

        /// <summary>
        /// Fades the chart out over 300 ms. Only when the fade completes does State return to
        /// AllWordsNormal and the first-time compare tip get a chance to show.
        /// </summary>
        private void BtnExistScoreChartClick(object sender, RoutedEventArgs e)
        {
            bool isScroll = false;
            SendScrollMoveAction(isScroll);
            DoubleAnimation animation = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(300));
            animation.Completed += (s, args) =>
                {
                    State = WordEvalCardState.AllWordsNormal;
                    ShowCompareReadTip();
                };
            ScoreChartPanel.BeginAnimation(OpacityProperty, animation);
        }

        /// <summary>
        /// tts朗读
        /// </summary>
        private void WordStdRead(string tempDir ,int wordIndex)
        {
            string wordText = Words[wordIndex].WordText;
            string wordMp3 = GetStdRecordFile(wordText);
            Words[wordIndex].IsSelected = true;
            if (!File.Exists(wordMp3))
            {
                ExtrctMp3(tempDir, wordText, true,false);
            }
            else
            {
                AudioPlayer.Play(wordMp3);
            }
        }

        /// <summary>
        /// 抽取音频
        /// </summary>
        /// <param name="onlyUseTch">true表示只从tch里面提取音频，不用tts</param>
        private void ExtrctMp3(string tempDir, string wordText, bool needRead,bool onlyUseTch)
        {
            string wordMp3 = GetStdRecordFile(wordText);
            if (!File.Exists(wordMp3))
            {
                if (!Directory.Exists(tempDir))
                {
                    Directory.CreateDirectory(tempDir);
                }
                if (File.Exists(tchPath))
                {
                    List<WordItem> wordItemList;
                    try
                    {
                        wordItemList = Common.DictionarySof.ListWords(wordText, true);
                    }catch(Exception e)
                    {
                        LogUtil.Log.Error("抽取单词标准音出错", e);
                        wordItemList = new List<WordItem>();
                    }
                  
                    if (wordItemList.Count > 0)
                    {
                        Common.TchDecorder.ReadMp3ByIndex(tchPath, int.Parse(wordItemList[0].AudioId), wordMp3);
                        if (needRead)
                        {
                            AudioPlayer.Play(wordMp3);
                        }
                    }
                    else
                    {
                        if(!onlyUseTch)
                          WordTTSRead(wordMp3, wordText, needRead);
                    }
                }
                else
                {
                    if(!onlyUseTch)
                        WordTTSRead(wordMp3, wordText, needRead);
                }
            }
        }

        /// <summary>
        /// The synthesis error is logged, but playback of the target file is still attempted when
        /// needRead is true. If TTS is not ready, nothing plays and the card is set to
        /// AllWordsNormal on the dispatcher, whatever mode it was in.
        /// </summary>
        private void WordTTSRead(string wordMp3, string wordText, bool needRead)
        {
            LogUtil.Log.DebugFormat("WordEvalCard::WordTTSRead, wordMp3:{0}, wortdText:{1}, needRead:{2}", wordMp3, wordText, needRead);
            if (engineMgr.IsReady(EngineType.TTS))
            {
                LogUtil.Log.DebugFormat("WordEvalCard::WordTTSRead, this.engineMgr.IsReady(EngineType.TTS) is true");
                // 合成单词mp3文件
                SynthParams param = new SynthParams
                {
                    Speecher = VoiceSpeecher.SpeakerHenry,
                    Speed = WordSpeed.Medium,
                    WordsType = 3,
                    SynthText = wordText,
                    AudioPath = wordMp3,
                };
                try
                {
                    LogUtil.Log.DebugFormat("WordEvalCard::WordTTSRead, this.engineMgr.TTSSvc.SynthText(param) beging....");
                    engineMgr.TTSSvc.SynthText(param);
                    LogUtil.Log.DebugFormat("WordEvalCard::WordTTSRead, this.engineMgr.TTSSvc.SynthText(param) end....");
                }
                catch (Exception e)
                {
                    LogUtil.Log.Error("WordEvalCard::WordTTSRead 合成单词出错", e);
                }
                if (needRead)
                {
                    AudioPlayer.Play(wordMp3);
                }
            }
            else
            {
                Console.WriteLine(@"TTS服务暂未启动请稍后再试!");
                Dispatcher.Invoke(new Action(() =>
                {
                    State = WordEvalCardState.AllWordsNormal;
                }));
            }
        }

        /// <summary>
        /// Runs on the dispatcher. Null entries are skipped, other characters are stripped, and
        /// entries left empty are dropped silently. Entries failing WordReg are collected for the
        /// warning. Only the first 100 valid words are kept. Warnings are only logged.
        /// </summary>
        public void SetWords(IEnumerable<string> words)
        {
            Dispatcher.Invoke(new Action(() =>
                                             {
                                                 ObservableCollection<WordInfo> newWords = new ObservableCollection<WordInfo>();

                                                 List<string> invalidWords = new List<string>();

                                                 foreach (string word in words)
                                                 {
                                                     if (word != null)
                                                     {
                                                         string newWord = InvalidWordChar.Replace(word, string.Empty);

                                                         if (!string.IsNullOrEmpty(newWord))
                                                         {
                                                             if (WordReg.IsMatch(newWord))
                                                             {
                                                                 newWords.Add(new WordInfo(newWord));
                                                             }
                                                             else
                                                             {
                                                                 invalidWords.Add(word);
                                                             }
                                                         }
                                                     }
                                                 }

                                                 string warningStr = string.Empty;

                                                 if (invalidWords.Count > 0)
                                                 {
                                                     warningStr += string.Format("以下单词格式不正确,已被过滤:{0}{1}", Environment.NewLine, string.Join("、", invalidWords));
                                                 }
                                                    // 只评测前100个单词
                                                 if (newWords.Count > 100)
                                                 {
                                                     while (newWords.Count > 100)
                                                     {
                                                         newWords.RemoveAt(newWords.Count - 1);
                                                     }

                                                     warningStr += Environment.NewLine + "单词评测卡片最多支持100个单词，多余单词已被自动截取。";
                                                 }

                                                 if (warningStr != string.Empty)
                                                 {
                                                     LogUtil.Log.WarnFormat("WordEvalCard SetWord Waring:{0}", warningStr);
                                                 }
                                                    
                                                 Words = newWords;

                                             }));
        }

        public void SetWords(string words, string spliter)
        {
            // Empty pieces are removed, so "a,,b" split on "," gives two words. The pieces are
            // then cleaned by SetWords.
            string[] wordArray = words.Split(new[] { spliter }, StringSplitOptions.RemoveEmptyEntries);
            SetWords(wordArray);
        }

        /// <summary>
        /// Does the same cleanup as the Unloaded handler: stops any activity and removes the engine
        /// handlers.
        /// </summary>
        public void Dispose()
        {
            ResetCardState();

            // 删除事件
            RemoveEvalEnginEventHandler();
        }

        /// <summary>
        /// Normal and score states need no action. Playback states close the player and recording
        /// states stop the engine, and each sets the matching normal state. Exceptions are written
        /// to the console only.
        /// </summary>
        private void ResetCardState()
        {
            try
            {
                if (State == WordEvalCardState.AllWordsNormal || State == WordEvalCardState.AllWordsScoreShow || State == WordEvalCardState.SingleWordNormal)
                {
                    return;
                }
                else if (State == WordEvalCardState.AllStdReadVoicePlaying || State == WordEvalCardState.SingleStdReadVoicePlaying)
                {
                    StopStdRead();
                }
                else if (State == WordEvalCardState.AllMyReadVoicePlaying || State == WordEvalCardState.SingleMyReadVoicePlaying || State == WordEvalCardState.SingleWordComparePlaying)
                {
                    StopMyRead();
                }
                else if (State == WordEvalCardState.AllWordsRecording || State == WordEvalCardState.SingleWordRecording)
                {
                    StopRecording();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("WordEvalCard::Dispose, Exception:\\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// The engine reports the final result after this returns. The result handlers accept
        /// normal states for that reason.
        /// </summary>
        private void StopRecording()
        {
            engineMgr.EmbdEvalSvc.Stop();
            if (State == WordEvalCardState.AllWordsRecording)
            {
                State = WordEvalCardState.AllWordsNormal;
            }
            else if (State == WordEvalCardState.SingleWordRecording)
            {
                State = WordEvalCardState.SingleWordNormal;
            }
        }

        /// <summary>
        /// 停止朗读
        /// </summary>
        private void StopMyRead()
        {
            // AllMyReadVoicePlaying goes back to the list state. Every other state reaching here,
            // including compare playback, goes back to SingleWordNormal.
            AudioPlayer.Close();
            State = State == WordEvalCardState.AllMyReadVoicePlaying ? WordEvalCardState.AllWordsNormal : WordEvalCardState.SingleWordNormal;
        }

        /// <summary>
        /// 停止标准朗读
        /// </summary>
        private void StopStdRead()
        {
            AudioPlayer.Close();
            State = State == WordEvalCardState.AllStdReadVoicePlaying ? WordEvalCardState.AllWordsNormal : WordEvalCardState.SingleWordNormal;
        }
        #endregion

        #region 消息处理
        /// <summary>
        /// Messages sent by this card are ignored. The key is parsed case-insensitively into
        /// MessageKeyType, so an unknown key makes Enum.Parse throw to the caller. Stop, record and
        /// play messages from other cards reset this card and then wait half a second.
        /// </summary>
        public object OnMessageReceived(object sender, string key, object value)
        {
            if (sender == this)
            {
                return 0;
            }

            LogUtil.Log.DebugFormat("PoemCard::SendMessage, key:{0}, value:{1}", key, value);

            MessageKeyType messageKeyType = (MessageKeyType)Enum.Parse(typeof(MessageKeyType), key, true);

            switch (messageKeyType)
            {
                case MessageKeyType.StopCardOperation:
                case MessageKeyType.StartRecord:
                case MessageKeyType.StartPlay:
                    ResetCardState();
                    Thread.Sleep(500);
                    break;
            }
            return 0;
        }

        /// <summary>
        /// The message carries only the key name and 0. Receivers such as OnMessageReceived react
        /// only to the key.
        /// </summary>
        private void SendCardMessage(MessageKeyType messageKeyType)
        {
            if (MessageNofiying != null)
            {
                MessageNofiying(this, messageKeyType.ToString(),0);
            }
        }
        #endregion

        #region 显示朗读提示

        private void BtnCloseCompareReadTipClick(object sender, RoutedEventArgs e)
        {
            HideCompareReadTip();
        }
        

        /// <summary>
        /// Fades the tip out over 300 ms and collapses it once the animation completes, so it no
        /// longer takes part in layout.
        /// </summary>
        private void HideCompareReadTip()
        {
            DoubleAnimation animation = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(300));
            animation.Completed += (e, s) => { CompareReadTip.Visibility = Visibility.Collapsed; };
            CompareReadTip.BeginAnimation(OpacityProperty, animation);
        }

        private void ShowCompareReadTip()
        {
            // Shown at most once per card, and only when a comparison is possible and the list has
            // items.
            if (isFirstShowCompareReadTip && CanAllWordsCompareRead() && WordsPanel.Items != null && WordsPanel.Items.Count > 0)
            {
                ScrollViewer scrollViewer = WordsPanel.Template.FindName("ScrollViewer", WordsPanel) as ScrollViewer;
                if (scrollViewer != null)
                {
                    scrollViewer.ScrollToTop();
                }
                // The 20 ms one-shot timer gives the scroll to the top time to settle before the
                // first word's position is read.
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(20)
                };

                timer.Tick += (e, s) =>
                {
                    timer.Stop();
                    FrameworkElement wordsContainer = (FrameworkElement)WordsPanel.ItemContainerGenerator.ContainerFromItem(WordsPanel.Items[0]);
                    Grid wordsLayout = (Grid)WordsPanel.ItemTemplate.FindName("WordPanel", wordsContainer);
                    GeneralTransform t = wordsLayout.TransformToAncestor(LayoutRoot);
                    Point p = t.Transform(new Point(0, 0));
                    // Centres the tip under the first word's panel, offset by the arrow margin. If
                    // that would put the tip left of the panel, the tip moves right by the
                    // difference and the arrow moves left by the same amount, so it still points
                    // at the word.
                    double tipLeft = p.X + (wordsLayout.ActualWidth / 2) - CompateReadTipArrow.Margin.Left - 15;
                    double tipTop = p.Y + wordsLayout.ActualHeight - 10;
                    double left = 0;
                    if (tipLeft < p.X)
                    {
                        left = p.X - tipLeft;
                        CompateReadTipArrow.Margin = new Thickness(CompateReadTipArrow.Margin.Left - left, CompateReadTipArrow.Margin.Top,0,0);

                    }
                    CompareReadTip.Margin = new Thickness(tipLeft + left, tipTop, 0, 0);
                    CompareReadTip.Visibility = Visibility.Visible;
                    DoubleAnimation animation = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300));
                    CompareReadTip.BeginAnimation(OpacityProperty, animation);
                    isFirstShowCompareReadTip = false;

                };
                timer.Start();

                
            }
        }

        #endregion

        #region 图表区域鼠标左击，并判断是否点击的是Visifire的竖轴滚动条

        /// <summary>
        /// Cleared after the tip is shown once, and never set again.
        /// </summary>
        private bool isFirstShowCompareReadTip = true;

        /// <summary>
        /// Computed on the first click and then reused. A later move or resize of the zoom bar does
        /// not update it.
        /// </summary>
        private Rect leftZoomBarRect = Rect.Empty;
        private ZoomBar leftZoomBar;
        /// <summary>
        /// Tests the last mouse-down point, taken in the zoom bar's own coordinates, against the
        /// bar's size. It reads false until the bar has been found.
        /// </summary>
        public bool IsMouseDownOnScroll
        {
            get
            {
                if (leftZoomBar != null)
                {
                    Rect barBounds = new Rect(new Size(leftZoomBar.ActualWidth, leftZoomBar.ActualHeight));
                    if (barBounds.Contains(MouseDownOnScrollPosition))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        private Point MouseDownOnScrollPosition;
        private void ScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Any scroll hides the compare tip immediately, because its position was computed for
            // the unscrolled list.
            CompareReadTip.Visibility = Visibility.Collapsed;
           
        }

        /// <summary>
        /// The zoom bar is looked up by name once. Each left click over the visible bar records its
        /// position and reports whether the click hit the bar, through ScrollMoveAction.
        /// </summary>
        private void ScoreChartPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var chart = sender as Chart;
            if (chart != null)
            {
                if (leftZoomBar == null)
                {
                    leftZoomBar = FindChild<ZoomBar>(chart, "LeftAxisScrollBar");
                }
                if (leftZoomBar != null && leftZoomBar.IsVisible)
                {
                    // 首先获取到leftZoomBar左上角坐标
                    if (leftZoomBarRect.IsEmpty)
                    {
                        Point leftZoomBarLeftTop = leftZoomBar.TranslatePoint(new Point(0, 0), chart);
                        leftZoomBarRect = new Rect(leftZoomBarLeftTop, leftZoomBar.RenderSize);
                    }
                    MouseDownOnScrollPosition = e.GetPosition(leftZoomBar);
                    Point position = e.GetPosition(chart);
                    bool isScroll = leftZoomBarRect.Contains(position);
                    SendScrollMoveAction(isScroll);
                }
            }
        }

        private void SendScrollMoveAction(bool isScroll)
        {
            if (ScrollMoveAction != null)
            {
                if (leftZoomBar != null && leftZoomBar.IsVisible)
                {
                    ScrollMoveAction(this,isScroll);
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree. A child that is not a T is searched recursively.
        /// A T child is returned if no name was given or its name matches. A T child with another
        /// name is neither returned nor searched below. Returns null when nothing matches.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName)
        where T : DependencyObject
        {
            if (parent == null) return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                T childType = child as T;
                if (childType == null)
                {
                    // recursively drill down the tree
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        #endregion
    }
}
