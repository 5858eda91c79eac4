/*
 * Channel counts per resolution: the first six are 32-bit ints and the rest are single characters.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_HVR_CHNCAP
    {
        public int nD1Chn;
        public int n960HChn;
        public int n720PChn;
        public int n1080PChn;
        public int nCIFChn;
        public int nHD1Chn;

        /// <summary>
        /// From here on each count is one char, marshaled as one byte by default, so it holds at
        /// most 255.
        /// </summary>
        public char nPlayChn;
        public char nDigiTalChn;
        public char n960PChn;
        public char n3MChn;
        public char n5MChn;
        public char nWUXGAChn;
        public char n1080NChn;
        public char n4MChn;
    }
}
