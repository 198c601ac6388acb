/*
 * Holds the SQL text for the Word, WordTranslation and ExampleSentence tables and builds the word
 * search query. Templates with @ names are filled through bound parameters. The {0} templates and
 * the search keyword are spliced into the SQL text, so those values go through ReplaceQuotes
 * first.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Dictionary
{
    public class DictionarySql
    {
        /// <summary>
        /// The {0} is outside any quotes, so the caller must supply a complete SQL literal.
        /// </summary>
        public const string QUERY_WORD_BY_AUDIOID = @"SELECT w.*,t.[Grammar],t.[Translation],e.[Text],e.[Translation] AS SentTranslation
                FROM Word AS w, WordTranslation AS t, ExampleSentence AS e 
                WHERE t.[Id]=w.[Id] AND e.[Id]=w.[Id] AND w.Audio={0}";

        /// <summary>
        /// The {0} is placed inside quotes and compared with the lowercased stored word, so callers
        /// pass a value that is already lowercased and quote-escaped.
        /// </summary>
        public const string QUERY_WORD_EXIST = @"SELECT Id FROM Word WHERE LOWER(Word)='{0}'";

        public const string ADD_WORD = @"Insert Into Word (
                [Id],
                [Word],
                [Spell],
                [Image],
                [Audio],
                [Flag],
                [Remark1],
                [Remark2]
                ) 
              Values (
                @Id,
                @Word,
                @Spell,
                @Image,
                @Audio,
                @Flag,
                @Remark1,
                @Remark2)";

        public const string UPDATE_WORD = @"Update Word Set 
                [Word] = @Word,
                [Spell] = @Spell,
                [Image] = @Image,
                [Audio] = @Audio,
                [Flag] = @Flag,
                [Remark1] = @Remark1,
                [Remark2] = @Remark2
              Where [Id] = @Id";

        public const string ADD_WORD_TRANSLATION = @"Insert Into WordTranslation (
                [Id],
                [Grammar],
                [Translation],
                [Remark1],
                [Remark2]) 
              Values (
                @Id,
                @Grammar,
                @Translation,
                @Remark1,
                @Remark2)";

        public const string ADD_EXAMPLE_SENTENCE = @"Insert Into ExampleSentence (
                [Id],
                [Text],
                [Translation],
                [Remark1],
                [Remark2]) 
              Values (
                @Id,
                @Text,
                @Translation,
                @Remark1,
                @Remark2)";

        public const string DEL_WORD_TRANSLATION = "DELETE FROM WordTranslation WHERE Id={0}";

        public const string DEL_EXAMPLE_SENTENCE = "DELETE FROM ExampleSentence WHERE Id={0}";

        /// <summary>
        /// Adds the Flag = 1 filter when newWord is set, then either an exact or a substring match
        /// on the lowercased word. For example, keyword O'K with matchKeyword false appends AND
        /// LOWER(w.Word) LIKE '%o''k%'. An empty keyword with false gives LIKE '%%', which matches
        /// every word.
        /// </summary>
        public static string GetWordQueryString(string keyword, bool matchKeyword, bool newWord)
        {
            StringBuilder str = new StringBuilder(@"SELECT w.*,t.[Grammar],t.[Translation],e.[Text],e.[Translation] AS SentTranslation
                FROM Word AS w, WordTranslation AS t, ExampleSentence AS e 
                WHERE t.[Id]=w.[Id] AND e.[Id]=w.[Id]");
            if (newWord)
            {
                str.Append(" AND w.Flag = 1");
            }
            if (matchKeyword)
            {
                str.Append(" AND LOWER(w.Word) = '");
                str.Append(ReplaceQuotes(keyword.ToLower()));
                str.Append("'");
            }
            else
            {
                str.Append(" AND LOWER(w.Word) LIKE '%");
                str.Append(ReplaceQuotes(keyword.ToLower()));
                str.Append("%'");
            }
            str.Append(" ORDER BY w.Id");

            return str.ToString();
        }

        /// <summary>
        /// Doubles each single quote, which is how SQL writes a quote inside a string literal. Null
        /// input throws.
        /// </summary>
        public static string ReplaceQuotes(string s)
        {
            return s.Replace("'", "''");
        }
    }
}
