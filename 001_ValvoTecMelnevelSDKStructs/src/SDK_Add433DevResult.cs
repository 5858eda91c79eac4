/*
 * Holds two channel ints, AddRet and an 8-char DevID buffer, all inline.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_Add433DevResult
    {
        public int nchannel;
        public int n433DevChn;
        public int AddRet;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public char[] DevID;
    }
}
