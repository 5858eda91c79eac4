/*
 * Channel capability layout in which every count is a single character: 21 counts plus 11 reserved
 * make 32 characters.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_HVR_CHNCAPV2
    {
        public char nD1Chn;
        public char n960HChn;
        public char n720PChn;
        public char n1080PChn;
        public char nCIFChn;
        public char nHD1Chn;
        public char nPlayChn;
        public char nDigiTalChn;
        public char n960PChn;
        public char n3MChn;
        public char n5MChn;
        public char nWUXGAChn;
        public char n1080NChn;
        public char n4MChn;
        public char n720NChn;
        public char nWSVGAChn;
        public char n4KChn;
        public char n3M_NChn;
        public char n4M_NChn;
        public char n5M_NChn;
        public char n4K_NChn;

        /// <summary>
        /// The reserved tail keeps the total at 32; adding a count field means lowering this
        /// SizeConst by one to keep the size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
        public char[] nRes;
    }
}
