using Dictionary;

namespace AdvancedCard.WordEval
{
    /// <summary>
    /// What the card shares across instances: the dictionary that maps a word to its sound index,
    /// and the decoder of the WordSound.tch sound package.
    /// </summary>
    internal static class Common
    {
        public static readonly DictionarySof DictionarySof = new DictionarySof();

        public static readonly TchDecoder.TchDecorder TchDecorder = new TchDecoder.TchDecorder();
    }
}
