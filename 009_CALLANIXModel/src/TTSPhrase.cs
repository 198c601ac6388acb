/*
 * Holds one phrase: its text, original text, phonetic string PY, timing string TG, and start and
 * end positions. MergePhrase folds a following phrase into this one.
 */
using System;

namespace CALLANIX.Model
{
    [Serializable]
    public class TTSPhrase
    {
        public TTSPhrase()
        {
        }

        public TTSPhrase(string pt, string py, string tg)
        {
            this._phraseText = pt;
            this._pinyin = py;
            this._textgrid = tg;
        }

        public TTSPhrase(string pt, string py, string tg, int start, int end)
        {
            this._phraseText = pt;
            this._pinyin = py;
            this._textgrid = tg;
            this._hifiStartPos = start;
            this._hifiEndPos = end;
        }

        /// <summary>
        /// Texts are appended directly, while PY and TG get a '|' between parts so
        /// TTSSentences.GetTextGrid can split them back into matching pairs; if this phrase's PY
        /// was empty, the result starts with '|'. The span widens to the smaller start and the
        /// larger end: (3,5) merged with (6,9) gives (3,9), but an unset start of -1 stays -1.
        /// </summary>
        public void MergePhrase(TTSPhrase phrase)
        {
            this._origenText += phrase.GetOrigenText();

            this._phraseText += phrase.PT;

            this._pinyin += '|';
            this._pinyin += phrase.PY;

            this._textgrid += '|';
            this._textgrid += phrase.TG;

            this._hifiStartPos = this._hifiStartPos < phrase.HS() ? this._hifiStartPos : phrase.HS();
            this._hifiEndPos = this._hifiEndPos > phrase.HE() ? this._hifiEndPos : phrase.HE();
        }

        #region HiFi需要的字段，start从0开始
        /// <summary>
        /// -1 marks a position that was never set.
        /// </summary>
        private int _hifiStartPos = -1;
        public int HS()
        {
            return this._hifiStartPos;
        }

        private int _hifiEndPos = -1;
        public int HE()
        {
            return this._hifiEndPos;
        }

        public void SetHS(int value)
        {
            this._hifiStartPos = value;
        }

        public void SetHE(int value)
        {
            this._hifiEndPos = value;
        }
        #endregion

        #region WPTTS需要的字段

        private string _origenText = string.Empty;

        public void SetOrigenText(string value)
        {
            // Values ending in "_s" have every "_s" turned into "'s", so "john_s" becomes "john's"
            // and "a_sb_s" becomes "a'sb's".
            if (value.Length > 1)
            {
                if (value.Substring(value.Length - 2, 2) == "_s")
                {
                    value = value.Replace("_s", "'s");
                }
            }
            
            this._origenText = value;
        }

        public string GetOrigenText()
        {
            return this._origenText;
        }

        private string _phraseText = string.Empty;
        public string PT
        {
            get { return this._phraseText; }
            set { this._phraseText = value; }
        }

        public string OT
        {
            get 
            {
                // An original equal to PT reads as empty, so the original is only reported when it
                // differs. The setter stores the value without the "_s" rewrite that SetOrigenText
                // does.
                if (this._origenText == this._phraseText)
                {
                    return string.Empty;
                }

                return this._origenText;
            }
            set { this._origenText = value; }
        }

        private string _pinyin = string.Empty;
        public string PY
        {
            get { return this._pinyin; }
            set { this._pinyin = value; }
        }

        private string _textgrid = string.Empty;
        public string TG
        {
            get { return this._textgrid; }
            set { this._textgrid = value; }
        }
        #endregion

    }
}
