/*
 * One target entry: an SDK_RECT_S rectangle, the SDK_FACE_DETECT attributes and then 12 reserved
 * characters, in native order.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_FR_TARGET_INFO
    {
        public SDK_RECT_S stRect;
        public SDK_FACE_DETECT face;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public char[] resv;
    }
}
