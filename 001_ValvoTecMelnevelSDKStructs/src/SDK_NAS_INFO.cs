/*
 * Describes one network-storage mount as five fixed byte strings followed by a UInt32 directory
 * type.
 */
using System;
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NAS_INFO
    {
        /// <summary>
        /// mountSrc is the largest buffer at 256 bytes; the five text fields total 392 bytes, so
        /// DirType lands at offset 392 and the struct is 396 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256, ArraySubType = UnmanagedType.I1)]
        public char[] mountSrc;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8, ArraySubType = UnmanagedType.I1)]
        public char[] fsType;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] mountOn;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.I1)]
        public char[] username;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.I1)]
        public char[] password;
        public UInt32 DirType;
    }
}
