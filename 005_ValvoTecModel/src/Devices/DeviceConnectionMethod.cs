namespace ValvoTec.Model.Devices
{
    /// <summary>
    /// How a device is connected; Both is 2.
    /// </summary>
    public enum DeviceConnectionMethod
    {
        IPDomain = 0,
        CallazoCloud = 1,
        Both = 2,
        RegisterID = 3
    }
}
