/*
 * Connection and recording settings for a platform service. They hold an enable flag, a server
 * address and port, a factory code, and 64-character credential and ID buffers. Task fields,
 * 256-character main and backup record paths, and file and transfer modes follow, with 64 reserved
 * characters at the end.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_GbEyesCfg
    {
        public bool enable;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] serAddr;
        public int port;
        public int factorycode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] userName;
        /// <summary>
        /// A password longer than 64 characters cannot fit, because the native layout reserves
        /// exactly 64 here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] passwd;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] puid;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] mainid;

        public int TaskID;
        public int TaskName;

        /// <summary>
        /// The two 256-character paths take up 512 characters, the largest part of this layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] MainRecordPath;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] BakRecordPath;
        public int FileMode;
        public int FileLength;
        public int VideoTransMode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] Reserved;
    }
}
