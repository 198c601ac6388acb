/*
 * Turns English phone codes into phonetic symbols and reshapes phone strings for another consumer.
 * A static Hashtable maps lowercase codes to symbols; it is built on the first GetEnPinyinKS call
 * and reused afterwards. ConvertToPy splits a '-'-joined phone string and swaps every known code
 * for its symbol. TTSPinyinToISEEPinyin only turns '-' and '|' separators into spaces, and
 * TTSSentences.GetTextGrid uses it to split phones.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CALLANIX.Model
{
    public class PinYinUtilEn
    {
        /// <summary>
        /// 英文音素到音标的对照表
        /// </summary>
        private static Hashtable _htEnPinyinKS;

        /// <summary>
        /// 获取音素对照表Key-Value
        /// </summary>
        /// <returns></returns>
        public static Hashtable GetEnPinyinKS()
        {
            if (_htEnPinyinKS == null)
            {
                _htEnPinyinKS = new Hashtable();

                // Keys are lowercase and the default Hashtable comparison is case-sensitive, so a
                // token such as "AA" is not found and passes through ConvertToPy unchanged.
                _htEnPinyinKS["aa"] = "ɑː";  //aa
                _htEnPinyinKS["oo"] = "ɒ";   //oo
                _htEnPinyinKS["ae"] = "æ";   //ae
                _htEnPinyinKS["ah"] = "ʌ";   //ah
                _htEnPinyinKS["ao"] = "ɔː";  //ao
                _htEnPinyinKS["aw"] = "aʊ";  //aw
                _htEnPinyinKS["ax"] = "ə";   //ax
                _htEnPinyinKS["ay"] = "aɪ";  //ay
                _htEnPinyinKS["eh"] = "e";   //eh
                _htEnPinyinKS["er"] = "ɜː";  //er
                _htEnPinyinKS["ey"] = "eɪ";  //ey
                _htEnPinyinKS["ih"] = "ɪ";   //ih
                _htEnPinyinKS["iy"] = "iː";  //iy
                _htEnPinyinKS["ow"] = "əʊ";  //ow
                _htEnPinyinKS["oy"] = "ɔɪ";  //oy
                _htEnPinyinKS["uh"] = "ʊ";   //uh
                _htEnPinyinKS["uw"] = "uː";  //uw
                _htEnPinyinKS["ch"] = "ʧ";   //ch
                _htEnPinyinKS["dh"] = "ð";   //dh
                _htEnPinyinKS["hh"] = "h";   //hh
                _htEnPinyinKS["jh"] = "ʤ";   //jh
                _htEnPinyinKS["ng"] = "ŋ";   //ng
                _htEnPinyinKS["sh"] = "ʃ";   //sh
                _htEnPinyinKS["th"] = "θ";   //th
                _htEnPinyinKS["zh"] = "ʒ";   //zh
                _htEnPinyinKS["y"] = "j";   //y
                _htEnPinyinKS["ir"] = "ɪə";  //ir  多音节问题可以使用ir, ur, ar
                _htEnPinyinKS["ur"] = "ʊə";  //ur
                _htEnPinyinKS["ar"] = "eə";  //ar

                // These letters map to themselves, so they give the same output as an unknown
                // token would.
                _htEnPinyinKS["d"] = "d";
                _htEnPinyinKS["k"] = "k";
                _htEnPinyinKS["l"] = "l";
                _htEnPinyinKS["m"] = "m";
                _htEnPinyinKS["n"] = "n";
                _htEnPinyinKS["b"] = "b";
                _htEnPinyinKS["f"] = "f";
                _htEnPinyinKS["g"] = "g";
                _htEnPinyinKS["p"] = "p";
                _htEnPinyinKS["r"] = "r";
                _htEnPinyinKS["s"] = "s";
                _htEnPinyinKS["t"] = "t";
                _htEnPinyinKS["v"] = "v";
                _htEnPinyinKS["w"] = "w";
                _htEnPinyinKS["z"] = "z";

                // These give the same symbols as "ir", "ar" and "ur" in that order.
                _htEnPinyinKS["ih_r"] = "ɪə";
                _htEnPinyinKS["eh_r"] = "eə";
                _htEnPinyinKS["uh_r"] = "ʊə";
            }

            return _htEnPinyinKS;
        }

        public static string TTSPinyinToISEEPinyin(string ttsPinyin)
        {
            // Inside the brackets '|' is a literal, so both '-' and '|' become spaces: "hh-ax|l"
            // gives "hh ax l".
            string str = Regex.Replace(ttsPinyin, @"[-|]", " ");    // ISEE只认空格
            return str;
        }

        /// <summary>
        /// 转换为TTS标准音素串
        /// </summary>
        /// <param name="py"></param>
        /// <returns></returns>
        public static string ConvertToPy(string py)
        {
            Hashtable htKsTable = GetEnPinyinKS();

            StringBuilder sbPy = new StringBuilder();
            // Only '-' splits tokens and the symbols are joined with no separator, so "hh-ax-l"
            // becomes "həl"; an empty token from "--" adds nothing.
            string[] arry = py.Split(new char[] { '-' });
            foreach (string s in arry)
            {
                if (htKsTable.Contains(s))
                {
                    sbPy.Append(htKsTable[s].ToString());
                }
                else
                {
                    sbPy.Append(s);
                }
            }

            return sbPy.ToString();
        }
    }
}
