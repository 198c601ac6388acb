using AdvancedCard.ImitateRead;

namespace AdvancedCard.WordEval
{
    /// <summary>
    /// One word of the card and its evaluation. A plain notifying object, not a DependencyObject,
    /// because the standard-audio worker reads it off the UI thread. BeginPos and EndPos are the
    /// engine's word bounds in the all-words recording, in 10 ms frames.
    /// </summary>
    public class WordInfo : PropertyNotifyObject
    {
        private bool isSelected;
        private bool isEvaluated;
        private int score;

        public WordInfo(string wordText)
        {
            WordText = wordText;
        }

        public string WordText { get; private set; }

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

        public int Score
        {
            get { return score; }
            set { score = value; NotifyPropertyChanged("Score"); }
        }

        public int BeginPos { get; set; }

        public int EndPos { get; set; }

        public string GetWordText()
        {
            return WordText;
        }
    }
}
