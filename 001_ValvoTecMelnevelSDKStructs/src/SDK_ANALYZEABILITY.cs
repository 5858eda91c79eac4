/*
 * Capability record built from five pairs, each a 128-char buffer followed by a uint. Two limit
 * structs sit between the fourth and fifth pair.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_ANALYZEABILITY
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] uIntelPEA;
        public uint uAlgorithmPEA;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] uIntelOSC;
        public uint uAlgorithmOSC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] uIntelAVD;
        public uint uAlgorithmAVD;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] uIntelCPC;
        public uint uAlgorithmCPC;
        /// <summary>
        /// These two nested limit records lie between the CPC and BCT pairs, so the BCT offset
        /// depends on their sizes.
        /// </summary>
        public SDK_PEALimit uPEALimit;
        public SDK_OSCLimit uOSCLimit;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] uIntelBCT;
        public uint uAlgorithmBCT;
    }
}
