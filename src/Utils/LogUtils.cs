using log4net;

namespace PC8824.Utils
{
    /// <summary>
    /// Writes to the log that App configures from log4net.config.
    /// </summary>
    public class LogUtils
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LogUtils));

        public static void Log(string message)
        {
            log.Debug(message);
        }

        public static void LogInfo(string message)
        {
            log.Info(message);
        }

        public static void LogError(string message)
        {
            log.Error(message);
        }
    }
}
