using log4net;

namespace MelroFen.Common
{
    /// <summary>
    /// The log shared by the engine services.
    /// </summary>
    public class LogUtil
    {
        public static readonly ILog Log = LogManager.GetLogger(typeof(LogUtil));
    }
}
