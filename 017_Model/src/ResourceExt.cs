/*
 * Extension constants, each with a leading dot, that ResourceIndex compares with lower-cased
 * extensions.
 */
namespace Model
{
    public class ResourceExt
    {
        public const string Package = ".card";
        public const string Card = ".scard";
        public const string PackageISO = ".iso";
        public const string EBook = ".book";
        public const string WhiteboardPage = ".page";
    }
}
