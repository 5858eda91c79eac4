/*
 * Fisheye settings for native code: app type and scene codes as ints, a duty value, and a
 * one-character bulb mode padded by three reserved characters. These are followed by the light-on
 * time section and five reserved words.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_FishEyeParam
    {
        public int appType;
        public int secene;
        public int duty;
        public char bulbWorkMode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x3)]
        public char[] resv;
        public SDK_TIMESECTION ligthOnSection;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public uint[] reserv;
    }
}
