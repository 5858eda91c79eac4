namespace ValvoTec.Model.Devices
{
    /// <summary>
    /// Main and sub streams, or both at once.
    /// </summary>
    public enum StreamType
    {
        Main = 0,
        Sub = 1,
        Both = 2,
        Auto = 3
    }
}
