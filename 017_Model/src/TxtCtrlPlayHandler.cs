/*
 * Callbacks for adding a control from text, and for playing text in a given language and voice.
 */
using System;

namespace Model
{
    public delegate void TxtAddWrapperHandler(object sender, AddCtrlType ctrl, Object[] objs);
    public delegate void TxtCtrlPlayHandler(object sender, string text, string language, TTSSpeechSex speeherSex);
}
