using System;
using System.Runtime.Remoting;
using MelroFen.EngineService;
using MelroFen.RemotingBase;

namespace MelroFen.TTSHost
{
    /// <summary>
    /// The text-to-speech engine's host program (RemotingConstant.TTS.HostName). EngineServiceManager
    /// starts it with the client's process id; it publishes TTSServiceImpl over IPC and runs until
    /// the client's heartbeat goes stale.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            ServerVariable svr = RemotingConstant.TTS;
            RegisterChannel channel = new RegisterChannel();
            channel.IpcPort = svr.Port;
            channel.ChannelRegister(ChannelRegisterType.Server, ChannelType.IPC, svr.Channel);
            TTSServiceImpl service = new TTSServiceImpl();
            RemotingServices.Marshal(service, svr.ServerName);
            Console.WriteLine("TTS service started: " + channel.GetServerUri(svr.ServerName));
            service.Connect(args.Length > 0 ? int.Parse(args[0].Trim('"')) : 0);
            service.WaitForExit();
            channel.Dispose();
        }
    }
}
