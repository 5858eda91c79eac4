/*
 * A point as two signed 16-bit coordinates, 4 bytes in all, used inside picture and object
 * structs.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DH_POINT
    {
        /// <summary>
        /// 点的水平坐标
        /// </summary>
        public short nx;
        /// <summary>
        /// 点的垂直坐标
        /// </summary>
        public short ny;
    }
}
