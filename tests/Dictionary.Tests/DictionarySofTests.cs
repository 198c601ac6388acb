/*
 * Tests DictionarySof against one database opened by the static constructor and shared by every
 * test. The tests save words through SaveWord and read them back through the list queries, which
 * cover search by whole or partial word, new words only, and audio id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dictionary;
using DokanLib;
using Xunit;

namespace Dictionary.Tests
{
    public class DictionarySofTests
    {
        /// <summary>
        /// Shared by all tests, whose run order is not fixed, so each test saves words that no
        /// other test saves or searches for.
        /// </summary>
        private static readonly DictionarySof dictionary;

        // DictionarySof opens, once, the dictionary.db3 in (base dir's parent)/resources_base/dictionary.dat:
        // that package is made here holding an empty dictionary.db3, and removed once mounted.
        static DictionarySofTests()
        {
            string src = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(src);
            File.WriteAllBytes(Path.Combine(src, "dictionary.db3"), new byte[0]);
            // Resolves to a resources_base folder beside the test binaries' folder.
            string resources = Path.Combine(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName, "resources_base");
            Directory.CreateDirectory(resources);
            new DokanFile(Path.Combine(resources, "dictionary.dat"), src, true).Save();
            dictionary = new DictionarySof();
            // Both folders are deleted right after construction: the dictionary has already been
            // opened from the mounted package.
            Directory.Delete(resources, true);
            Directory.Delete(src, true);
        }

        /// <summary>
        /// Each translation becomes its own "n." WordTranslation, and every word gets the same two
        /// example sentences, the first containing the word.
        /// </summary>
        private static WordItem Word(int id, string word, bool newWord = false, string audio = "", params string[] translations)
        {
            return new WordItem
            {
                Id = id.ToString(), Word = word, Spell = word, AudioId = audio, Picture = "", NewWord = newWord, Remark1 = "", Remark2 = "",
                Translations = translations.Select(t => new WordTranslation("n.", t)).ToList(),
                ExampleSentences = new List<ExampleSentence> { new ExampleSentence("An " + word + ".", "x"), new ExampleSentence("Two.", "y") }
            };
        }

        [Fact]
        public void SaveWordAddsAWordAndThenUpdatesItByItsWord()
        {
            dictionary.SaveWord(Word(1, "apple", false, "", "苹果", "苹果树"));
            List<WordItem> found = dictionary.ListWords("apple", true);
            // The two translations come back as two found items with one translation each.
            Assert.Equal(new[] { "苹果", "苹果树" }, found.Select(w => w.Translations.Single().Translation));
            Assert.Equal(new[] { "An apple.", "Two." }, found[0].ExampleSentences.Select(s => s.Text));

            // The same word in another case with a new id. The test expects SaveWord to update the
            // stored entry matched by word, keeping Id "1" and leaving a single entry.
            WordItem changed = Word(2, "Apple", false, "", "苹果");
            changed.Spell = "ˈæpl";
            dictionary.SaveWord(changed);

            WordItem stored = dictionary.ListWords("apple", true).Single();
            Assert.Equal("ˈæpl", stored.Spell);
            Assert.Equal("1", stored.Id);
        }

        [Fact]
        public void DisposingAnotherInstanceLeavesTheSharedDatabaseOpen()
        {
            // Disposing a second instance must not close the database that the shared instance
            // uses.
            new DictionarySof().Dispose();
            dictionary.SaveWord(Word(40, "kite", false, "", "风筝"));
            Assert.Equal("kite", dictionary.ListWords("kite", true).Single().Word);
        }

        [Fact]
        public void ListNewWordsKeepsOnlyNewWordsOfTheSearch()
        {
            dictionary.SaveWord(Word(10, "newt", true, "", "蝾螈"));
            dictionary.SaveWord(Word(11, "newton", false, "", "牛顿"));

            // With false (a partial match), "NEWT" matches both newt and newton, whatever the
            // case.
            Assert.Equal(new[] { "newt", "newton" }, dictionary.ListWords("NEWT", false).Select(w => w.Word));
            Assert.Equal("newt", dictionary.ListNewWords("newt", false).Single().Word);
        }

        [Fact]
        public void ListWordsByAudioIdFindsTheWordOfThatAudio()
        {
            // The apostrophe in the audio id must survive storage and lookup.
            dictionary.SaveWord(Word(20, "bell", false, "a'20.mp3", "铃"));

            Assert.Equal("bell", dictionary.ListWordsByAudioId("a'20.mp3").Single().Word);
            Assert.Empty(dictionary.ListWordsByAudioId("a'21.mp3"));
        }

        [Fact]
        public void AWordIsFoundWholeOrInPartIgnoringCaseAndOnlyWithATranslation()
        {
            dictionary.SaveWord(Word(30, "O'Neil", false, "", "奥尼尔"));
            dictionary.SaveWord(Word(31, "ghost"));

            Assert.Equal("O'Neil", dictionary.ListWords("o'neil", true).Single().Word);
            // With true (a whole-word match), a prefix such as "o'nei" finds nothing.
            Assert.Empty(dictionary.ListWords("o'nei", true));
            Assert.Single(dictionary.ListWords("'NEI", false));
            // ghost was saved without translations, so no search returns it.
            Assert.Empty(dictionary.ListWords("ghost", true));
        }
    }
}
