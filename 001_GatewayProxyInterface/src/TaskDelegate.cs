/*
 * Callback signatures for task events; status changes also pass the new status.
 */
namespace GatewayProxy.Interface
{
    public delegate void TaskCompletedDelegate(Task task);
    public delegate void TaskFailedDelegate(Task task);
    public delegate void TaskCanceledDelegate(Task task);
    public delegate void TaskStatusChanagedDelegate(Task task, TaskStatus status);
}
