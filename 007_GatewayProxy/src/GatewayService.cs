/*
 * Holds the service names getnonce and validateclient as string constants.
 */
namespace GatewayProxy
{
    public class GatewayService
    {
        public const string Service_GetNonce = @"getnonce";
        public const string Service_ValidateClient = @"validateclient";
    }
}
