/*
 * Lens parameters for one fisheye lens: single-character version, type, view angle and view mode;
 * 16-bit offsets, radius, image size and zoom; a 16-character MAC buffer; and 8 reserved
 * characters.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_FishLensParam
    {
        public char version;
        public char lensType;
        /// <summary>
        /// These short fields are signed 16-bit, so offsets and sizes must stay within -32768 to
        /// 32767.
        /// </summary>
        public short centerOffsetX;
        public short centerOffsetY;
        public short radius;
        public short imageWidth;
        public short imageHeight;
        public char viewAngle;
        public char viewMode;
        public short zoom;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] pPCMac;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public char[] resv;
    }
}
