namespace ValvoTec.Core.Enums
{
    /// <summary>
    /// Ok is zero, so a default value reads as a working display.
    /// </summary>
    public enum DisplayStatus
    {
        Ok,
        Error,
        Unauthorized,
        VideoMissing,
        Loading,
        Timeout,
        LimitExceeded
    }
}
