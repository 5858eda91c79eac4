/*
 * Describes one registration record: four 64-char text buffers, then six port ints and two
 * counters, then user name and password buffers, all laid out in declaration order.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct DDNS_INFO
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] ID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] Alias;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] IP;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] LanIP;
        public int WebPort;
        public int MediaPort;
        public int MobilePort;
        public int UPNPWebPort;
        public int UPNPMediaPort;
        public int UPNPMobilePort;
        public int ChannelNum;
        public int Status;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] Username;
        /// <summary>
        /// Password holds 32 chars while Username holds 64, so the two buffers differ in size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] Password;
    }
}
