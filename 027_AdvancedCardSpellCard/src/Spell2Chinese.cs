/*
 * Turns a pinyin key into its stored string of Chinese words, or into a list of them. A single
 * lazily built instance loads a bracketed key-to-words table from a data file on first use. Both
 * lookups read that sorted list, and the list overload builds on the string one.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using Model;

namespace AdvancedCard.SpellCard
{
    /// <summary>
    /// make a string of pinyin into the corresponding chinese words.
    /// </summary>
    public class Spell2Chinese
    {
        /// <summary>
        /// Created and loaded by the first Instance call and reused after that.
        /// </summary>
        private static Spell2Chinese sSpell2Chinese = null;
        private SortedList mList = new SortedList();

        private Spell2Chinese()
        {
        }

        public static Spell2Chinese Instance()
        {
            if (null == sSpell2Chinese)
            {
                sSpell2Chinese = new Spell2Chinese();
                sSpell2Chinese.LoadData();
            }

            return sSpell2Chinese;
        }

        private void LoadData()
        {
            string filePath = DirectoryStructure.BinPath + "\\tts_py2hz.dat";
            
            try
            {
                StreamReader sr = new StreamReader(filePath, Encoding.Default);

                string line;
                while (-1 != sr.Peek())
                {
                    line = sr.ReadLine();
                    int pos0 = line.IndexOf('[');
                    int pos1 = line.IndexOf(']');
                    
                    // Lines without both brackets are skipped. For example, "hao [A;B]" gives the
                    // key "hao" and the words "A;B".
                    if (-1 != pos0 && -1 != pos1)
                    {
                        string key = line.Substring(0, pos0).Trim();
                        string words = line.Substring(pos0 + 1, pos1 - pos0 - 1);
                        // Add throws on a duplicate key, and the catch then ends loading, keeping
                        // earlier entries.
                        mList.Add(key, words);
                    }
                }

                sr.Close();
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file, is swallowed, leaving whatever had loaded.
                ex.ToString();
            }
        }

        /// <summary>
        /// get the words, if nohing contined, return string.empty.
        /// </summary>
        public string GetWords(string key)
        {
            int index = mList.IndexOfKey(key);

            if (-1 == index)
            {
                return string.Empty;
            }

            Object oj = mList.GetByIndex(index);
            if (null == oj)
            {
                return string.Empty;
            }

            return oj as string;
        }

        public void GetWords(string key, System.Collections.Generic.List<string> words)
        {
            string chars = GetWords(key);
            if (0 == chars.Length)
            {
                return;
            }
            // "A;B" appends two items to the caller's list, which is not cleared first.
            string[] spWords = chars.Split(';');
            words.AddRange(spWords);
        }
    }
}
