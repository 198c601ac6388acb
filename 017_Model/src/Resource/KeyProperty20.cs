/*
 * A subset of KeyProperty. These three members have the same names and values there.
 */
namespace Model.Resource
{
    public enum KeyProperty20
    {
        Language = 1,
        WordEvalResource = 2,
        PoemResource = 3
    }
}
