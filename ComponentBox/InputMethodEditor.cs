using System;

namespace ComponentBox
{
    /// <summary>
    /// The input methods of a search box: the on-screen keyboard, and the voice and handwriting
    /// input programs, each named by its program.
    /// </summary>
    public static class InputMethodEditor
    {
        public static void OpenIME(IntPtr owner)
        {
            IMEHelper.Instance.OpenScreenKeyboard(owner, null);
        }

        public static void CloseIME()
        {
            IMEHelper.Instance.CloseAllKeyboard();
        }

        public static void OpenIFlyVoiceIME(string name)
        {
            IMEHelper.StartProgram(name);
        }

        public static void CloseIFlyVoiceIME(string name)
        {
            IMEHelper.CloseProgram(name);
        }

        public static void OpenIFlyInkIME(string name)
        {
            IMEHelper.StartProgram(name);
        }

        public static void CloseIFlyInkIME(string name)
        {
            IMEHelper.CloseProgram(name);
        }
    }
}
