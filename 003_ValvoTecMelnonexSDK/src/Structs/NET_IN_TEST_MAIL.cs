/*
 * A single uint field, dwSize, so the struct is four bytes.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_IN_TEST_MAIL
    {
        public uint dwSize;
    }
}
