/*
 * Per-LogArea logging contract: SetLogLevel and GetLogLevel take only the area, and Log writes at
 * an NLog LogLevel.
 */
using NLog;
using ValvoTec.Core.Enums;
using System.Windows;

namespace ValvoTec.Core.Logging
{
    public interface ILogLevelManager
    {
        void SetLogLevel(LogArea logArea);

        bool GetLogLevel(LogArea logArea);

        void Log(LogArea logArea, LogLevel level, string logMessage);
    }
}
