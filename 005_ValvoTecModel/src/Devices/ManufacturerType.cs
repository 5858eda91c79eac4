namespace ValvoTec.Model.Devices
{
    /// <summary>
    /// Device maker; Melnonex is 0.
    /// </summary>
    public enum ManufacturerType
    {
        Melnonex,
        Melnevel,
        Unknown,
        GuardianAPI
    }
}
