/*
 * A struct that declares no fields, so its instances carry no data.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct SDK_PACKET_INFOEX
    {
    }
}
