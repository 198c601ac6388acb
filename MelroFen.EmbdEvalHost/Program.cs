using System;
using System.Configuration;
using MelroFen.EmbdEvalService;
using MelroFen.EngineService.Interface;
using MelroFen.EngineService.Model;
using MelroFen.RemotingBase;

namespace MelroFen.EmbdEvalHost
{
    /// <summary>
    /// The word/sentence evaluation engine's host program (RemotingConstant.EmbdEval.HostName).
    /// EngineServiceManager starts it with the client's process id; it publishes the service of the
    /// engine named by the EnEvalType setting (MSP: MspEvalServiceImpl, AIET: EmbdEvalServiceImpl)
    /// over IPC and runs until the client's heartbeat goes stale.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            EnEvalType evalType;
            Enum.TryParse(ConfigurationManager.AppSettings["EnEvalType"], out evalType);
            HostService service = evalType == EnEvalType.AIET ? (HostService)new EmbdEvalServiceImpl() : new MspEvalServiceImpl();
            service.Serve(RemotingConstant.EmbdEval, args);
            ((IDisposable)service).Dispose();
        }
    }
}
