/*
 * Declares LogoutTask, which has only an empty parameterless constructor.
 */
using GatewayProxy.PostData;
using Utils;
using GatewayProxy.Interface;

namespace GatewayProxy.Security
{
    public class LogoutTask
    {
        public LogoutTask()
        {
        }
    }
}
