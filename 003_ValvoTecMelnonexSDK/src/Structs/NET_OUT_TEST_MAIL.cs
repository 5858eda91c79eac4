/*
 * Only a uint dwSize field, making the struct four bytes long.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_OUT_TEST_MAIL
    {
        public uint dwSize;
    }
}
