/*
 * Two main-form toolbar styles are defined: Standard and Normal.
 */
namespace Model
{
    public enum MainFormToolBarStyle
    {
        Standard,
        Normal
    }
}
