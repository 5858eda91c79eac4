namespace ValvoTec.Core.Enums
{
    /// <summary>
    /// Success is zero. The other members say which part of applying the settings failed.
    /// </summary>
    public enum DeviceSettingsResult
    {
        Success,
        Error,
        OverlaySettingsFail,
        OverlaySetting2Fail,
        NotSavedLocally
    }
}
