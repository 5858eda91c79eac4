/*
 * Single member NET_EM_STREAM_ERR, implicitly zero, so default equals it.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum NET_STREAM_TYPE
    {
        NET_EM_STREAM_ERR,
    }
}
