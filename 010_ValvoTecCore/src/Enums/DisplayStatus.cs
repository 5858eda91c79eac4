namespace ValvoTec.Core.Enums
{
    /// <summary>
    /// Standby is zero, so a default value reads as a working display.
    /// </summary>
    public enum DisplayStatus
    {
        Standby,
        Offline,
        Unauthorized,
        VideoMissing,
        Loading,
        Timeout,
        LimitExceeded
    }
}
