/*
 * One uint field, dwSoftwareBuildDate, making the struct four bytes.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_VERSION_INFO
    {
        public uint dwSoftwareBuildDate;
    }
}
