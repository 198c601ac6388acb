/*
 * Defines the data passed through dictionary lookups and saves, and the interface for listing and
 * saving words. WordItem holds one word with its translations and example sentences. SentenceInfo
 * holds a text, a role and an audio value.
 */
using System.Collections.Generic;


namespace Dictionary
{
    #region SentenceInfo
    public class SentenceInfo
    {
        public string Text
        {
            get;
            set;
        }

        public string Role
        {
            get;
            set;
        }

        public string Audio
        {
            get;
            set;
        }
    }
    #endregion

    #region WordDefinition
    public class WordItem
    {
        /// <summary>
        /// Kept as text, but DictionarySof binds it as an Int32 and reads it back from the Id
        /// column.
        /// </summary>
        public string Id
        {
            get;
            set;
        }

        public string AudioId
        {
            get;
            set;
        }

        public string Word
        {
            get;
            set;
        }

        public string Picture
        {
            get;
            set;
        }

        public string Spell
        {
            get;
            set;
        }

        //词性，释义
        public List<WordTranslation> Translations { get; set; }

        //例句
        public List<ExampleSentence> ExampleSentences { get; set; }

        /// <summary>
        /// Written to the Word table's Flag as 1 for true or 0 for false; ListNewWords returns only
        /// words whose Flag is 1.
        /// </summary>
        public bool NewWord { get; set; }

        public string Remark1 { get; set; }
        public string Remark2 { get; set; }
    }

    public class WordTranslation
    {
        public WordTranslation(string grammar, string translation)
        {
            this.Grammar = grammar;
            this.Translation = translation;
        }

        public string Grammar { get; set; }
        public string Translation { get; set; }
    }
    #endregion

    public interface IDictionary
    {
        List<WordItem> ListWords(string keywords, bool match);
        List<WordItem> ListNewWords(string keywords, bool match);
        void SaveWord(WordItem wordItem);
    }
}
