/*
 * Connection states a device can be in, each given an explicit value so the numbers do not shift
 * when members are added or moved. Because Offline is 0, an uninitialized status field reads as
 * Offline. The members after OfflineAccountNotInitialized run on without gaps up to
 * InvalidCertificate at 22.
 */
namespace ValvoTec.Model.Devices
{
    /// <summary>
    /// Offline is 0. Values 3 to 13 give the reason a login failed; Connected is 2.
    /// </summary>
    public enum DeviceConnectionStatus
    {
        Offline = 0,
        Pending = 1,
        Connected = 2,
        UserNotExist = 3,
        WrongPassword = 4,
        OfflineMainConnectionFailed = 5,
        Timeout = 6,
        Blocked = 7,
        OfflineBlacklist = 8,
        OfflineSystemBusy = 9,
        OfflineSubConnectionFailed = 10,
        MaxUsersExceeded = 11,
        AlreadyLoggedIn = 12,
        OfflineAccountNotInitialized = 13,
        IncompatibleVersion = 14,
        ForceOffline = 15,
        DisconnectedWaiting = 16,
        IncompatibleLanguage = 17,
        NoPermissions = 18,
        SDKUnverified = 19,
        LoggedError = 20,
        OtherConnected = 21,
        InvalidCertificate = 22
    }
}
