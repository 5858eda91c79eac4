/*
 * Writes Info-level NLog entries that carry an event type, a device name and a channel name as
 * event properties.
 */
using NLog;
using ValvoTec.Model;

namespace ValvoTec.Core.Logging
{
    public static class LogEventFactory
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger(); 
        public static void LogEventInfo(EventType eventType, string message = "", string device = "", string channel = "")
        {
            LogEventInfo logEvent = new LogEventInfo(LogLevel.Info, "", message);
            // The enum is stored as its integer value; device and channel default to empty text
            // when the caller leaves them out.
            logEvent.Properties["eventType"] = (int)eventType;
            logEvent.Properties["device"] = device;
            logEvent.Properties["channel"] = channel;

            _logger.Log(logEvent);
        }
    }     
}
