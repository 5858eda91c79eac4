namespace ValvoTec.Model.Devices
{
    /// <summary>
    /// Ways a device can be reached.
    /// </summary>
    public enum ConnectionType
    {
        Address = 0,
        P2P = 1,
        Relay = 2,
        AutoRegister = 3,
        AlternativeAddress = 4,
        Ddns = 5
    }
}
