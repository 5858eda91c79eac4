namespace ValvoTec.Core.Enums
{
    /// <summary>
    /// Ok is zero. The other members say which part of applying the settings failed.
    /// </summary>
    public enum DeviceSettingsResult
    {
        Ok,
        AllFail,
        OverlayFail,
        LocaleFail
    }
}
