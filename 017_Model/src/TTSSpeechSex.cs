/*
 * The speaker voice passed to TxtCtrlPlayHandler. Male is the zero default.
 */
namespace Model
{
    public enum TTSSpeechSex
    {
        Male, 
        Female
    }
}
