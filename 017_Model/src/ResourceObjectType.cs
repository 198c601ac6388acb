/*
 * Says whether an object is a resource index or a resource object. Undefined is zero.
 */
namespace Model
{
    public enum ResourceObjectType
    {
        Undefined,
        ResourceIndex,
        ResourceObject
    }
}
