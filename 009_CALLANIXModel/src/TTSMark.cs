/*
 * Holds a mark's header and content, plus a growing list of integer indexes kept as
 * comma-separated text in a StringBuilder.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace CALLANIX.Model
{
    [Serializable]
    public class TTSMark
    {
        public TTSMark()
        {
        }

        private String markContent = String.Empty;
        public String MarkContent
        {
            get { return this.markContent; }
            set { this.markContent = value; }
        }

        private String markHeader = String.Empty;
        public String MarkHeader
        {
            get { return this.markHeader; }
            set { this.markHeader = value; }
        }

        private StringBuilder indexs = new StringBuilder();
        public String Indexs
        {
            get { return indexs.ToString(); }
            set { indexs = new StringBuilder(value); }
        }

        /// <summary>
        /// A comma goes only between entries: AddIndex(3) then AddIndex(7) yields "3,7". After the
        /// Indexs setter, new indexes follow the assigned text.
        /// </summary>
        public void AddIndex(int index)
        {
            if (indexs.Length > 0)
            {
                indexs.Append(',');
            }
            indexs.Append(index);
        }
    }
}
