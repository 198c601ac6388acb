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
            new TTSServiceImpl().Serve(RemotingConstant.TTS, args);
        }
    }
}
