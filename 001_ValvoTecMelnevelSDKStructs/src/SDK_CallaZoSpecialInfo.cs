/*
 * Holds port settings passed to native code: a TCP port, a one-character cloud flag, a search port
 * and a min/max port pair, padded with reserved arrays.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_CallaZoSpecialInfo
    {
        public int TCPPort;
        public char bEnableCloud;
        /// <summary>
        /// Three reserved characters follow the one-character flag, so the next int starts four
        /// characters later.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public char[] rev2;
        public int searchPort;
        public int vvMinPort;
        public int vvMaxPort;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public int[] rev;
    }
}
