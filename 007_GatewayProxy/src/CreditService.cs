/*
 * Keeps one process-wide token in a static field, read and written through the static Token
 * property. ValidateClient empties that token and returns null. UpdateToken does nothing, and
 * GetNonce returns an empty string.
 */
using GatewayProxy.Interface;
using System.Security.Cryptography;
using Utils;

namespace GatewayProxy
{
    public class CreditService
    {
        public static string _Token;
        
        public static string Token
        {
            get
            {
                return _Token;
            }
            set
            {
                _Token = value;
            }
        }


        public static void UpdateToken()
        {

        }

        public static ProtocolObject ValidateClient()
        {
            Token = "";
            return null;
        }

        public string GetNonce()
        {
            return "";
        }
    }
}
