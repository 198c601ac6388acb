/*
 * Chooses CN or EN. CN is the zero value and so the default.
 */
namespace AdvancedCard.ImitateRead
{
    public enum ImitateReadLanguage
    {
        CN,
        EN
    }
}
