using System;
using log4net;

namespace LogModule
{
    /// <summary>
    /// The modules' logger, written through log4net.
    /// </summary>
    public static class Log
    {
        private static readonly ILog _log = LogManager.GetLogger("OneImageEditor");

        public static void Debug(string message)
        {
            _log.Debug(message);
        }

        public static void Error(Exception ex)
        {
            _log.Error(ex.Message, ex);
        }
    }
}
