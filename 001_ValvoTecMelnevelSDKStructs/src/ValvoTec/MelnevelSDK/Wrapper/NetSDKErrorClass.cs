/*
 * Turns a numeric result code from the SDK into a fixed English message for display or logging.
 * The single static method takes the code as a long, narrows it to int, casts it to the
 * SDK_RET_CODE enum, and picks a literal string in a switch. It keeps no state and calls nothing
 * else, so any thread may call it at any time and in any order. Codes that no case lists come back
 * as an empty string, not as an exception or a generic message.
 */
using ValvoTec.MelnevelSDK.Structs;
using System;

namespace ValvoTec.MelnevelSDK.Wrapper
{
    /// <summary>
    /// Holds no fields, so the class needs no instance and nothing to set up before GetLastError is
    /// used.
    /// </summary>
    public class NetSDKErrorClass
    {
        /// <summary>
        /// The result comes from a single switch lookup with no side effects. For a code that
        /// matches a case, the text of that case is returned. For any other code, including any
        /// value outside the enum's named members, the result is "". The parameter is a long, but
        /// only the low 32 bits decide the match, because of the int cast below.
        /// </summary>
        public static string GetLastError(long ErrorCode)
        {
            // Stays "" when no case matches, because the switch has no default branch. Callers
            // should treat an empty result as "code not mapped" rather than as "no error".
            string value = "";
            // Narrows the long to int before the enum cast. In C#'s default unchecked context, a
            // value outside the int range keeps only its low 32 bits. The truncated value can then
            // equal a listed code, so the returned text may describe a different code than the one
            // passed in. The compiler rejects two case labels with the same constant value, so
            // every label below is a distinct enum value, and a new case whose value equals an
            // existing one will not build.
            switch ((SDK_RET_CODE)(int)ErrorCode)
            {
                // NOERROR and SUCCESS are separate labels here, so they map to different texts
                // even though both read as non-failure results.
                case SDK_RET_CODE.H264_DVR_NOERROR:
                    value = "No error";
                    break;
                case SDK_RET_CODE.H264_DVR_SUCCESS:
                    // The leading space is part of the returned text, so a caller that compares or
                    // concatenates the result gets it as written.
                    value = " return success";
                    break;
                // SDK_NOTVALID and NOTVALID further down are different enum members, and each has
                // its own wording; which one is reported depends only on the numeric code.
                case SDK_RET_CODE.H264_DVR_SDK_NOTVALID:
                    value = "Illegal request";
                    break;
                case SDK_RET_CODE.H264_DVR_NO_INIT:
                    value = "SDK is not initialized";
                    break;
                case SDK_RET_CODE.H264_DVR_ILLEGAL_PARAM:
                    value = "User parameters are invalid";
                    break;
                case SDK_RET_CODE.H264_DVR_INVALID_HANDLE:
                    value = "handle is invalid";
                    break;
                case SDK_RET_CODE.H264_DVR_SDK_UNINIT_ERROR:
                    value = "SDK cleanup error";
                    break;
                case SDK_RET_CODE.H264_DVR_SDK_TIMEOUT:
                    value = "waiting timeout";
                    break;
                case SDK_RET_CODE.H264_DVR_SDK_MEMORY_ERROR:
                    value = "Memory error, memory creation failed";
                    break;
                case SDK_RET_CODE.H264_DVR_SDK_NET_ERROR:
                    value = "Network error";
                    break;
                case SDK_RET_CODE.H264_DVR_SDK_OPEN_FILE_ERROR:
                    value = "Failed to open the file";
                    break;
                // This text is returned only for the UNKNOWNERROR code itself. Codes with no case
                // get "" instead, so the two outcomes must be told apart by the caller.
                case SDK_RET_CODE.H264_DVR_SDK_UNKNOWNERROR:
                    value = "Unknown error";
                    break;
                case SDK_RET_CODE.H264_DVR_DEV_VER_NOMATCH:
                    value = "The received data is incorrect, the version may not match.";
                    break;
                // SDK_NOTSUPPORT and NOTSUPPORT below are separate codes with near-identical
                // wording, so the message text alone does not reveal which one was returned.
                case SDK_RET_CODE.H264_DVR_SDK_NOTSUPPORT:
                    value = "version is not supported";
                    break;
                case SDK_RET_CODE.H264_DVR_ANAS_EXIST:
                    value = "NAS address already exists";
                    break;
                case SDK_RET_CODE.H264_DVR_ANAS_ALIVE:
                    value = "The path is used and cannot be operated";
                    break;
                case SDK_RET_CODE.H264_DVR_ANAS_FULL:
                    value = "NAS has reached the supported maximum";
                    break;
                case SDK_RET_CODE.H264_DVR_OPEN_CHANNEL_ERROR:
                    value = "Failed to open the channel, it may be detected that the device is offline.";
                    break;
                case SDK_RET_CODE.H264_DVR_CLOSE_CHANNEL_ERROR:
                    value = "Failed to close the channel";
                    break;
                case SDK_RET_CODE.H264_DVR_SUB_CONNECT_ERROR:
                    value = "Create media sub-connection failed, network error or device may not be online";
                    break;
                case SDK_RET_CODE.H264_DVR_SUB_CONNECT_SEND_ERROR:
                    value = "Media sub-connection communication failed, it may be detected that the device is not online";
                    break;
                case SDK_RET_CODE.H264_DVR_NATCONNET_REACHED_MAX:
                    value = "Nat video link reaches the maximum, no new Nat video link is allowed";
                    break;
                case SDK_RET_CODE.H264_DVR_NOTSUPPORT:
                    value = "version does not support";
                    break;
                case SDK_RET_CODE.H264_DVR_NOTVALID:
                    value = "The request is illegal, the primary connection may have been disconnected";
                    break;
                case SDK_RET_CODE.H264_DVR_TCPCONNET_REACHED_MAX:
                    value = "Tcp video link reaches the maximum, no new Tcp video link is allowed";
                    break;
                case SDK_RET_CODE.H264_DVR_OPENEDPREVIEW:
                    // The full long explanation, parentheses included, is returned as one string.
                    // Callers that show it in a narrow space need to wrap or shorten it
                    // themselves.
                    value = "The channel has been opened for preview (the channel needs to be one-to-one for opening and closing, and several times for opening several times; the inconsistency will open the prompt for the error; prevent the irrational design of the client development logic to increase the error) value)";
                    break;
                case SDK_RET_CODE.H264_DVR_NOPOWER:
                    value = "no permission";
                    break;
                // The same text is also returned for EE_DVR_PASSWORD_NOT_VALID2 and
                // ARSP_PASSWORD_ERROR. To know which of the three codes occurred, keep the numeric
                // code alongside the message.
                case SDK_RET_CODE.H264_DVR_PASSWORD_NOT_VALID:
                    value = "The account password is incorrect.";
                    break;
                // ARSP_USER_NOEXIST later returns this exact text too, so the message alone cannot
                // separate the two codes.
                case SDK_RET_CODE.H264_DVR_LOGIN_USER_NOEXIST:
                    value = "User does not exist";
                    break;
                case SDK_RET_CODE.H264_DVR_USER_LOCKED:
                    value = "The user is locked";
                    break;
                case SDK_RET_CODE.H264_DVR_USER_IN_BLACKLIST:
                    value = "This user is not allowed to access (in the blacklist)";
                    break;
                case SDK_RET_CODE.H264_DVR_USER_HAS_USED:
                    value = "The user has logged in";
                    break;
                case SDK_RET_CODE.H264_DVR_USER_NOT_LOGIN:
                    value = "The user is not logged in";
                    break;
                case SDK_RET_CODE.H264_DVR_CONNECT_DEVICE_ERROR:
                    value = "The device may not exist";
                    break;
                case SDK_RET_CODE.H264_DVR_ACCOUNT_INPUT_NOT_VALID:
                    value = "User management input is illegal";
                    break;
                case SDK_RET_CODE.H264_DVR_ACCOUNT_OVERLAP:
                    value = "index repeat";
                    break;
                case SDK_RET_CODE.H264_DVR_ACCOUNT_OBJECT_NONE:
                    value = "There is no object, used for query";
                    break;
                case SDK_RET_CODE.H264_DVR_ACCOUNT_OBJECT_NOT_VALID:
                    value = "There is no object";
                    break;
                case SDK_RET_CODE.H264_DVR_ACCOUNT_OBJECT_IN_USE:
                    value = "The object is in use";
                    break;
                case SDK_RET_CODE.H264_DVR_ACCOUNT_SUBSET_OVERLAP:
                    value = "The subset is out of range (such as the group's permissions exceed the permission table, the user permissions exceed the group's permission range, etc.)";
                    break;
                case SDK_RET_CODE.H264_DVR_ACCOUNT_PWD_NOT_VALID:
                    value = "The password is incorrect";
                    break;
                case SDK_RET_CODE.H264_DVR_ACCOUNT_PWD_NOT_MATCH:
                    value = "The password does not match";
                    break;
                case SDK_RET_CODE.H264_DVR_ACCOUNT_RESERVED:
                    value = "Keep account";
                    break;
                case SDK_RET_CODE.H264_DVR_ACCOUNT_SYS_MAINTAIN:
                    value = "Unable to log in during system maintenance";
                    break;
                // Shares its text with the PASSWORD_NOT_VALID case above, character for character.
                case SDK_RET_CODE.H264_DVR_EE_DVR_PASSWORD_NOT_VALID2:
                    value = "The account password is incorrect.";
                    break;
                // OPT_RESTART and OPT_REBOOT name follow-up actions after a configuration save
                // rather than plain failures. The method still returns only text, and any restart
                // handling is left to the caller.
                case SDK_RET_CODE.H264_DVR_OPT_RESTART:
                    value = "need to restart the application after saving the configuration";
                    break;
                case SDK_RET_CODE.H264_DVR_OPT_REBOOT:
                    value = "\u200B\u200Bneed to restart the system";
                    break;
                case SDK_RET_CODE.H264_DVR_OPT_FILE_ERROR:
                    value = "Write file error";
                    break;
                case SDK_RET_CODE.H264_DVR_OPT_CAPS_ERROR:
                    value = "Configuration feature is not supported";
                    break;
                case SDK_RET_CODE.H264_DVR_OPT_VALIDATE_ERROR:
                    value = "Configuration verification failed";
                    break;
                case SDK_RET_CODE.H264_DVR_OPT_CONFIG_NOT_EXIST:
                    value = "The requested or set configuration does not exist.";
                    break;
                case SDK_RET_CODE.H264_DVR_CTRL_PAUSE_ERROR:
                    value = "pause failed";
                    break;
                case SDK_RET_CODE.H264_DVR_SDK_NOTFOUND:
                    value = "Failed to find, no corresponding file found.";
                    break;
                case SDK_RET_CODE.H264_DVR_CFG_NOT_ENABLE:
                    value = "Configuration is not enabled";
                    break;
                case SDK_RET_CODE.H264_DVR_DECORD_FAIL:
                    value = "Decoding failed";
                    break;
                // The socket-related cases that follow return their texts unchanged, wording as
                // written; the method does no rewording or localisation.
                case SDK_RET_CODE.H264_DVR_SOCKET_ERROR:
                    value = "Failed to create a set of sections";
                    break;
                case SDK_RET_CODE.H264_DVR_SOCKET_CONNECT:
                    value = "Failed to connect the section word";
                    break;
                case SDK_RET_CODE.H264_DVR_SOCKET_DOMAIN:
                    // As with the success text, the leading space is kept in the returned value.
                    value = " domain name resolution failed";
                    break;
                case SDK_RET_CODE.H264_DVR_SOCKET_SEND:
                    value = "Failed to send data";
                    break;
                case SDK_RET_CODE.H264_DVR_ARSP_NO_DEVICE:
                    value = "The device information is not obtained, the device should not be online.";
                    break;
                case SDK_RET_CODE.H264_DVR_ARSP_BUSING:
                    value = "ARSP service is busy";
                    break;
                case SDK_RET_CODE.H264_DVR_ARSP_BUSING_SELECT:
                    value = "ARSP service is busy, select failed";
                    break;
                case SDK_RET_CODE.H264_DVR_ARSP_BUSING_RECVICE:
                    value = "ARSP service is busy, recvice failed";
                    break;
                case SDK_RET_CODE.H264_DVR_CONNECTSERVER_ERROR:
                    value = "Failed to connect to the server";
                    break;
                // These two cases return one-word labels rather than sentences, and the second
                // starts with a space, so code that builds a sentence around the result gets those
                // words exactly.
                case SDK_RET_CODE.H264_DVR_CONNECT_AGNET:
                    value = "Proxy";
                    break;
                case SDK_RET_CODE.H264_DVR_CONNECT_NAT:
                    value = " Penetration";
                    break;
                case SDK_RET_CODE.H264_DVR_CONNECT_FAILED:
                    value = "Connection failed";
                    break;
                case SDK_RET_CODE.H264_DVR_CONNECT_FULL:
                    value = "The number of server connections is full";
                    break;
                // The returned text mentions another code and a device-info member, but this
                // method reads neither. It returns only this fixed string for the CLOUD_LOGIN_ERR
                // code.
                case SDK_RET_CODE.H264_DVR_CLOUD_LOGIN_ERR:
                    value = "Cloud login specific error code, indicating: When the error of the login interface is -11613, the error code is obtained by the H264_DVR_DEVICEINFO member sCloudErrCode, and the upper layer does not need to increase the code when the error code is added at the bottom layer.";
                    break;
                case SDK_RET_CODE.H264_DVR_NO_CONNECT_FRONT:
                    value = "The front-end device is not connected or the connected front-end device resolution is unknown.";
                    break;
                case SDK_RET_CODE.H264_DVR_LOGIN_FULL:
                    value = "The login handle has reached the maximum value and can no longer log in.";
                    break;
                // Same wording as LOGIN_USER_NOEXIST, although it is a different enum member.
                case SDK_RET_CODE.H264_DVR_ARSP_USER_NOEXIST:
                    value = "User does not exist";
                    break;
                case SDK_RET_CODE.H264_DVR_ARSP_PASSWORD_ERROR:
                    value = "The account password is incorrect.";
                    break;
                case SDK_RET_CODE.H264_DVR_ARSP_QUERY_ERROR:
                    value = "Query failed";
                    break;
                case SDK_RET_CODE.H264_DVR_PIRATESOFTWARE:
                    value = "Device piracy";
                    break;
                case SDK_RET_CODE.H264_DVR_AUTH_TIMEOUT:
                    value = "Authorization timeout";
                    break;
                case SDK_RET_CODE.H264_DVR_AUTH_FILE_FAILED:
                    value = "Authentication file failed";
                    break;
                case SDK_RET_CODE.H264_DVR_GAIN_LIST_TIMEOUT:
                    value = "Get server list timeout";
                    break;
                case SDK_RET_CODE.H264_DVR_AUTH_CODE_ERR:
                    value = "Authentication code error";
                    break;
                // NOENOUGH_MEMORY and SDK_MEMORY_ERROR are distinct codes and map to different
                // messages.
                case SDK_RET_CODE.H264_DVR_NOENOUGH_MEMORY:
                    value = "Out of memory";
                    break;
                // The cases from here to the end describe upgrade-file checks. Each is a separate
                // code with its own text, and none falls through to another.
                case SDK_RET_CODE.H264_DVR_INVALID_FORMAT:
                    value = "Upgrade file format is incorrect";
                    break;
                case SDK_RET_CODE.H264_DVR_UPDATE_PART_FAIL:
                    value = "A partition upgrade failed";
                    break;
                case SDK_RET_CODE.H264_DVR_INVALID_HARDWARE:
                    value = "The hardware model does not match";
                    break;
                case SDK_RET_CODE.H264_DVR_INVALID_VENDOR:
                    value = "Customer information does not match";
                    break;
                case SDK_RET_CODE.H264_DVR_INVALID_COMPALIBLE:
                    value = "The compatible version number of the upgrade program is smaller than the existing one of the device, and the device is not allowed to be upgraded back to the old program.";
                    break;
                case SDK_RET_CODE.H264_DVR_INVALID_VERSION:
                    value = "Illegal version";
                    break;
                case SDK_RET_CODE.H264_DVR_INVALID_WIFI_DRIVE:
                    value = "The wifi driver in the upgrade program does not match the wifi card currently used by the device.";
                    break;
                case SDK_RET_CODE.H264_DVR_INVALID_CUR_FLASH:
                    value = "The upgrade program does not support the Flash used by the device.";
                    break;
                // The last listed case. A code added to SDK_RET_CODE without a matching case here
                // will yield "".
                case SDK_RET_CODE.H264_DVR_NAT_INIT_TIMEOUT:
                    value = "Cloud login initialization timeout is used to distinguish between general timeouts";
                    break;
            }
            // Returns either the text chosen by the matching case or the initial "" when nothing
            // matched.
            return value;
        }
    }
}
