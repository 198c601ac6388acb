/*
 * The interface mode held in IAdvancedCard.CardModel. RunTime is the zero default.
 */
namespace Model
{
    public enum AdvancedCardModel
    {
        RunTime,
        Preview,
        Design
    }
}
