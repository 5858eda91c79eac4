/*
 * An enum whose only member, SC_MP4, has the default value 0.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum SC_TYPE
    {
        SC_MP4,
    }
}
