/*
 * Alarm record in which every field except the time is a text buffer. Unlike in SDK_ALARM_INFO,
 * iEvent and iStatus here are 20-char buffers rather than ints, so their values are read as text.
 */
using System;
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_AlarmInfo_V2
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] Descrip;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] SerialID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] Type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public char[] iEvent;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public char[] iStatus;
        public SDK_SYSTEM_TIME SysTime;
    }
}
