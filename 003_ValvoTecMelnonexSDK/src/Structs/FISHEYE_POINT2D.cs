/*
 * Two 16-bit coordinates, x then y, four bytes in sequential layout.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct FISHEYE_POINT2D
    {
        public short x;
        public short y;
    }
}
