/*
 * GPS state from native code: an int positioning status, longitude and latitude as
 * SDK_POSITIONING_POS values, and 12 trailing reserved characters.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// GPS状态
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_GPSStatusInfo
    {
        public int positioningStatus;
        public SDK_POSITIONING_POS longitudePos;
        public SDK_POSITIONING_POS latitudePos;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public char[] rev;
    }
}
