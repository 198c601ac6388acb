/*
 * Parses a semicolon-separated list of name:value pairs into a dictionary kept sorted by name.
 */
namespace ComponentInterface
{
    using System;
    using System.Collections.Generic;
    using System.Security;


    public class StyleCollection 
        : SortedDictionary<string, string>
    {

        public StyleCollection()
        {

        }

        public void Parse(string style)
        {
            // Null or empty input returns early and keeps the existing entries; any other input
            // clears them first.
            if (string.IsNullOrEmpty(style))
            {
                return;
            }
            this.Clear();
            string tmpStyle = style;
            foreach (string styleArg in tmpStyle.Split(new char[] { ';' }))
            {
                // Example: color: red; bold; gives color=red and bold with an empty value. A piece
                // with two colons is skipped, as is an empty piece.
                string[] styles = styleArg.Split(new char[] { ':' });
                if (styles.Length == 1)
                {
                    AddData(styles[0].Trim(), string.Empty);
                }
                else if (styles.Length == 2)
                {
                    AddData(styles[0].Trim(), styles[1].Trim());
                }
            }
        }

        private void AddData(string s,string v)
        {
            if (!string.IsNullOrEmpty(s))
            {
                // SortedDictionary.Add throws on a repeated name, such as a;a.
                this.Add(s, v);
            }
        }
    }
}
