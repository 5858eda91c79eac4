namespace ValvoTec.Model.DeviceSettings.Enums
{
    /// <summary>
    /// Values equal the serial baud rate, from 300 to 115200.
    /// </summary>
    public enum TransmissionRateType
    {
        _300 = 300,
        _600 = 600,
        _1200 = 1200,
        _2400 = 2400,
        _4800 = 4800,
        _9600 = 9600,
        _19200 = 19200,
        _38400 = 38400,
        _57600 = 57600,
        _115200 = 115200,
    }
}
