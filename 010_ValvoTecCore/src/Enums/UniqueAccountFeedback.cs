/*
 * Account feedback kinds; BackoffStarted is zero, so an unset value reads as a backoff start, and
 * InsecureToken is last at 14.
 */
namespace ValvoTec.Core.Enums
{
    public enum UniqueAccountFeedback
    {
        BackoffStarted,
        BackoffFinished,
        OAuthAuthorizationError,
        AuthorizationResponseError,
        InvalidStateError,
        NotLinked,
        ConnectionFailed,
        GetDevicesFailed,
        DeviceRequestTokenExpired,
        ExportSuccess,
        ExportFailed,
        SoftwareUpdateRequired,
        AccountLoggedIn,
        AccountLoggedOut,
        InsecureToken
    }
}
