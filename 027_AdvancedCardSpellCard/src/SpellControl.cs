/*
 * Lets the user write pinyin by pen, turns each written word into pinyin candidates through the
 * shared handwriting engine, and lets them pick the Chinese characters for it. Pen events drive a
 * SaveUserDataThread, which is given SaveUserData; that method recognises the pad's strokes,
 * records or updates a SpellControlInkData in inkDatas, and refreshes three rows of buttons.
 * currentData is the word that the next writing or character choice applies to. When it is null,
 * the next writing makes a new word. When it is a word in ReselectSpellWord, the next writing
 * rewrites that word. Choose stores the pick in the record that matches the word's action and then
 * clears currentData.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using IMEHandWriting;
using Model;

namespace AdvancedCard.SpellCard
{
    /// <summary>
    /// 拼音卡片：笔写拼音，识别后选择汉字。Each pause of 1.2 s after the pen is lifted saves the
    /// strokes written since the last pause as one word, recognises them as pinyin and offers the
    /// characters of that pinyin. Clicking a written word reselects its characters; writing while
    /// it is selected rewrites it.
    /// </summary>
    public class SpellControl : UserControl
    {
        private readonly InkCanvas inkCanvas = new InkCanvas();
        private readonly WrapPanel wordPanel = new WrapPanel();
        private readonly WrapPanel spellPanel = new WrapPanel();
        private readonly WrapPanel charPanel = new WrapPanel();
        /// <summary>
        /// Every word written, in writing order; rewriting a word replaces its strokes in place
        /// instead of adding an entry.
        /// </summary>
        private readonly List<SpellControlInkData> inkDatas = new List<SpellControlInkData>();
        private readonly SaveUserDataThread saveThread;
        private SpellControlInkData currentData;

        public SpellControl()
        {
            var grid = new Grid();
            UIElement[] rows = { wordPanel, spellPanel, charPanel, inkCanvas };
            for (int i = 0; i < rows.Length; i++)
            {
                // Rows 0 to 2 (words, pinyin candidates, characters) size to their buttons; row 3,
                // the ink pad, takes all remaining height.
                grid.RowDefinitions.Add(new RowDefinition { Height = i < 3 ? GridLength.Auto : new GridLength(1, GridUnitType.Star) });
                Grid.SetRow(rows[i], i);
                grid.Children.Add(rows[i]);
            }
            this.Content = grid;

            saveThread = new SaveUserDataThread(this, SaveUserData) { mEventSender = this, mEventArgs = new RoutedEventArgs() };
            // Pen-down starts the watcher; each pen-up restarts its 1.2 s countdown.
            inkCanvas.PreviewMouseDown += (s, e) => saveThread.Start();
            inkCanvas.StrokeCollected += (s, e) => saveThread.EndWrite();
            this.Loaded += SpellControl_Loaded;
            this.Unloaded += (s, e) => saveThread.Stop();
        }

        private void SpellControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The engine is shared; it reads Aiwrite.dat from BinPath once.
                if (!IMEHandEngine.Instance.HasInitial)
                {
                    // The engine is sized to the pad as laid out at load; Recognize sets the
                    // writing area again to the pad's current size before each recognition.
                    IMEHandEngine.Instance.Initial((int)inkCanvas.ActualWidth, (int)inkCanvas.ActualHeight, DirectoryStructure.BinPath);
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and not rethrown, so the card still opens; the next Loaded
                // event checks HasInitial again.
                Logger.Log.Error("SpellControl 手写引擎初始化失败,Error[{0}].", ex.Message);
            }
        }

        /// <summary>
        /// Clears the strokes that SaveUserData has just saved, so the next word starts on an
        /// empty pad.
        /// </summary>
        public void ClearSaveUserTrackData()
        {
            inkCanvas.Strokes.Clear();
        }

        private void SaveUserData(object sender, RoutedEventArgs e)
        {
            // Cloned so that the saved word keeps its strokes after ClearSaveUserTrackData empties
            // the pad.
            StrokeCollection strokes = inkCanvas.Strokes.Clone();
            List<string> spells = Recognize(strokes);
            // The best candidate, or an empty string when the engine returns none; it is the
            // word's text until the user picks characters.
            string spell = spells.Count > 0 ? spells[0] : string.Empty;
            // Writing right after a word was clicked rewrites that word: its old text and strokes
            // go into the rewrite record, the first candidate becomes its provisional text, and
            // the entry keeps its place in inkDatas.
            if (currentData != null && currentData.CurrentAction == SpellControlAction.ReselectSpellWord)
            {
                currentData.CurrentAction = SpellControlAction.RewriteSpellWord;
                currentData.inkData_RewriteWord = new SpellControlInkData_RewriteWord
                {
                    oldSpell = WordText(currentData),
                    newSpell = spell,
                    oldSpellStrokes = currentData.CurrentStrokes,
                    newSpellStrokes = strokes,
                    waitingSelectSpells = spells
                };
                currentData.CurrentStrokes = strokes;
            }
            else
            {
                // Otherwise, including when the previous word still awaits a choice, the strokes
                // start a new word with a fresh ID, appended after the others.
                currentData = new SpellControlInkData
                {
                    ID = Guid.NewGuid().ToString(),
                    OriginalResult = spell,
                    OrginalStrokes = strokes,
                    CurrentStrokes = strokes,
                    CurrentAction = SpellControlAction.FirstRecognize
                };
                inkDatas.Add(currentData);
            }
            // Both branches keep the candidate list on the word, so a later click on it can show
            // the candidates again.
            currentData.waitingSelectSpells = spells;
            // The word row is rebuilt first so the new or rewritten text shows, then the pinyin
            // and character rows show this word's candidates.
            ShowWords();
            ShowSpells(currentData);
        }

        /// <summary>
        /// Pinyin candidates of the strokes, best first. Each stroke's points end with (-1,0).
        /// </summary>
        private List<string> Recognize(StrokeCollection strokes)
        {
            // Example: two strokes of 3 and 2 points give 7 points, namely the 3 points, a (-1,0)
            // marker, the 2 points and another marker; coordinates are truncated to whole pixels.
            var points = new List<System.Drawing.Point>();
            foreach (Stroke stroke in strokes)
            {
                foreach (StylusPoint p in stroke.StylusPoints)
                {
                    points.Add(new System.Drawing.Point((int)p.X, (int)p.Y));
                }
                points.Add(new System.Drawing.Point(-1, 0));
            }
            IMEHandEngine engine = IMEHandEngine.Instance;
            engine.SetWritingArea(RecognizeManner.Sent_Line, RecognizeLanguage.Chinese_PinYin, (int)inkCanvas.ActualWidth, (int)inkCanvas.ActualHeight);
            // The engine fills these line outputs by reference; only the returned candidate list
            // is used here.
            ushort[] startPoints = null, endPoints = null, lineCountEach = null;
            int lineCount = 0;
            return engine.RecognizeFromPoints(points, ref startPoints, ref endPoints, ref lineCount, ref lineCountEach, RecognizeHandlerType.RecognizeSingle);
        }

        private void ShowWords()
        {
            // Clicking a word makes it current and puts it in ReselectSpellWord with its text and
            // strokes saved, so a character choice or the next writing applies to it.
            Fill(wordPanel, inkDatas, WordText, data =>
            {
                currentData = data;
                data.CurrentAction = SpellControlAction.ReselectSpellWord;
                data.inkData_ReselectWord = new SpellControlInkData_ReselectWord
                {
                    oldSpell = WordText(data),
                    oldSpellStrokes = data.CurrentStrokes,
                    waitingSelectSpells = data.waitingSelectSpells
                };
                ShowSpells(data);
            });
        }

        private void ShowSpells(SpellControlInkData data)
        {
            // Each pinyin button shows the characters of that pinyin; the first candidate's
            // characters are shown at once, or the lookup of an empty string when there are no
            // candidates.
            Fill(spellPanel, data.waitingSelectSpells, s => s, ShowChars);
            ShowChars(data.waitingSelectSpells.Count > 0 ? data.waitingSelectSpells[0] : string.Empty);
        }

        private void ShowChars(string spell)
        {
            var words = new List<string>();
            // Lowercased before lookup; GetWords fills words, and one button is made for each
            // entry.
            Spell2Chinese.Instance().GetWords(spell.ToLower(), words);
            Fill(charPanel, words, s => s, Choose);
        }

        /// <summary>
        /// The chosen characters become the text of the current word; the next writing starts a
        /// new word.
        /// </summary>
        private void Choose(string chars)
        {
            // After a choice currentData is null, so further character clicks do nothing until a
            // word is written or clicked.
            if (currentData == null)
            {
                return;
            }
            // The choice goes into the record for the word's current action; FirstRecognize and
            // any other action set CurrentResult.
            switch (currentData.CurrentAction)
            {
                case SpellControlAction.ReselectSpellWord:
                    currentData.inkData_ReselectWord.newSpell = chars;
                    break;
                case SpellControlAction.RewriteSpellWord:
                    currentData.inkData_RewriteWord.newSpell = chars;
                    break;
                default:
                    currentData.CurrentResult = chars;
                    break;
            }
            currentData = null;
            ShowWords();
        }

        private static string WordText(SpellControlInkData data)
        {
            // The shown text follows the action. For example, a first-recognised word read as "ni"
            // shows "ni" until characters are chosen and then shows those characters. A reselected
            // word keeps its old text until a new pick is made. A rewritten word shows its new
            // pinyin, or the pick once one is made.
            switch (data.CurrentAction)
            {
                case SpellControlAction.ReselectSpellWord:
                    return data.inkData_ReselectWord.newSpell ?? data.inkData_ReselectWord.oldSpell;
                case SpellControlAction.RewriteSpellWord:
                    return data.inkData_RewriteWord.newSpell;
                default:
                    return data.CurrentResult ?? data.OriginalResult;
            }
        }

        private static void Fill<T>(Panel panel, IEnumerable<T> items, Func<T, string> text, Action<T> click)
        {
            // Clearing first lets each call replace the whole row; each button's handler captures
            // its own item, so a click passes that item to click.
            panel.Children.Clear();
            foreach (T item in items)
            {
                var button = new Button { Content = text(item), Margin = new Thickness(2), MinWidth = 32 };
                button.Click += (s, e) => click(item);
                panel.Children.Add(button);
            }
        }
    }
}
