/*
 * Binds the card's routed commands to the evaluation logic and supplies the helpers that build
 * engine input (CSSML for TTS, the recording paper) and turn results into a score. It also handles
 * persistence, keyboard shortcuts and messages from other cards. Every command's CanExecute reads
 * State, which is why StateChanged re-queries them; the Execute handlers mostly toggle between a
 * playing state and its normal state and start the playback chain. Save writes an XML description
 * that LoadFromXml reads back into Init, and F1, F2, F3 and F6 reuse the buttons' checks,
 * preferring the whole-list action over the single-word one.
 */
namespace AdvancedCard.CnWordEval
{
    using MelroFen.EngineService.Interface;
    using MelroFen.EngineService.Model;
    using static MelroFen.Common.LogUtil;
    using Evaluater;
    using Microsoft.Win32;
    using ComponentBox;
    using Model;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Xml;
    using System.Xml.Linq;
    using System.IO;
    using CALLANIX.Model;

    public partial class CnWordEvalCard : UserControl, IResourceControl, IDisposable, IPluginCard, INotifyPropertyChanged
    {
        /// <summary>
        /// Gives each routed command its execute and CanExecute handlers; Init calls this on every
        /// initialisation.
        /// </summary>
        public void BindCommands()
        {
            this.CommandBindings.Add(new CommandBinding(AllWordsRecord, this.AllWordsRecordExecute, this.AllWordsRecordEnable));
            this.CommandBindings.Add(new CommandBinding(AllWordsStdRead, this.AllWordsStdReadExecute, this.AllWordsStdReadEnable));
            this.CommandBindings.Add(new CommandBinding(StopRecord, this.StopRecordExecute, this.StopRecordEnable));
            this.CommandBindings.Add(new CommandBinding(AllWordsMyRead, this.AllWordsMyReadExecute, this.AllWordsMyReadEnable));
            this.CommandBindings.Add(new CommandBinding(AllWordsCompareRead, this.AllWordsCompareReadExecute, this.AllWordsCompareReadEnable));
            this.CommandBindings.Add(new CommandBinding(CloseWordComparer, this.CloseWordComparerExecute, this.CloseWordComparerEnable));
            this.CommandBindings.Add(new CommandBinding(SingleWordRecord, this.SingleWordRecordExecute, this.SingleWordRecordEnable));
            this.CommandBindings.Add(new CommandBinding(SingleWordStdRead, this.SingleWordStdReadExecute, this.SingleWordStdReadEnable));
            this.CommandBindings.Add(new CommandBinding(SingleWordMyRead, this.SingleWordMyReadExecute, this.SingleWordMyReadEnable));
            this.CommandBindings.Add(new CommandBinding(SingleWordCompareRead, this.SingleWordCompareReadExecute, this.SingleWordCompareReadEnable));
            this.CommandBindings.Add(new CommandBinding(NextWord, NextWordExecute, NextWordEnable));
            this.CommandBindings.Add(new CommandBinding(PreviewWord, PreviewWordExecute, PreviewWordEnable));
        }
        #region Dynamic Command
        #region AllWordsRecord
        /// <summary>
        /// Starts a whole-list recording; enabled only with words present and in AllWordsNormal.
        /// </summary>
        public static RoutedCommand AllWordsRecord = new RoutedCommand();
        private void AllWordsRecordExecute(object sender, ExecutedRoutedEventArgs e)
        {
            StartRecord(RecordMode.RecordAllWords);
        }
        private void AllWordsRecordEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanAllWordsRecord();
        }
        #endregion

