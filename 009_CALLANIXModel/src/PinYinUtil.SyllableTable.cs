/*
 * Builds, once per process, a lookup table from a toneless pinyin syllable plus a tone digit to
 * that syllable's initial and its tone-marked final. GetHtPinyin returns the cached _htPinyin if
 * it is already set. Otherwise it expands each syllable entry against a table of finals written in
 * five tone forms, collecting three parallel lists, then zips them into a Hashtable of
 * System.Web.UI.Pair values. The method is synchronized, so concurrent first callers wait for a
 * single build, and the cache is assigned only once the table is complete.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Web.UI;

namespace CALLANIX.Model
{
	public partial class PinYinUtil
	{
		//下面为完整的单音节字符串集的hashmap,每次使用时只构建一次
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static Hashtable GetHtPinyin()
		{
            // Later calls return this same Hashtable instance, so any change a caller makes to it
            // is seen by every other caller.
            if (_htPinyin != null)
            {
                return _htPinyin;
            }

            // al1 collects keys, al2 initials and al3 toned finals; they stay aligned by index
            // because each inner step appends to all three together.
            ArrayList al1 = new ArrayList();
            ArrayList al2 = new ArrayList();
            ArrayList al3 = new ArrayList();
            Hashtable ht = new Hashtable();
            #region
            //韵母在轻声及四个声调下的写法
            Dictionary<string, string[]> finals = new Dictionary<string, string[]>();
            // Each array is indexed by tone: 0 is the neutral, unmarked form and 1 to 4 carry the
            // marks of tones one to four, so finals["ɑo"][3] is "ǎo". Keys are written with ɑ and
            // ɡ rather than ASCII a and g, and the text after the colon in every syllable entry
            // must match these keys exactly.
            finals.Add("ɑ", new[] { "ɑ", "ā", "á", "ǎ", "à" });
            finals.Add("ɑi", new[] { "ɑi", "āi", "ái", "ǎi", "ài" });
            finals.Add("ɑn", new[] { "ɑn", "ān", "án", "ǎn", "àn" });
            finals.Add("ɑnɡ", new[] { "ɑnɡ", "ānɡ", "ánɡ", "ǎnɡ", "ànɡ" });
            finals.Add("ɑo", new[] { "ɑo", "āo", "áo", "ǎo", "ào" });
            finals.Add("e", new[] { "e", "ē", "é", "ě", "è" });
            finals.Add("ei", new[] { "ei", "ēi", "éi", "ěi", "èi" });
            finals.Add("en", new[] { "en", "ēn", "én", "ěn", "èn" });
            finals.Add("enɡ", new[] { "enɡ", "ēnɡ", "énɡ", "ěnɡ", "ènɡ" });
            finals.Add("er", new[] { "er", "ēr", "ér", "ěr", "èr" });
            finals.Add("i", new[] { "i", "ī", "í", "ǐ", "ì" });
            finals.Add("iɑ", new[] { "iɑ", "iā", "iá", "iǎ", "ià" });
            finals.Add("iɑn", new[] { "iɑn", "iān", "ián", "iǎn", "iàn" });
            finals.Add("iɑnɡ", new[] { "iɑnɡ", "iānɡ", "iánɡ", "iǎnɡ", "iànɡ" });
            finals.Add("iɑo", new[] { "iɑo", "iāo", "iáo", "iǎo", "iào" });
            finals.Add("ie", new[] { "ie", "iē", "ié", "iě", "iè" });
            finals.Add("in", new[] { "in", "īn", "ín", "ǐn", "ìn" });
            finals.Add("inɡ", new[] { "inɡ", "īnɡ", "ínɡ", "ǐnɡ", "ìnɡ" });
            finals.Add("ionɡ", new[] { "ionɡ", "iōnɡ", "iónɡ", "iǒnɡ", "iònɡ" });
            finals.Add("iu", new[] { "iu", "iū", "iú", "iǔ", "iù" });
            finals.Add("o", new[] { "o", "ō", "ó", "ǒ", "ò" });
            finals.Add("onɡ", new[] { "onɡ", "ōnɡ", "ónɡ", "ǒnɡ", "ònɡ" });
            finals.Add("ou", new[] { "ou", "ōu", "óu", "ǒu", "òu" });
            finals.Add("u", new[] { "u", "ū", "ú", "ǔ", "ù" });
            finals.Add("uɑ", new[] { "uɑ", "uā", "uá", "uǎ", "uà" });
            finals.Add("uɑi", new[] { "uɑi", "uāi", "uái", "uǎi", "uài" });
            finals.Add("uɑn", new[] { "uɑn", "uān", "uán", "uǎn", "uàn" });
            finals.Add("uɑnɡ", new[] { "uɑnɡ", "uānɡ", "uánɡ", "uǎnɡ", "uànɡ" });
            finals.Add("ue", new[] { "ue", "uē", "ué", "uě", "uè" });
            finals.Add("ui", new[] { "ui", "uī", "uí", "uǐ", "uì" });
            finals.Add("un", new[] { "un", "ūn", "ún", "ǔn", "ùn" });
            finals.Add("uo", new[] { "uo", "uō", "uó", "uǒ", "uò" });
            // ü is the only final whose syllables spell it with v, as in lv and nv, so the
            // syllable text and the toned final differ in that letter.
            finals.Add("ü", new[] { "ü", "ǖ", "ǘ", "ǚ", "ǜ" });

            //每组第一项为声母,其余为 "音节:韵母"
            string[][] syllables = new string[][]
            {
                new[] { " ", "a:ɑ", "ai:ɑi", "an:ɑn", "ang:ɑnɡ", "ao:ɑo" },
                new[] { "b", "ba:ɑ", "bai:ɑi", "ban:ɑn", "bang:ɑnɡ", "bao:ɑo", "bei:ei", "ben:en", "beng:enɡ", "bi:i", "bian:iɑn", "biao:iɑo", "bie:ie", "bin:in", "bing:inɡ", "bo:o", "bu:u" },
                new[] { "c", "ca:ɑ", "cai:ɑi", "can:ɑn", "cang:ɑnɡ", "cao:ɑo", "ce:e", "cen:en", "ceng:enɡ" },
                new[] { "ch", "cha:ɑ", "chai:ɑi", "chan:ɑn", "chang:ɑnɡ", "chao:ɑo", "che:e", "chen:en", "cheng:enɡ", "chi:i", "chong:onɡ", "chou:ou", "chu:u", "chuai:uɑi", "chuan:uɑn", "chuang:uɑnɡ", "chui:ui", "chun:un", "chuo:uo" },
                new[] { "c", "ci:i", "cong:onɡ", "cou:ou", "cu:u", "cuan:uɑn", "cui:ui", "cun:un", "cuo:uo" },
                new[] { "d", "da:ɑ", "dai:ɑi", "dan:ɑn", "dang:ɑnɡ", "dao:ɑo", "de:e", "dei:ei", "den:en", "deng:enɡ", "di:i", "dia:iɑ", "dian:iɑn", "diao:iɑo", "die:ie", "ding:inɡ", "diu:iu", "dong:onɡ", "dou:ou", "du:u", "duan:uɑn", "dui:ui", "dun:un", "duo:uo" },
                new[] { " ", "e:e", "ei:ei", "en:en", "eng:enɡ", "er:er" },
                new[] { "f", "fa:ɑ", "fan:ɑn", "fang:ɑnɡ", "fei:ei", "fen:en", "feng:enɡ", "fo:o", "fou:ou", "fu:u" },
                new[] { "ɡ", "ga:ɑ", "gai:ɑi", "gan:ɑn", "gang:ɑnɡ", "gao:ɑo", "ge:e", "gei:ei", "gen:en", "geng:enɡ", "gong:onɡ", "gou:ou", "gu:u", "gua:uɑ", "guai:uɑi", "guan:uɑn", "guang:uɑnɡ", "gui:ui", "gun:un", "guo:uo" },
                new[] { "h", "ha:ɑ", "hai:ɑi", "han:ɑn", "hang:ɑnɡ", "hao:ɑo", "he:e", "hei:ei", "hen:en", "heng:enɡ", "hong:onɡ", "hou:ou", "hu:u", "hua:uɑ", "huai:uɑi", "huan:uɑn", "huang:uɑnɡ", "hui:ui", "hun:un", "huo:uo" },
                new[] { "j", "ji:i", "jia:iɑ", "jian:iɑn", "jiang:iɑnɡ", "jiao:iɑo", "jie:ie", "jin:in", "jing:inɡ", "jiong:ionɡ", "jiu:iu", "ju:u", "juan:uɑn", "jue:ue", "jun:un" },
                new[] { "k", "ka:ɑ", "kai:ɑi", "kan:ɑn", "kang:ɑnɡ", "kao:ɑo", "ke:e", "kei:ei", "ken:en", "keng:enɡ", "kong:onɡ", "kou:ou", "ku:u", "kua:uɑ", "kuai:uɑi", "kuan:uɑn", "kuang:uɑnɡ", "kui:ui", "kun:un", "kuo:uo" },
                new[] { "l", "la:ɑ", "lai:ɑi", "lan:ɑn", "lang:ɑnɡ", "lao:ɑo", "le:e", "lei:ei", "leng:enɡ", "li:i", "lia:iɑ", "lian:iɑn", "liang:iɑnɡ", "liao:iɑo", "lie:ie", "lin:in", "ling:inɡ", "liu:iu", "lo:o", "long:onɡ", "lou:ou", "lu:u", "luan:uɑn", "lue:ue", "lun:un", "luo:uo", "lv:ü" },
                new[] { "m", "ma:ɑ", "mai:ɑi", "man:ɑn", "mang:ɑnɡ", "mao:ɑo", "me:e", "mei:ei", "men:en", "meng:enɡ", "mi:i", "mian:iɑn", "miao:iɑo", "mie:ie", "min:in", "ming:inɡ", "miu:iu", "mo:o", "mou:ou", "mu:u" },
                new[] { "n", "na:ɑ", "nai:ɑi", "nan:ɑn", "nang:ɑnɡ", "nao:ɑo", "ne:e", "nei:ei", "nen:en", "neng:enɡ", "ni:i", "nian:iɑn", "niang:iɑnɡ", "niao:iɑo", "nie:ie", "nin:in", "ning:inɡ", "niu:iu", "nong:onɡ", "nou:ou", "nu:u", "nuan:uɑn", "nue:ue", "nuo:uo", "nv:ü" },
                new[] { " ", "o:o", "ou:ou" },
                new[] { "p", "pa:ɑ", "pai:ɑi", "pan:ɑn", "pang:ɑnɡ", "pao:ɑo", "pei:ei", "pen:en", "peng:enɡ", "pi:i", "pian:iɑn", "piao:iɑo", "pie:ie", "pin:in", "ping:inɡ", "po:o", "pou:ou", "pu:u" },
                new[] { "q", "qi:i", "qia:iɑ", "qian:iɑn", "qiang:iɑnɡ", "qiao:iɑo", "qie:ie", "qin:in", "qing:inɡ", "qiong:ionɡ", "qiu:iu", "qu:u", "quan:uɑn", "que:ue", "qun:un" },
                new[] { "r", "ran:ɑn", "rang:ɑnɡ", "rao:ɑo", "re:e", "ren:en", "reng:enɡ", "ri:i", "rong:onɡ", "rou:ou", "ru:u", "rua:uɑ", "ruan:uɑn", "rui:ui", "run:un", "ruo:uo" },
                new[] { "s", "sa:ɑ", "sai:ɑi", "san:ɑn", "sang:ɑnɡ", "sao:ɑo", "se:e", "sen:en", "seng:enɡ" },
                new[] { "sh", "sha:ɑ", "shai:ɑi", "shan:ɑn", "shang:ɑnɡ", "shao:ɑo", "she:e", "shei:ei", "shen:en", "sheng:enɡ", "shi:i", "shou:ou", "shu:u", "shua:uɑ", "shuai:uɑi", "shuan:uɑn", "shuang:uɑnɡ", "shui:ui", "shun:un", "shuo:uo" },
                new[] { "s", "si:i", "song:onɡ", "sou:ou", "su:u", "suan:uɑn", "sui:ui", "sun:un", "suo:uo" },
                new[] { "t", "ta:ɑ", "tai:ɑi", "tan:ɑn", "tang:ɑnɡ", "tao:ɑo", "te:e", "tei:ei", "teng:enɡ", "ti:i", "tian:iɑn", "tiao:iɑo", "tie:ie", "ting:inɡ", "tong:onɡ", "tou:ou", "tu:u", "tuan:uɑn", "tui:ui", "tun:un", "tuo:uo" },
                new[] { "w", "wa:ɑ", "wai:ɑi", "wan:ɑn", "wang:ɑnɡ", "wei:ei", "wen:en", "weng:enɡ", "wo:o", "wu:u" },
                new[] { "x", "xi:i", "xia:iɑ", "xian:iɑn", "xiang:iɑnɡ", "xiao:iɑo", "xie:ie", "xin:in", "xing:inɡ", "xiong:ionɡ", "xiu:iu", "xu:u", "xuan:uɑn", "xue:ue", "xun:un" },
                new[] { "y", "ya:ɑ", "yan:ɑn", "yang:ɑnɡ", "yao:ɑo", "ye:e", "yi:i", "yin:in", "ying:inɡ", "yong:onɡ", "you:ou", "yo:o", "yu:u", "yuan:uɑn", "yue:ue", "yun:un" },
                new[] { "z", "za:ɑ", "zai:ɑi", "zan:ɑn", "zang:ɑnɡ", "zao:ɑo", "ze:e", "zei:ei", "zen:en", "zeng:enɡ" },
                new[] { "zh", "zha:ɑ", "zhai:ɑi", "zhan:ɑn", "zhang:ɑnɡ", "zhao:ɑo", "zhe:e", "zhei:ei", "zhen:en", "zheng:enɡ", "zhi:i", "zhong:onɡ", "zhou:ou", "zhu:u", "zhua:uɑ", "zhuai:uɑi", "zhuan:uɑn", "zhuang:uɑnɡ", "zhui:ui", "zhun:un", "zhuo:uo" },
                new[] { "z", "zi:i", "zong:onɡ", "zou:ou", "zu:u", "zuan:uɑn", "zui:ui", "zun:un", "zuo:uo" }
            };

            // The initials c, s and z each head two groups; that is harmless as long as no
            // syllable text repeats, because a repeated key would make Hashtable.Add throw below.
            foreach (string[] group in syllables)
            {
                // Index 0 of a group is the initial, so syllable entries start at 1; a syllable
                // with no initial, such as a, e or o, has a single space there.
                for (int k = 1; k < group.Length; k++)
                {
                    // Splitting "bian:iɑn" gives the toneless syllable "bian" and the final key
                    // "iɑn"; an entry without a colon would throw IndexOutOfRangeException on
                    // parts[1].
                    string[] parts = group[k].Split(':');
                    // A final missing from finals throws KeyNotFoundException here, and the build
                    // stops with the cache still unset.
                    string[] tones = finals[parts[1]];
                    for (int tone = 0; tone < 5; tone++)
                    {
                        // The key appends the tone digit to the syllable, so "bian" yields the
                        // keys bian0 through bian4.
                        al1.Add(parts[0] + tone);
                        al2.Add(group[0]);
                        al3.Add(tones[tone]);
                    }
                }
            }
            #endregion
            // Each syllable entry contributed five items to every list, so i is five times the
            // number of syllable entries.
            int i = al1.Count;
            for (int j = 0; j < i; j++)
            {
                // Pair.First holds the initial and Pair.Second the toned final; for the key
                // "bian3" this is ("b", "iǎn").
                var p = new Pair(al2[j], al3[j]);
                // Hashtable.Add throws ArgumentException on a duplicate key, so a syllable listed
                // twice aborts the build instead of being silently overwritten.
                ht.Add(al1[j], p);
            }
            // Assigned only after every entry is added, so a build that throws caches nothing and
            // the next call starts again from scratch.
            _htPinyin = ht;
            return _htPinyin;
		}
	}
}
