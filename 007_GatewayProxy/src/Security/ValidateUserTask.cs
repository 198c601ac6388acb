/*
 * Declares ValidateUserTask, whose only member is an empty constructor.
 */
namespace GatewayProxy.Security
{
    public class ValidateUserTask
    {
        public ValidateUserTask()
        { }
    }
}