        #region AllWordsStdRead
        public static RoutedCommand AllWordsStdRead = new RoutedCommand();
        private void AllWordsStdReadExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Pressing again while playing stops and clears the selection with WordIndex -1.
            if (this.State == CardState.AllStdReadVoicePlaying)
            {
                this.AudioPlayer.Close();
                this.WordIndex = -1;
                this.State = CardState.AllWordsNormal;
            }
            else
            {
                // State is set before playing so the play-ended handler continues with the next
                // word.
                this.State = CardState.AllStdReadVoicePlaying;
                this.PlayStdVoice(0);
            }
        }
        private void AllWordsStdReadEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanAllWordsStdRead();
        }
        #endregion

        #region StopRecord
        public static RoutedCommand StopRecord = new RoutedCommand();
        private void StopRecordExecute(object sender, ExecutedRoutedEventArgs e)
        {
            this.StopRecording();
        }
        /// <summary>
        /// Always enabled; StopRecording itself decides the new state.
        /// </summary>
        private void StopRecordEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanStopRecordEnable();
        }
        #endregion
        #region AllWordsCompareRead
        public static RoutedCommand AllWordsCompareRead = new RoutedCommand();

        private void AllWordsCompareReadExecute(object sender, ExecutedRoutedEventArgs e)
        {
            this.WordCompare.Visibility = System.Windows.Visibility.Visible;
            // A word button passes itself as parameter, and its DataContext WordInfo picks the
            // word, played without auto-play; with no parameter the run starts at the first word
            // with auto-play.
            if (e.Parameter != null)
            {
                WordInfo wordInfo = (WordInfo)((Button)e.Parameter).DataContext;
                int wordIndex = wordInfo.Index;
                this.CompareWord(wordIndex, false);
            }
            else
            {
                this.CompareWord(0, true);
            }
        }

        private void AllWordsCompareReadEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanAllWordsCompareRead();
        }
        #endregion

        #region AllWordsScoreShow
        public static RoutedCommand AllWordsScoreShow = new RoutedCommand();
        #endregion

        #region CloseWordComparer
        public static RoutedCommand CloseWordComparer = new RoutedCommand();
        private void CloseWordComparerExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Leaves the comparer; enabled only in SingleWordNormal, so it cannot interrupt
            // playback or recording.
            this.WordCompare.Visibility = System.Windows.Visibility.Hidden;
            this.State = CardState.AllWordsNormal;
        }

        private void CloseWordComparerEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CardState.SingleWordNormal == this.State;
        }
        #endregion

        #region SingleWordCompareRead
        public static RoutedCommand SingleWordCompareRead = new RoutedCommand();

        private void SingleWordCompareReadExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // While comparing, the same command stops; otherwise it starts a comparison.
            if (this.State == CardState.SingleWordComparePlaying)
            {
                this.AudioPlayer.Close();
                this.State = CardState.SingleWordNormal;
            }
            else
            {
                bool isAutoPlay = false;
                if (this.WordCompare.ChkAutoPlay.IsChecked == true)
                    isAutoPlay = this.WordCompare.ChkAutoPlay.IsChecked.Value;
                int wordIndex = 0;

                // Keyboard calls pass a null e. A word button forces auto-play off; without one,
                // the current word or else the first word is used.
                if (e != null && e.Parameter != null)
                {
                    WordInfo wordInfo = (WordInfo)((Button)e.Parameter).DataContext;
                    wordIndex = wordInfo.Index;
                    isAutoPlay = false;
                }
                else if (this.CurrentCmpWord != null)
                {
                    wordIndex = this.CurrentCmpWord.Index;
                }

                this.CompareWord(wordIndex, isAutoPlay);
            }
        }

        private void SingleWordCompareReadEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanSingleWordCompareRead();
        }

        private bool CanSingleWordCompareRead()
        {
            // In AllWordsNormal comparison can always start, which lets F3 fall back here when no
            // whole-list recording exists.
            if (this.State == CardState.AllWordsNormal || this.State == CardState.SingleWordComparePlaying)
                return true;

            // In SingleWordNormal this reads CurrentCmpWord, which CompareWord has set.
            return this.State == CardState.SingleWordNormal && this.CurrentCmpWord.IsEvaluated;
        }
        #endregion

        #region SingleRecord
        public static RoutedCommand SingleWordRecord = new RoutedCommand();
        private void SingleWordRecordExecute(object sender, ExecutedRoutedEventArgs e)
        {
            this.StartRecord(RecordMode.RecordSingleWord);
        }

        private void SingleWordRecordEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = State == CardState.SingleWordNormal;
        }
        #endregion

        #region SingleWordStdRead
        public static RoutedCommand SingleWordStdRead = new RoutedCommand();

        private void SingleWordStdReadExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.State == CardState.SingleStdReadVoicePlaying)
            {
                AudioPlayer.Close();
                this.State = CardState.SingleWordNormal;
            }
            else
            {
                this.State = CardState.SingleStdReadVoicePlaying;
                // Plays the comparer's current word; CurrentCmpWord must be set, which CompareWord
                // does.
                this.PlayStdVoice(CurrentCmpWord.Index);
            }
        }

        private void SingleWordStdReadEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanSingleWordStdRead();
        }
        #endregion

        #region AllWordsMyRead
        public static RoutedCommand AllWordsMyRead = new RoutedCommand();
        private void AllWordsMyReadExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.State == CardState.AllMyReadVoicePlaying)
            {
                this.AudioPlayer.Close();
                this.WordIndex = -1;
                this.State = CardState.AllWordsNormal;

            }
            else
            {
                // Always starts at the first word; unevaluated words end the run through
                // PlayUserVoice.
                this.State = CardState.AllMyReadVoicePlaying;
                this.WordIndex = 0;
                this.PlayUserVoice(this.WordIndex);
            }
        }

        private void AllWordsMyReadEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanAllWordsMyRead();
        }
        #endregion

        #region SingleWordMyRead
        public static RoutedCommand SingleWordMyRead = new RoutedCommand();
        private void SingleWordMyReadExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggle for the comparer's current word; CurrentCmpWord must be set.
            if (this.State == CardState.SingleMyReadVoicePlaying)
            {
                this.AudioPlayer.Close();
                this.State = CardState.SingleWordNormal;
            }
            else
            {
                this.State = CardState.SingleMyReadVoicePlaying;
                this.PlayUserVoice(this.CurrentCmpWord.Index);
            }
        }

        private void SingleWordMyReadEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanSingleWordMyRead();
        }

        private bool CanSingleWordMyRead()
        {
            // In SingleWordNormal only an evaluated word has audio; while playing it stays enabled
            // so the same command can stop.
            if (State == CardState.SingleWordNormal)
                return CurrentCmpWord.IsEvaluated;

            return State == CardState.SingleMyReadVoicePlaying;
        }
        #endregion

        #region NextWord
        public static RoutedCommand NextWord = new RoutedCommand();
        private void NextWordExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Moves the selection and the comparer word together; NextWordEnable keeps the index
            // inside Words whenever a word is current.
            this.WordIndex += 1;
            this.CurrentCmpWord = Words[WordIndex];
        }

        private void NextWordEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no current word the command is enabled.
            if (CurrentCmpWord == null)
            {
                e.CanExecute = true;
            }
            else
                e.CanExecute = CurrentCmpWord.Index < Words.Count - 1;
        }
        #endregion

        #region PreviewWord
        public static RoutedCommand PreviewWord = new RoutedCommand();
        private void PreviewWordExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Steps back one word; disabled on the first word or when no word is current.
            this.WordIndex -= 1;
            this.CurrentCmpWord = Words[WordIndex];
        }

        private void PreviewWordEnable(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CurrentCmpWord == null)
            {
                e.CanExecute = false;
            }
            else
                e.CanExecute = CurrentCmpWord.Index > 0;
        }
        #endregion

        #endregion

        #region Private Method
        /// <summary>
        /// Longest phrase kept whole in word mode; longer phrases are re-split into chunks of this
        /// size.
        /// </summary>
        private const int MAX_PHRASE_LEN = 9;
        /// <summary>
        /// Prefix of every user recording file, including the whole-list cneval_user_all_ file; it
        /// is used to recognise user audio when comparison playback ends.
        /// </summary>
        private const string USER_WORD_PREFIX = "cneval_user_";
        private string GenerateSentenceCSSML(string text)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(@"<?xml version=""1.0"" encoding=""gb2312""?><speak>");

            // Punctuation and whitespace become spaces, so 你好，朋友们 yields the tokens 你好 and 朋友们.
            List<String> words = splitRegex.Replace(text, " ").Split(' ').ToList();
            foreach (string t in words)
            {
                string word = t.Trim();
                if (!string.IsNullOrEmpty(word))
                {
                    // Tokens under 5 characters are wrapped in a word element; longer ones are
                    // appended as bare text.
                    if (word.Length < 5)
                        builder.Append(string.Format("<word>{0}</word>", word));
                    else
                        builder.Append(word);
                }
            }

            return builder.Append("</speak>").ToString();
        }

        private bool IsCSSMLText(string txt)
        {
            // Text that matches an xml-header-then-</speak> pattern counts as CSSML already and is
            // passed through unchanged.
            return Regex.IsMatch(txt, @"<?xml .+?>.+?</speak>", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        }

        private IList<TTSPhrase> GenerateTTSSentences(string value, Model.CnEvalMode evalMode)
        {
            List<TTSPhrase> phrases = new List<TTSPhrase>();
            // Without TTS an empty list is returned, which SetWords treats as no content.
            if (!engineMgr.IsReady(EngineType.TTS))
            {
                return phrases;
            }

            SynthParams param = new SynthParams();
            // Phrase segmentation comes from a full synthesis into tts.wav in the card folder;
            // only the returned phrase structure is used here.
            param.AudioPath = CombinePath(@"tts.wav");
            param.Speecher = VoiceSpeecher.SpeakerXiaoYu;

            if (IsCSSMLText(value))
                param.SynthText = value;
            else
                param.SynthText = GenerateSentenceCSSML(value);


            //CSSML
            param.WordsType = 2;
            param.UseCSSML = true;
            TTSSentences sentences = engineMgr.TTSSvc.SynthText(param);
            foreach (TTSSentence sentence in sentences.Sentences)
            {
                foreach (TTSPhrase phrase in sentence.Phrases)
                {
                    // Phrases without pinyin are dropped.
                    if (!String.IsNullOrEmpty(phrase.PY) && phrase.PY.Length > 0)
                    {
                        if (evalMode == CnEvalMode.Syllable)
                        {
                            phrase.PY = PinYinUtil.TiddyTone(phrase.PY);
                            MatchCollection matches = pyregex.Matches(phrase.PY);

                            // Syllable mode splits a multi-syllable phrase at its tone digits:
                            // with PY ni3hao3 and PT 你好, digits at 2 and 6 give ni3 (0..2) and
                            // hao3 (3..6), each paired with the character at the same position.
                            if (matches.Count > 1)
                            {
                                int startPos = 0;
                                for (int j = 0; j < matches.Count; ++j)
                                {
                                    int toneDigitIndex = matches[j].Index;
                                    TTSPhrase syllable = new TTSPhrase();
                                    syllable.PT = phrase.PT[j].ToString().Trim();
                                    syllable.PY = phrase.PY.Substring(startPos, (toneDigitIndex + 1) - startPos);
                                    startPos = toneDigitIndex + 1;
                                    phrases.Add(syllable);
                                }
                            }
                            else
                                phrases.Add(phrase);
                        }
                        else
                        {
                            // Word mode keeps phrases of up to 9 characters; a 12-character phrase
                            // is re-run as its first 9 and last 3 characters, each wrapped by
                            // GenerateSentenceCSSML.
                            if (phrase.PT.Length <= MAX_PHRASE_LEN)
                                phrases.Add(phrase);
                            else
                            {
                                phrases.AddRange(GenerateTTSSentences(phrase.PT.Substring(0, MAX_PHRASE_LEN), evalMode));
                                phrases.AddRange(GenerateTTSSentences(phrase.PT.Substring(MAX_PHRASE_LEN), evalMode));
                            }
                        }
                    }
                }
            }
            return phrases;
        }

        private string SplitPinyin(string py)
        {
            // Re-joins the split form with '|'; if there is only one piece, the original pinyin is
            // returned unchanged.
            IList<string> subpys = PinYinUtil.ConvertToSplitPy(py).Split(',');
            if (subpys.Count > 1)
                return subpys.Aggregate((a, b) => a + "|" + b);
            else
                return py;
        }

        private String CombinePath(String fileName)
        {
            // Every card file lives in CnWordEvalCard under the user data path, and the folder is
            // created on first use.
            string cardPath = System.IO.Path.Combine(DirectoryStructure.UserDataPath, "CnWordEvalCard");
            if (!System.IO.Directory.Exists(cardPath))
                System.IO.Directory.CreateDirectory(cardPath);
            return System.IO.Path.Combine(cardPath, fileName);
        }

        private byte[] GeneratePaper(System.Collections.ObjectModel.Collection<WordInfo> words)
        {
            StringBuilder builder = new StringBuilder();
            //添加paper的head
            builder.AppendLine("<customizer: interphonic>");
            // Appending a CR-LF string with AppendLine leaves empty lines between the header and
            // the content.
            builder.AppendLine("\r\n");

            //添加paper内容
            String txt = words.Select(w => w.Txt).Aggregate((a, b) => a + "|" + b);
            string py = string.Empty;
            foreach (WordInfo word in words)
            {
                py = py + "|" + SplitPinyin(word.Pinyin);
            }

            // The text and pinyin lines list the words in the same order, separated by '|', e.g.
            // 你|好 and ni3|hao3.
            builder.AppendLine(txt);
            builder.AppendLine(py.TrimStart('|'));

            return Encoding.UTF8.GetBytes(builder.ToString());
        }

        private byte[] GeneratePaper(WordInfo word)
        {
            System.Collections.ObjectModel.Collection<WordInfo> words = new System.Collections.ObjectModel.Collection<WordInfo>();
            words.Add(word);
            return GeneratePaper(words);
        }

        private int ComputeTotalScore(EvaluatingResult value)
        {
            double total = 0;
            int phoneCount = 0;
            foreach (SentenceEvalResult sentenceResult in value.Sentences)
            {

                foreach (WordEvalResult wordResult in sentenceResult.DV)
                {

                    foreach (WordEvalResult phnEvalResult in wordResult.DV)
                    {
                        // EC must be a decimal integer; int.Parse throws otherwise.
                        int errCode = int.Parse(phnEvalResult.EC);
                        total += GetScoreByErrcode(errCode);
                        phoneCount++;
                    }
                }
            }
            if (phoneCount > 0)
            {
                // Each phone scores 0–3, so total / (3 × phones) is the share of the maximum; e.g.
                // error codes 0, 1 and 3 score 3+2+1 = 6 of 9, i.e. 66.67, truncated to 66. With
                // no phones the total stays 0.
                total = (total / (3 * phoneCount)) * 100.0;
            }
            // A perfect 100 is capped at 98.
            if (total > 98)
                total = 98;
            return (int)total;
        }

        private int ComputeTotalScore(IList<WordInfo> words)
        {
            double total = 0;
            int phoneCount = 0;
            foreach (WordInfo wordInfo in words)
            {
                // Same formula as above, applied to the results stored on each word.
                foreach (WordEvalResult phnEvalResult in wordInfo.EvalResult.DV)
                {
                    int errCode = int.Parse(phnEvalResult.EC);
                    total += GetScoreByErrcode(errCode);
                    phoneCount++;
                }
            }
            if (phoneCount > 0)
            {
                total = (total / (3 * phoneCount)) * 100.0;
            }
            if (total > 98)
                total = 98;
            return (int)total;
        }

        private int GetScoreByErrcode(int value)
        {
            // Starts at 3 and loses one point per set bit among 1, 2 and 4; e.g. 5 gives 1, 7
            // gives 0, and 8 keeps 3 because higher bits are ignored.
            int iScore = 3;
            if ((value & 1) != 0)
            {
                iScore--;
            }

            if ((value & 2) != 0)
            {
                iScore--;
            }
            if ((value & 4) != 0)
            {
                iScore--;
            }

            return iScore;
        }

        private string GetRndWavFileName()
        {
            return GetRndWavFileName(string.Empty);
        }

        private string GetRndWavFileName(string prefix)
        {
            return prefix + GetCurTimeStr() + ".wav";
        }

        private string GetCurTimeStr()
        {
            // 17 digits down to milliseconds, used both as evaluation id and in file names.
            return DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }

        private string GenerateCSSML(string txt, string py)
        {
            // Pins the pronunciation of one word to the given pinyin through a phoneme element.
            string css = @"<?xml version=""1.0"" encoding=""gb2312""?><speak><phoneme py=""{0}"">{1}</phoneme></speak>";
            return string.Format(css, py, txt);
        }

        private string Hash(string toHash)
        {
            // Returns the MD5 as 32 lowercase hex characters, usable as a file-name key.
            var md5 = new MD5CryptoServiceProvider();
            var bytes = ASCIIEncoding.UTF7.GetBytes(toHash);
            bytes = md5.ComputeHash(bytes);

            var builder = new StringBuilder();
            foreach (var b in bytes)
            {
                builder.AppendFormat("{0:x2}", b);
            }
            return builder.ToString();
        }

        private string GetSingleWordStdWavPath(string txt)
        {
            // Cached standard audio is named cneval_std_ plus the hash, a prefix different from
            // USER_WORD_PREFIX.
            string fileName = "cneval_std_" + Hash(txt);
            string path =
                CombinePath(fileName + ".wav");
            return path;
        }
        #endregion Private Method

        #region CardState

        private bool CanAllWordsRecord()
        {
            return this.Words.Count > 0 && this.State == CardState.AllWordsNormal;
        }

        private bool CanAllWordsStdRead()
        {
            return (this.State == CardState.AllWordsNormal ||
                State == CardState.AllStdReadVoicePlaying) && this.Words.Count > 0;
        }

        /// <summary>
        /// Always true; StopRecording leaves the state alone when the engine is not ready.
        /// </summary>
        private bool CanStopRecordEnable()
        {
            return true;
        }

        private bool CanAllWordsCompareRead()
        {
            // Compare and my-read need the whole-list recording on disk; the name changes with
            // every StartRecord, so they stay disabled until the new file exists.
            return this.State == CardState.AllWordsNormal && File.Exists(allWordsRecFile);
        }

        private bool CanSingleWordStdRead()
        {
            return this.State == CardState.SingleWordNormal || this.State == CardState.SingleStdReadVoicePlaying;
        }

        private bool CanAllWordsMyRead()
        {
            // Also enabled while playing, so the same command can stop.
            return (this.State == CardState.AllWordsNormal ||
                this.State == CardState.AllMyReadVoicePlaying) && File.Exists(allWordsRecFile);
        }
        #endregion CardState

        #region Svc event process

        /// <summary>
        /// Raised by SendUserTrackData after a result.
        /// </summary>
        public event EventHandler<UserTrackArgs> UserTraking;
        #endregion Svc event process

        #region IResourceControl迕侉内
        /// <summary>
        /// Reported as the module name in user-tracking data.
        /// </summary>
        public AdvancedCardType CardType
        {
            get
            {
                return AdvancedCardType.CnWordEvalCard;
            }
        }

        public void SetParam(Dictionary<String, object> values)
        {
            // Needs the keys engine, content, mode and display_score with matching types, or the
            // call is ignored; with four or more keys, a missing one makes the dictionary indexer
            // throw KeyNotFoundException.
            if (values.Keys.Count >= 4)
            {
                if (values["engine"] is IEngineServiceManager &&
                    values["content"] is string
                    && values["mode"] is CnEvalMode
                    && values["display_score"] is bool)
                {
                    this.Init((IEngineServiceManager)values["engine"],
                        (string)values["content"],
                        (CnEvalMode)values["mode"],
                        (bool)values["display_score"]);
                }
            }
        }

        public string Serialize()
        {
            return string.Empty;
        }

        public string Save(string path)
        {
            try
            {
                string id = string.Empty;
                // Reusing SaveID makes repeated saves overwrite the same folder; a newly made GUID
                // is not stored back into SaveID.
                if (string.IsNullOrEmpty(this.SaveID))
                {
                    id = Guid.NewGuid().ToString();
                }
                else
                {
                    id = this.SaveID;
                }

                //save evalcard description xml file.
                this.CreateCardXml(id, path, this.Words, this.evalMode);
                return id;
            }
            catch (Exception e)
            {
                MelroFen.Common.LogUtil.Log.Error("WordEvalCard::Save, Exception:", e);
                // Any failure is logged and reported as an empty id.
                return string.Empty;
            }
        }

        public void LoadFromXml(string evalCardXml)
        {

        }
        #endregion IResourceControl迕侉内

        #region 侽孨滏
        /// <summary>
        /// 从xml控制文件中恢复评测
        /// </summary>
        /// <param name="evalCardXml"></param>
        public void LoadFromXml(IEngineServiceManager svr, string evalCardXml, bool displayScore)
        {
            // A missing file throws before the try, so only that error reaches the caller; parse
            // and format errors are logged and leave the card uninitialised.
            if (!File.Exists(evalCardXml))
            {
                throw new FileNotFoundException("描述文件不存在", evalCardXml);
            }

            try
            {
                XDocument evalCardXDoc;
                // DTD processing is prohibited and no resolver is set, so a document with a
                // DOCTYPE fails to load and ends in the catch.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(evalCardXml, settings))
                {
                    evalCardXDoc = XDocument.Load(reader);
                }
                string words = evalCardXDoc.Element("CnWordEvalCard").Element("Words").Value;
                XElement cssmlEle = evalCardXDoc.Element("CnWordEvalCard").Element("CSSMLWords");
                // A present, non-blank CSSMLWords takes precedence over Words; plain text is
                // converted, so Init always receives CSSML.
                if (cssmlEle != null && !string.IsNullOrWhiteSpace(cssmlEle.Value))
                    words = cssmlEle.Value;

                if (!IsCSSMLText(words))
                    words = GenerateSentenceCSSML(words);

                string modeString = evalCardXDoc.Element("CnWordEvalCard").Element("EvalMode").Value;
                CnEvalMode evalMode = (CnEvalMode)Enum.Parse(typeof(CnEvalMode), modeString);
                Init(svr, words, evalMode, displayScore);

            }
            catch (Exception e)
            {
                MelroFen.Common.LogUtil.Log.Error("CnWordEvalCard::LoadEvalCardFromXml, Exception:", e);
            }
        }
        #endregion

        #region Property

        /// <summary>
        /// Setters ignore the value; the size follows the control's own Width and measured height.
        /// </summary>
        public double InnerWidth
        {
            get { return this.Width; }
            set { }
        }

        public double InnerHeight
        {
            get
            {
                // The height is measured against the card's Width and MaxHeight through
                // MeasureOverride.
                Size size = new Size(this.Width, this.MaxHeight);
                return this.MeasureOverride(size).Height;
            }
            set { }
        }

        public string SaveID { get; set; }
        #endregion

        public void DoPreviewKeyDownHandler(KeyEventArgs e)
        {
            if (e.Key == Key.F6)//录音,只能F6,这是作业订正快捷键
            {
                // F6 steps through record and stop for whichever list is active; the key is marked
                // handled even when no branch applies.
                if (this.State == CardState.AllWordsNormal && this.CanAllWordsRecord())
                {
                    this.StartRecord(RecordMode.RecordAllWords);
                    e.Handled = true;
                }
                else if (this.State == CardState.AllWordsRecording)
                {
                    this.StopRecording();
                    e.Handled = true;
                }
                else if (this.State == CardState.SingleWordNormal)
                {
                    this.StartRecord(RecordMode.RecordSingleWord);
                    e.Handled = true;
                }
                else if (this.State == CardState.SingleWordRecording)
                {
                    this.StopRecording();
                    e.Handled = true;
                }

                e.Handled = true;
            }
            else if (e.Key == Key.F1)//标准朗读
            {
                // F1, F2 and F3 try the whole-list action first and fall back to the single-word
                // one.
                if (this.CanAllWordsStdRead())
                {
                    this.AllWordsStdReadExecute(null, null);
                    e.Handled = true;
                }
                else if (this.CanSingleWordStdRead())
                {
                    this.SingleWordStdReadExecute(null, null);
                    e.Handled = true;
                }

                e.Handled = true;
            }
            else if (e.Key == Key.F2)//我的朗读
            {
                if (this.CanAllWordsMyRead())
                {
                    this.AllWordsMyReadExecute(null, null);
                    e.Handled = true;
                }
                else if (this.CanSingleWordMyRead())
                {

                    this.SingleWordMyReadExecute(null, null);
                    e.Handled = true;
                }

                e.Handled = true;
            }
            else if (e.Key == Key.F3)//对比朗读
            {
                // Whole-list comparison starts at the first word with auto-play, like the toolbar
                // command without a parameter.
                if (this.CanAllWordsCompareRead())
                {
                    this.CompareWord(0, true);
                    e.Handled = true;
                }
                else if (this.CanSingleWordCompareRead())
                {
                    this.SingleWordCompareReadExecute(null, null);
                    e.Handled = true;
                }

                e.Handled = true;
            }
        }

        public object OnMessageReceived(object sender, string key, object value)
        {
            // Skips messages this card sent itself, so its own StartRecord broadcast does
            // not stop its own recording.
            if (sender == this)
                return 0;

            // Key names are parsed case-insensitively; a key that is not a MessageKeyType name
            // makes Enum.Parse throw.
            MessageKeyType type = (MessageKeyType)Enum.Parse(typeof(MessageKeyType), key, true);
            switch (type)
            {
                // Another card starting to record, or a request to stop card operations, ends this
                // card's playback or recording.
                case MessageKeyType.StartRecord:
                case MessageKeyType.StopCardOperation:
                    ResetCardState();
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Raised by RecordingNotify to tell other cards that a recording is starting.
        /// </summary>
        public event MessageNotifyHandler MessageNofiying;

         public void Dispose()
        {
            
        }

        #region CardState migration

        private void RecordingNotify()
        {
            // Broadcasts StartRecord with this card as sender, which this card's own
            // OnMessageReceived ignores.
            if (this.MessageNofiying != null)
                this.MessageNofiying(this, MessageKeyType.StartRecord.ToString(), 0);
        }

        //卡片退出，进行相关操作
        private void ResetCardState()
        {
            try
            {
                // Normal states need nothing; comparison playback is stopped like my-read
                // playback, and each branch ends in a normal state.
                if (this.State == CardState.AllWordsNormal || this.State == CardState.SingleWordNormal)
                    return;
                if (this.State == CardState.AllStdReadVoicePlaying || State == CardState.SingleStdReadVoicePlaying)
                    this.StopStdRead();
                else if (this.State == CardState.AllMyReadVoicePlaying || State == CardState.SingleMyReadVoicePlaying
                    || State == CardState.SingleWordComparePlaying)
                    this.StopMyRead();
                else if (this.State == CardState.AllWordsRecording || State == CardState.SingleWordRecording)
                    this.StopRecording();
            }
            catch (Exception ex)
            {
                // Exceptions are only written to the console.
                Console.WriteLine("CnWordEvalCard::ResetCardState, Exception:\\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Writes savePath\id\id.xml with EvalId, CSSMLWords (the content last passed to SetWords),
        /// Words (the word texts run together, in one Word, which the host's CardReader reads) and
        /// EvalMode by name. LoadFromXml reads the last three.
        /// </summary>
        private void CreateCardXml(string id, string savePath, IEnumerable<WordInfo> words, Model.CnEvalMode evalMode)
        {
            // Each save gets its own folder named after the id, holding id.xml.
            savePath = System.IO.Path.Combine(savePath, id);
            string xmlFile = System.IO.Path.Combine(savePath, id + ".xml");

            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            XDocument evalCardXDoc = new XDocument();

            XElement cnWordEvalCardEle = new XElement("CnWordEvalCard");
            evalCardXDoc.Add(cnWordEvalCardEle);

            XElement idEle = new XElement("EvalId", id);
            XElement cssmlEle = new XElement("CSSMLWords", plainWords);
            StringBuilder wordsBuilder = new StringBuilder();
            foreach (WordInfo word in this.Words)
            {
                wordsBuilder.Append(word.Txt);
            }
            // A single one-character word is written twice, e.g. 好 becomes 好好; every other list is
            // written once, in order.
            if (Words.Count == 1 && Words[0].Txt.Length == 1)
            {
                wordsBuilder.Append(Words[0].Txt);
            }

            XElement wordsEle = new XElement("Words", new XElement("Word", wordsBuilder.ToString()));
            cnWordEvalCardEle.Add(idEle, cssmlEle, wordsEle);

            XElement modeEle = new XElement("EvalMode", evalMode);
            cnWordEvalCardEle.Add(modeEle);

            evalCardXDoc.Save(xmlFile);
        }
        #endregion CardState migration

    }
}
