namespace ValvoTec.Model.Devices
{
    /// <summary>
    /// Offline is 0. Values 3 to 13 give the reason a login failed; Online is 2.
    /// </summary>
    public enum DeviceConnectionStatus
    {
        Offline = 0,
        Connecting = 1,
        Online = 2,
        OfflineWrongUser = 3,
        OfflineWrongPassword = 4,
        OfflineMainConnectionFailed = 5,
        OfflineTimeout = 6,
        OfflineAccountLocked = 7,
        OfflineBlacklist = 8,
        OfflineSystemBusy = 9,
        OfflineSubConnectionFailed = 10,
        OfflineOverUserMaximum = 11,
        OfflineAccountLoggedIn = 12,
        OfflineAccountNotInitialized = 13,
        Unsupported = 14,
        ForceOffline = 15
    }
}
