/*
 * Single or Multi language reading. Single is the zero default.
 */
using System;

namespace Model
{
    public enum ReadLanguage
    {
        Single,
        
        Multi
    }
}
