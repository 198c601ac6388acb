/*
 * Holds string keys for resource kinds as compile-time constants, which are copied into the
 * calling code. Changing a value therefore needs the callers rebuilt.
 */
using ComponentInterface;

namespace ComponentFactory
{
    public static class ResAbbr
    {
        public const string EN_WORD = "en_word";
        public const string CN_WORD = "cn_word";
        public const string POEM = "poem";
        public const string SITU = "situ";
        public const string IMMITATE = "immitate";
        public const string PUZZEL = "puzzel";
        public const string GALLERY = "gallery";
        public const string CLASS_TEST = "classtest";
    }
}
