/*
 * One-method contract for objects that write themselves as XML text.
 */
namespace ComponentInterface
{
    public interface ISerialize
    {
        string ToXML();
    }  
}
