using System;
using log4net;

namespace Logger
{
    /// <summary>
    /// The program's message log; each form writes through log4net under the logger "Logger".
    /// </summary>
    public static class Log
    {
        private static readonly ILog log = LogManager.GetLogger("Logger");

        public static void Error(string message)
        {
            log.Error(message);
        }

        public static void Error(string message, Exception ex)
        {
            log.Error(message, ex);
        }

        public static void Error(object message)
        {
            log.Error(message);
        }

        public static void Error(string format, params object[] args)
        {
            log.ErrorFormat(format, args);
        }

        public static void Info(string format, params object[] args)
        {
            log.InfoFormat(format, args);
        }

        public static void Verbose(string format, params object[] args)
        {
            log.DebugFormat(format, args);
        }

        public static void Warning(string message)
        {
            log.Warn(message);
        }
    }
}
