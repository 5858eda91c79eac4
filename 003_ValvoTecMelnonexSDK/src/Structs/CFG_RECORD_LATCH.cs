/*
 * A field-less value type, so any two instances compare equal.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct CFG_RECORD_LATCH
    {
    }
}
