namespace ValvoTec.Core.Enums
{
    /// <summary>
    /// Success is zero, so a default value reads as success.
    /// </summary>
    public enum AutoRegisterDeviceConfigStatus
    {
        Success,
        GenericFailed,
        NoPermission
    }
}
