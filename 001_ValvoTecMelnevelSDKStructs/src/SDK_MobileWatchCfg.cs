/*
 * Holds a mobile monitoring service setup for native code: device identity strings, group and
 * province addresses, primary and backup NAT and TURN endpoints, and FTP login details, all as
 * fixed byte buffers with int ports. Field order is the native layout under default sequential
 * marshaling, so fields cannot be reordered or resized without breaking it.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_MobileWatchCfg
    {
        /// <summary>
        /// Enable is a plain int rather than a marshaled bool; both take 4 bytes, and any nonzero
        /// value passes through unchanged.
        /// </summary>
        public int Enable;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] DevID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] DevKey;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] ManufacturerNo;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] Mode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.I1)]
        public char[] GroupAddr;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.I1)]
        public char[] ProvinceAddr;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] NatIP;
        /// <summary>
        /// Each port follows its 64-byte address at a 4-aligned offset, so no padding appears
        /// anywhere and the whole struct is 1112 bytes.
        /// </summary>
        public int NatPort;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] BackupNatIP;
        public int BackupNatPort;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] TurnIP;
        public int TurnPort;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] BackupTurnIP;
        public int BackupTurnPort;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] FtpIP;
        public int FtpPort;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] FtpAccount;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] FtpPassword;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.I1)]
        public char[] resume;
    }
}
