/*
 * HTTP verbs, with NULL first as the enum's default value.
 */
namespace GatewayProxy.Interface
{

    public enum HttpMethod { NULL, POST, GET, PUT, DELETE }
}
