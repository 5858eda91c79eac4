namespace ValvoTec.View.Settings
{
    /// <summary>
    /// The tabs of SettingsView, by their index in its TabControl.
    /// </summary>
    public enum TabTypesEnum
    {
        General = 0,
        Network = 1,
        Directories = 2,
        Utilities = 3,
        Alarms = 4,
        FaceRecognition = 5,
        Lpr = 6,
        Email = 7,
        SystemInformation = 8,
        Connection = 9
    }
}
