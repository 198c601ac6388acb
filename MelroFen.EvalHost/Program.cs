using MelroFen.EngineService;
using MelroFen.RemotingBase;

namespace MelroFen.EvalHost
{
    /// <summary>
    /// The Chinese evaluation engine's host program (RemotingConstant.Eval.HostName). EngineServiceManager
    /// starts it with the client's process id; it publishes EvaluateServiceImpl over IPC and runs until
    /// the client's heartbeat goes stale.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            using (EvaluateServiceImpl service = new EvaluateServiceImpl())
            {
                service.Serve(RemotingConstant.Eval, args);
            }
        }
    }
}
