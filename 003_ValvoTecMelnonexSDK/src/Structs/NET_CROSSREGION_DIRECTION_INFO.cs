/*
 * Declares NET_CROSSREGION_DIRECTION_INFO as an enum with no members, so its default value 0 has
 * no name.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum NET_CROSSREGION_DIRECTION_INFO
    {
    }
}
