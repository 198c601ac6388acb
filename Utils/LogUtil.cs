using log4net;

namespace Utils
{
    /// <summary>
    /// The shared log4net logger; callers write LogUtil.Log.Error/Debug/Info/Warn.
    /// </summary>
    public class LogUtil
    {
        public static readonly ILog Log = LogManager.GetLogger("Utils");
    }
}
