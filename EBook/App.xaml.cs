using System.Threading;
using System.Windows;
using EBookLib;
using EngineServiceClient;
using MelroFen.EngineService.Interface;
using Model;
using UserTrackService;

namespace EBook
{
    /// <summary>
    /// The program's start: logging, the engine services and the usage-tracking session, then the main window.
    /// </summary>
    public partial class App : Application
    {
        private IEngineServiceManager engine;

        protected override void OnStartup(StartupEventArgs e)
        {
            AppExceptionHandler.InitializeExceptionHandling(this);
            log4net.Config.XmlConfigurator.Configure();
            base.OnStartup(e);
            UserTracking.Instance.SessionStart(EnumApplicationId.EBook, string.Empty, string.Empty, string.Empty, string.Empty);
            // Composing the engine manager starts the engine host programs; the first call may take a while.
            ThreadPool.QueueUserWorkItem(_ => engine = EngineSvcClient.Instance.GetEngine());
        }

        protected override void OnExit(ExitEventArgs e)
        {
            UserTracking.Instance.SessionEnd(EnumApplicationId.EBook);
            // Sends what is queued (the session's end among it) before the process ends.
            UserTracking.Instance.Dispose();
            if (engine != null)
            {
                engine.Dispose();
            }
            base.OnExit(e);
        }
    }
}
