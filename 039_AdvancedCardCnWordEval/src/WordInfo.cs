using AdvancedCard.ImitateRead;
using Evaluater;

namespace AdvancedCard.CnWordEval
{
    /// <summary>
    /// One word (or syllable) of the card: its text, its pinyin and its last evaluation. BeginPos
    /// and EndPos are its place in the all-words recording, in seconds.
    /// </summary>
    public class WordInfo : PropertyNotifyObject
    {
        private bool isSelected;
        private bool isEvaluated;

        public WordInfo(string txt, string pinyin)
        {
            Txt = txt;
            Pinyin = pinyin;
        }

        public int Index { get; set; }

        public string Txt { get; private set; }

        public string Pinyin { get; private set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; NotifyPropertyChanged("IsSelected"); }
        }

        public bool IsEvaluated
        {
            get { return isEvaluated; }
            set { isEvaluated = value; NotifyPropertyChanged("IsEvaluated"); }
        }

        public WordEvalResult EvalResult { get; set; }

        /// <summary>
        /// The word's own recording; empty once an all-words result replaces it.
        /// </summary>
        public string RecFile { get; set; }

        public double BeginPos { get; set; }

        public double EndPos { get; set; }
    }
}
