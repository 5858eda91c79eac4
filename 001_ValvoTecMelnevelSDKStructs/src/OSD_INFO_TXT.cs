/*
 * Overlay text settings: position, color, a 256-char text buffer, a font from
 * DEFAULT_OSD_TXT_FONT, a size and several int flags.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct OSD_INFO_TXT
    {
        public int pos_x;
        public int pos_y;
        public int color;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] text;
        public DEFAULT_OSD_TXT_FONT font_type;
        public int font_size;
        public int out_ft;
        public int isBold;
        public int isTransparent;
        public int bkColor;
    }
}
