namespace ValvoTec.Core.Enums
{
    /// <summary>
    /// SuccessSettingConfiguration is zero, so a default value reads as success.
    /// </summary>
    public enum AutoRegisterDeviceConfigStatus
    {
        SuccessSettingConfiguration,
        ErrorSettingConfiguration,
        NotSupported
    }
}
