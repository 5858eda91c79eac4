/*
 * A 2D point made of two 16-bit signed coordinates, laid out in order.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_FISHEYE_POINT2D
    {
        public short x;
        public short y;
    }
}
