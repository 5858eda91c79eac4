/*
 * Packet record from native code. pPacketBuffer points at dwPacketSize bytes of unmanaged data,
 * which is read by copying it out, such as with Marshal.Copy.
 */
using System;
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct PACKET_INFO_EX
    {
        public int nPacketType;
        /// <summary>
        /// Follows a four-byte int, so in 64-bit processes sequential layout inserts four padding
        /// bytes before this pointer.
        /// </summary>
        public IntPtr pPacketBuffer;
        public uint dwPacketSize;
        public uint nEncodeType;
        public int nYear;
        public int nMonth;
        public int nDay;
        public int nHour;
        public int nMinute;
        public int nSecond;
        public uint dwTimeStamp;
        public uint dwTimeStampHigh;
        public uint dwFrameNum;
        public uint dwFrameRate;
        public ushort uWidth;
        public ushort uHeight;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[] Reserved;
    }
}
