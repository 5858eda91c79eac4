/*
 * An empty value type; every instance equals its default value.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_SMARTDETECT_HUMAN_OBJECT
    {
    }
}
