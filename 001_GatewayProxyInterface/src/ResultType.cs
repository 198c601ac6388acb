/*
 * Result kinds numbered from 1, so zero has no name.
 */
namespace GatewayProxy.Interface
{
    public enum ResultType
    {
        Resource = 1,
        Thumbnail = 2,
        PACKAGE = 3,
        KNOWLEDGE = 4
    }
}
