/*
 * Declares a struct without fields; marshalled, it still takes one byte.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct CFG_PTZ_LINK_EX
    {
    }
}
