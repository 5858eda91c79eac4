/*
 * Device log categories; AllLogs is zero, so a default value selects all logs.
 */
namespace ValvoTec.Core.Enums
{
    public enum DeviceLogType
    {
        AllLogs,
        System,
        Config,
        Storage,
        Event,
        Recording,
        Account,
        Clear,
        Playback,
        RemoteDevice
    }
}
