/*
 * A reserved array holding a single int, marshaled inline as four bytes.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct FISHEYE_OPTPARAM
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public int[] reserved;
    }
}
