/*
 * Models a read-aloud text item. Assigning Text splits it on single spaces into indexed
 * ImitateWord entries in Words, next to an audio file and a language. Words can also be replaced
 * directly, but a later Text assignment clears whatever list Words then holds and refills it, so
 * whichever is set last decides the list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Model;
using CALLANIX.Model;
using Newtonsoft.Json;
namespace AdvancedCard.ImitateRead
{
    [Serializable]
    public class ImitateReadResourceInfo: PropertyNotifyObject
    {
        private IList<ImitateWord> words;
        //属性改变存储操作
        private string txt=string.Empty;

        public ImitateReadResourceInfo()
        {           
            words = new List<ImitateWord>();
        }
        public string Text
        {
            get { return txt; }
            // Text must not be null, because SplitSentence calls Trim on it.
            set
            {
                txt = value;
                words.Clear();
                SplitSentence(txt);
            }
        }

        public string AudioFile { get; set; }
        public ImitateReadLanguage Language { get; set; }      
        public IList<ImitateWord> Words
        {
            get { return words; }
            set { words = value; }
        }

        private void SplitSentence(string txt)
        {
            txt = txt.Trim();
            string[] parts = txt.Split(' ');
            for (int i = 0; i < parts.Length; i++)
            {
                ImitateWord word = new ImitateWord();
                word.Index = i;
                word.Text = parts[i];
                words.Add(word);
            }
        }
    }
    
    [Serializable]
    public class ImitateWord : PropertyNotifyObject
    {
        /// <summary>
        /// Only IsSelected raises a change notification; Index and Text are plain auto-properties.
        /// </summary>
        public int Index { get; set; }
        public string Text { get; set; }
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                this.NotifyPropertyChanged("IsSelected");
            }
        }
    }

    
}
