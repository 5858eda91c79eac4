using System.Collections.Generic;

namespace ValvoTec.MelnonexSDK.Wrapper
{
    /// <summary>
    /// Netsdk error code: the values CLIENT_GetLastError returns, with the library's constant name
    /// before the colon of each message.
    /// </summary>
    public class NetSDKErrorClass
    {
        public static Dictionary<uint, string> ErrorCodeMap = new Dictionary<uint, string>
            {
                { 0, "NET_NOERROR: No error"},
                { 0xFFFFFFFF, "NET_ERROR: Unknown error"},
                { 0x80000001, "NET_SYSTEM_ERROR: Windows system error"},
                { 0x80000002, "NET_NETWORK_ERROR: Network error, possibly because of timeout"},
                { 0x80000003, "NET_DEV_VER_NOMATCH: Device protocol does not match"},
                { 0x80000004, "NET_INVALID_HANDLE: Handle is invalid"},
                { 0x80000005, "NET_OPEN_CHANNEL_ERROR: Failed to open channel"},
                { 0x80000007, "NET_ILLEGAL_PARAM: User parameter is illegal"},
                { 0x80000017, "NET_RETURN_DATA_ERROR: Returned data error"},
                { 0x8000004F, "NET_UNSUPPORTED: Function not supported"},
                { 0x80000064, "NET_LOGIN_ERROR_PASSWORD: Password is not correct"},
                { 0x80000065, "NET_LOGIN_ERROR_USER: User does not exist"},
                { 0x80000067, "NET_LOGIN_ERROR_CONNECT: Failed to connect to device"},
            };

        /// <summary>
        /// Returns the message of an error code from CLIENT_GetLastError; codes outside the map give
        /// "Unknown Error".
        /// </summary>
        public static string GetLastError(int errorCode)
        {
            return ErrorCodeMap.TryGetValue((uint)errorCode, out var message)
                ? message
                : "Unknown Error";
        }
    }
}
