/*
 * Exception that carries the path of a card file whose type is unsupported, which ToString reports
 * after a fixed prefix.
 */
using System;

namespace EBookLib
{
    public class UnsupportedCardException : Exception
    {

        public UnsupportedCardException(string file)
        {
            this.FileName = file;
        }
        public string FileName
        {
            get;
            set;
        }
        public override string ToString()
        {
            return "unsupported file type:" + FileName;
        }
    }
}
