/*
 * Keys 1 to 6. There is no zero member, so default(KeyProperty) is not a named value.
 */
namespace Model
{
    public enum KeyProperty
    {
        Language = 1,
        WordEvalResource = 2,
        PoemResource = 3,
        GalleryResource = 4,
        PuzzleResource = 5,
        ClassTestResource = 6
    }
}
