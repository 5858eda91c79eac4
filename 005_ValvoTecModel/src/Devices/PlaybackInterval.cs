namespace ValvoTec.Model.Devices
{
    /// <summary>
    /// Values are seconds, from 30 to 600.
    /// </summary>
    public enum PlaybackInterval
    {
        ThirtySeconds = 30,
        OneMinute = 60,
        ThreeMinutes = 180,
        FiveMinutes = 300,
        TenMinutes = 600
    }
}
