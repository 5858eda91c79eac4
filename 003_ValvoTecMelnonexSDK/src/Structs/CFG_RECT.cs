/*
 * Empty struct with no members; its size is one byte.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct CFG_RECT
    {
    }
}
