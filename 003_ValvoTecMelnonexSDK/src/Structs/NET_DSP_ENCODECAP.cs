/*
 * Declares an empty value type carrying no data, sized one byte.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_DSP_ENCODECAP
    {
    }
}
