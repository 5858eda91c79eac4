namespace ValvoTec.Model.DeviceSettings.Enums
{
    /// <summary>
    /// H.264 profile; NONE is 0 for unspecified.
    /// </summary>
    public enum H264ProfileRank
    {
        NONE = 0,
        BASELINE = 1,
        MAIN = 2,
        EXTENDED = 3,
        HIGH = 4
    }
}
