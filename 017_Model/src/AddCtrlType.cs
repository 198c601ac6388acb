/*
 * Lists the kinds of control or card that a TxtAddWrapperHandler call can ask to add.
 */
namespace Model
{
    public enum AddCtrlType
    {
        AddInkCtrl,
        AddMattsCtrl,
        AddFlashCtrl,
        AddTextCard,
        AddETCard,
        AddEnWordCard
    }
    
}
