/*
 * LED display settings: an audio flag padded by three reserved characters, then four arrays of 8
 * SDK_LprLedShowSet entries for entry and exit in idle and busy states.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LprLedSet
    {
        public char chAudioEnable;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public char[] chReserverd;

        /// <summary>
        /// Each state array must keep exactly 8 entries, because the four blocks follow one another
        /// and resizing one moves the rest.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public SDK_LprLedShowSet[] stLedInIdle; // 入口空闲

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public SDK_LprLedShowSet[] stLedInBusy; // 入口忙碌

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public SDK_LprLedShowSet[] stLedOutIdle; // 出口空闲

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public SDK_LprLedShowSet[] stLedOutBusy; // 出口忙碌
    }
}
