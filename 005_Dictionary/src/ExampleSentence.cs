/*
 * Holds one example sentence and its translation; DictionarySof stores several of them joined with
 * backslashes.
 */
using System.Collections.Generic;

namespace Dictionary
{
    public class ExampleSentence
    {
        public ExampleSentence(string text, string translation)
        {
            this.Text = text;
            this.Translation = translation;
        }

        public string Text { get; set; }

        public string Translation { get; set; }
    }
}
