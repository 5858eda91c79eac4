/*
 * Holds one motion detection setting: a 4-byte enable flag, an int level, a region word array and
 * an event handler struct, in that order.
 */
using System;
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_MOTIONCONFIG
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool bEnable;
        public int iLevel;

        /// <summary>
        /// mRegion should be created with 32 UInt32 values, 128 bytes inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.U4)]
        public UInt32[] mRegion;
        public SDK_EventHandler hEvent;
    }
}
