/*
 * Pair of long offsets, from and to, held in a value type.
 */
namespace GatewayProxy.Interface
{
    public struct Range
    {
        public long from;
        public long to;
    }
}
