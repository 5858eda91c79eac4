namespace ValvoTec.Model.DeviceSettings.Enums
{
    /// <summary>
    /// Values equal the number of data bits.
    /// </summary>
    public enum AddressBitType
    {
        _5 = 5,
        _6 = 6,
        _7 = 7,
        _8 = 8
    }
}
