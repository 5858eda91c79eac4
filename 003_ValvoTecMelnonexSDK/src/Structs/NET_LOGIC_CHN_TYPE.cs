/*
 * One member, LOGIC_CHN_UNKNOWN, implicitly zero, so default means unknown.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum NET_LOGIC_CHN_TYPE
    {
        LOGIC_CHN_UNKNOWN,
    }
}
