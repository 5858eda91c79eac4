using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public static class IVSInfo
    {
    }
}
