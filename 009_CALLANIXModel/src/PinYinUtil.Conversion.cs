/*
 * Parses and reformats pinyin written with tone digits, such as ni3hao3. ConvertToPinYinList and
 * ConvertToPinYin split syllables into initial, final and tone. ConvertToPy, ConvertToSplitPy and
 * GetMatchTextForPinyin cut the string into syllable-plus-digit pieces with the shared regex r;
 * the first two run TiddyTone beforehand. GetSyllableTableList and GetMatchTextForPinyin read the
 * hashtables returned by GetHtPinyin and GetHtPinyinText.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web.UI;
using System.Text.RegularExpressions;
namespace CALLANIX.Model
{
    public partial class PinYinUtil
    {
        public static List<PinYin> ConvertToPinYinList(string pys)
        {
            List<PinYin> ret = new List<PinYin>();
            // Lazy \w+? stops at the first digit, so ni3hao3 yields ni3 and hao3; any text after
            // the last digit is dropped.
            MatchCollection mc = Regex.Matches(pys, @"\w+?\d");
            foreach (Match m in mc)
            {
                ret.Add(ConvertToPinYin(m.Value));

            }
            return ret;
        }

        public static PinYin ConvertToPinYin(string py)
        {
            PinYin ret=new PinYin();
            // The initial is the leading run of non-vowel letters: zhang1 gives zh, yi1 gives y,
            // and a vowel-first syllable gives an empty initial.
            Match m = Regex.Match(py, @"^[^aoeiuv]+", RegexOptions.IgnoreCase);
            ret.Sm=m.Success ? m.Value : string.Empty;

            // The final is the first non-digit run left after removing the initial, so zhang1
            // gives ang; a syllable with no digit hands Convert.ToInt32 an empty string, which
            // throws FormatException.
            ret.Ym = Regex.Match(Regex.Replace(py, @"^[^aoeiuv]+", string.Empty, RegexOptions.IgnoreCase), @"[^\d]+").Value;
            ret.Sd = Convert.ToInt32(Regex.Match(py, @"\d").Value);
            return ret;
        }

        /// <summary>
        /// 将带声调数字的拼音strPy按htPy转换为以逗号分隔的格式。
        /// </summary>
        /// <param name="htPy"></param>
        /// <param name="strPy"></param>
        /// <returns></returns>
        public static string ConvertToPy(System.Collections.Hashtable htPy, string strPy)
        {
            string tiddyPy = TiddyTone(strPy);
            Match mc = r.Match(tiddyPy.Trim().ToLower());
            string retPy = string.Empty;
            while (mc.Success)
            {
                string getPy = mc.Groups[1].Value;
                int iTone = Convert.ToInt32(mc.Groups[2].Value);
                // Tones above 4 are looked up as tone 0, so ma5 uses the key ma0.
                if (iTone > 4)
                {
                    iTone = 0;
                }
                // Syllables with no entry in htPy are skipped without error; a found Pair
                // contributes First followed by Second, comma-separated from earlier output.
                Pair tianyaPy = (htPy[getPy + iTone] ) as Pair;
                if (tianyaPy  != null)
                {
                    if (retPy != string.Empty)
                    {
                        retPy += ',';
                    }
                    retPy += tianyaPy.First.ToString() + tianyaPy.Second.ToString(); 
                }
                mc = mc.NextMatch();
            }
            return retPy;
        }

        private static System.Collections.Hashtable _htPinyin = null;

        private static System.Collections.Hashtable _htPinyinText = null;

        /// <summary>
        /// Lazily takes the shortest text ending in one digit, capturing the syllable in group 1
        /// and the digit in group 2.
        /// </summary>
        private static Regex r = new Regex(@"(.+?)([0-9])", RegexOptions.IgnoreCase);

        public static string GetMatchTextForPinyin(string pinyin)
        {
            Hashtable htPinyin = GetHtPinyinText();

            Match mc = r.Match(pinyin.Trim().ToLower());

            Random rd = new Random();

            string txt = string.Empty;

            while (mc.Success)
            {
                try
                {
                    // The key is the whole match with its digit and no tone remapping; a missing
                    // key throws inside the try, so that syllable adds nothing.
                    string pinyinValue = htPinyin[mc.Value].ToString().Trim(new char[] { ',' });

                    string[] txts = pinyinValue.Split(new char[] { ',' });

                    // One comma-separated candidate is picked at random per syllable, so repeated
                    // calls can return different text.
                    int i = rd.Next(txts.Length);

                    txt += txts[i];
                }
                catch 
                {
                    
                }

                mc = mc.NextMatch();
            }
            return txt;
        }

        public static SortedList<string, List<Pair>> GetSyllableTableList()
        {
            Hashtable htPinyin = GetHtPinyin();

            SortedList<string, List<Pair>> ret = new SortedList<string, List<Pair>>();

            char[] etters = new char[26];

            int index = 0;
            for (int i = (int)'A'; i <= (int)'Z'; i++)
            {
                etters[index++] = (char)i;
            }

            for (int i = 0; i < etters.Length; i++)
            {
                string letter = etters[i].ToString().ToLower();

                List<Pair > pairs = new List<Pair >();

                // Every key is scanned once per letter; letters with no matching keys still get an
                // empty list.
                foreach (DictionaryEntry item in htPinyin)
                {
                    if (item.Key.ToString().StartsWith(letter))
                    {
                        string yunmo = (item.Value as Pair).First.ToString() + (item.Value as Pair).Second.ToString();
                        Pair p = new Pair();
                        p.First = yunmo;
                        p.Second = item.Key.ToString();
                        pairs.Add(p);
                    }
                }

                pairs.Sort(delegate(Pair p1, Pair p2)
                {
                    return p1.Second.ToString().CompareTo(p2.Second.ToString());
                });

                ret.Add(letter, pairs);

            }
            return ret;
        }

        /// <summary>
        /// 儿化音拆分，如 huar1 转换为 hua1er2
        /// </summary>
        /// <param name="strPy"></param>
        /// <returns></returns>
        public static string TiddyTone(string strPy)
        {
            // Needs two non-digit characters before r, so huar1 becomes hua1er2 while a standalone
            // er2 is left alone.
            Regex reg = new Regex("([^\\d]{2})r(\\d)", RegexOptions.IgnoreCase);
            return reg.Replace(strPy, "$1$2er2");
        }

        public static string ConvertToSplitPy(string strPy)
        {
            strPy = TiddyTone(strPy);

            // Same split as ConvertToPy without the hashtable lookup, so huar1 becomes hua1,er2
            // and ma5 becomes ma0.
            Match mc = r.Match(strPy.Trim().ToLower());

            string retPy = string.Empty;
            while (mc.Success)
            {
                string getPy = mc.Groups[1].Value;
                int iTone = Convert.ToInt32(mc.Groups[2].Value);
                if (iTone > 4)
                {
                    iTone = 0;
                }
                if (retPy != string.Empty)
                {
                    retPy += ',';
                }
                retPy += getPy + iTone;
                mc = mc.NextMatch();
            }
            return retPy;

        }
    }
}
