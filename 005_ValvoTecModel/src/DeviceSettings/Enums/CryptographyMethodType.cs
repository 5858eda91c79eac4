namespace ValvoTec.Model.DeviceSettings.Enums
{
    /// <summary>
    /// Transport encryption for a connection.
    /// </summary>
    public enum CryptographyMethodType
    {
        None = 0,
        TLS = 1,
        SSL = 2
    }
}
