namespace ValvoTec.Model.Devices
{
    /// <summary>
    /// Main and extra streams, or both at once.
    /// </summary>
    public enum StreamType
    {
        Main = 0,
        Extra = 1,
        Both = 2
    }
}
