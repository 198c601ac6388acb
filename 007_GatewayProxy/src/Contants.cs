/*
 * String status codes, named for whether an email or a user already exists.
 */
namespace GatewayProxy
{
    public class Contants
    {
        public const string EmailExist = "138";
        public const string EmailNotExist = "139";
        public const string UserExist = "128";
        public const string UserNotExist = "130";
    }
}
