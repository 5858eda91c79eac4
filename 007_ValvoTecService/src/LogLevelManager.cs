/*
 * Gates NLog output per LogArea: arrays indexed by the area's integer value hold an enabled flag
 * and a logger, and an area logs only after SetLogLevel turns it on.
 */
namespace ValvoTec.Service
{
    using ValvoTec.Core.Enums;
    using ValvoTec.Core.Logging;
    using NLog;
    using System;

    public class LogLevelManager : ILogLevelManager
    {
        /// <summary>
        /// Sized by the count of LogArea names, so each area's integer value must be below that
        /// count.
        /// </summary>
        private readonly bool[] LogAreaEnabled = new bool[Enum.GetNames(typeof(LogArea)).Length];
        private readonly Logger[] Loggers = new Logger[Enum.GetNames(typeof(LogArea)).Length];

        public LogLevelManager()
        {
            foreach (var item in Enum.GetValues(typeof(LogArea)))
            {
                var logArea = (int)item;
                this.LogAreaEnabled[logArea] = false;
            }
        }

        public void SetLogLevel(LogArea logArea)
        {
            this.LogAreaEnabled[(int)logArea] = true;
            this.Loggers[(int)logArea] = LogManager.GetLogger(logArea.ToString());
        }

        public bool GetLogLevel(LogArea logArea)
        {
            return this.LogAreaEnabled[(int)logArea];
        }

        public void Log(LogArea logArea, LogLevel level, string logMessage)
        {
            // The flag check keeps loggers that were never set, and are still null, from being
            // called.
            if (this.LogAreaEnabled[(int)logArea])
            {
                this.Loggers[(int)logArea].Log(level, logMessage);
            }
        }
    }
}
