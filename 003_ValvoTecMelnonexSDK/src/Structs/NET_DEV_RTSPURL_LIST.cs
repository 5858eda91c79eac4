/*
 * A struct with no fields; every instance equals default.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_DEV_RTSPURL_LIST
    {
    }
}
