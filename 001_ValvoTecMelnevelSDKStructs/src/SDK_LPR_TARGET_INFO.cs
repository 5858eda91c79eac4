/*
 * One plate target: an SDK_RECT_S rectangle, SDK_PLATE_DETECT data and 12 reserved characters, in
 * native field order.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LPR_TARGET_INFO
    {
        public SDK_RECT_S stRect;
        public SDK_PLATE_DETECT plate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public char[] resv;
    }
}
