/*
 * A single inline 32-char name buffer, 32 bytes when marshaled as ANSI.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct OPR_RIGHT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] name;
    }
}
