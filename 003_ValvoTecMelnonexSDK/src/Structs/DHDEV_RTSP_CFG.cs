/*
 * Holds a 16-bit port followed by 62 reserved bytes, 64 bytes in all.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    public struct DHDEV_RTSP_CFG
    {
        public ushort wPort;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 62)]
        public byte[] byReserved;
    }
}
