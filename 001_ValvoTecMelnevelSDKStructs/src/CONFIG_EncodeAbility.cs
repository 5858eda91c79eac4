/*
 * Carries per-channel encode limits between managed code and the native library as one sequential
 * block. Each array is marshaled inline at its fixed length, so field order and every SizeConst
 * together set the native layout.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct CONFIG_EncodeAbility
    {
        public uint iMaxEncodePower;
        public int iChannelMaxSetSync;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public uint[] nMaxPowerPerChannel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public uint[] ImageSizePerChannel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public uint[] ExImageSizePerChannel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public uint[] CompressionMask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public uint[] ThridImageSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public uint[] FourthImageSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public SDK_EncodeInfo[] vEncodeInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public SDK_EncodeInfo[] vCombEncInfo;
        public int iMaxBps;
        /// <summary>
        /// At 2048 four-byte entries, this inline array alone takes 8192 bytes, far more than each
        /// 64-entry array above it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public uint[] ExImageSizePerChannelEx;
    }
}
