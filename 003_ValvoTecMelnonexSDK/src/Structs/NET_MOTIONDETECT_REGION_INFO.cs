/*
 * Declares a field-less struct, which occupies a single byte.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_MOTIONDETECT_REGION_INFO
    {
    }
}
