/*
 * Evaluation granularity: per syllable or per word. Syllable is the zero default.
 */
namespace Model
{
    public enum CnEvalMode
    {
        Syllable,
        Word
    }
}
