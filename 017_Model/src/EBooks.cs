/*
 * A serializable holder for a list of book strings. The list starts empty, but the setter accepts
 * null.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Media.Animation;

namespace Model
{
    [Serializable]
    public class EBooks
    {
        List<String> _Books = new List<string>();
        public List<String> Books
        {
            get { return _Books; }
            set { _Books = value; }
        }
    }

}
