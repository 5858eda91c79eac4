using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct USER_MANAGE_INFO_NEW
    {
        public uint dwSize;
    }
}
