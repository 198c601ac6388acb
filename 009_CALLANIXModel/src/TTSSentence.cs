/*
 * Describes one sentence of the audio: its time span in seconds, segment and paragraph indexes,
 * reserved fields and its list of phrases. GetPhrasesText rebuilds readable text by picking either
 * the original text or the phrase text of each phrase.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace CALLANIX.Model
{
    [Serializable]
    public class TTSSentence
    {
        //"句子的音频段时长，单位为秒
        private double _duration;
        public double Dur
        {
            get { return this._duration; }
            set { this._duration = value; }
        }        

        //"句子的音频段开始时间（相对整篇音频），单位为秒
        private double _startime;
        public double ST
        {
            get { return this._startime; }
            set { this._startime = value; }
        }

        //"句子的音频段结束时间（相对整篇音频），单位为秒 
        private double _endtime;
        public double ET
        {
            get { return this._endtime; }
            set { this._endtime = value; }
        }
        
		// 预留字段
        private string _text = string.Empty;
		public String Text
        {
            get { return this._text; }
            set { this._text = value; }
        }

        // 预留字段
        private string _s1 = string.Empty;
        public string S1
        {
            get { return this._s1; }
            set { this._s1 = value; }
        }

        // 预留字段
        private int _i1;
        public int I1
        {
            get { return this._i1; }
            set { this._i1 = value; }
        }

        // 预留字段
        private string _mark = string.Empty;
        public string Mark
        {
            get { return this._mark; }
            set { this._mark = value; }
        }

        private int _segmentIndex;
        public int SegmentIndex
        {
            get { return this._segmentIndex; }
            set { this._segmentIndex = value; }
        }

        private int _paragraphIndex;    // 段落
        public int PI
        {
            get { return this._paragraphIndex; }
            set { this._paragraphIndex = value; }
        }

        //“韵律短语”
        private List<TTSPhrase> _phrases;
        public List<TTSPhrase> Phrases
        {
            get { return this._phrases; }
            set { this._phrases = value; }
        }

		public string GetPhrasesText()
		{
			StringBuilder sb = new StringBuilder();
			foreach (TTSPhrase phrase in this.Phrases)
			{
                // The original is lowered and trimmed, while the phrase text is also stripped of
                // everything but a-z and apostrophes before the two are compared.
                string phraseOriginText = phrase.OT.ToLower().Trim();
                string phraseText = phrase.PT.ToLower().Trim();
                string phoneticStringFromPhrase = r1.Replace(phraseText, string.Empty);

                // A non-empty original that still differs wins: OT "Dr." against PT "doctor" gives
                // "Dr.". OT "Hello" against PT "hello!" compares equal and gives PT.
                if (phrase.OT != string.Empty && phraseOriginText != phoneticStringFromPhrase)
                {
                    sb.Append(phrase.OT);
                }
                else
                {
                    sb.Append(phrase.PT);
                }
                sb.Append(' ');
			}
            // Each phrase is followed by a space and the whole ends with '.', so an empty list
            // gives just ".".
            sb.Append('.');
			return sb.ToString();
		}

        public TTSSentence()
        {
            // Starts with an empty list so GetPhrasesText can run before any phrase is added.
            this._phrases = new List<TTSPhrase>();
        }

        /// <summary>
        /// Static, so the pattern is built once and shared by all sentences.
        /// </summary>
        private static Regex r1 = new Regex(@"[^a-z']");
    }
}
