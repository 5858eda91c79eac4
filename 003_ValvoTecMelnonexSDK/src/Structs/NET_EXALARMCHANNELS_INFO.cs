/*
 * An empty struct; instances are indistinguishable and take one byte.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_EXALARMCHANNELS_INFO
    {
    }
}
