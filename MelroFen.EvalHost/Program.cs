using System;
using System.Runtime.Remoting;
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
            ServerVariable svr = RemotingConstant.Eval;
            RegisterChannel channel = new RegisterChannel();
            channel.IpcPort = svr.Port;
            channel.ChannelRegister(ChannelRegisterType.Server, ChannelType.IPC, svr.Channel);
            EvaluateServiceImpl service = new EvaluateServiceImpl();
            RemotingServices.Marshal(service, svr.ServerName);
            Console.WriteLine("Eval service started: " + channel.GetServerUri(svr.ServerName));
            service.Connect(args.Length > 0 ? int.Parse(args[0].Trim('"')) : 0);
            service.WaitForExit();
            service.Dispose();
            channel.Dispose();
        }
    }
}
