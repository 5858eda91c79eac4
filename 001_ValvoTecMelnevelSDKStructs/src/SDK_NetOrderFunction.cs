/*
 * Holds a single network-order flag, marshaled as a 4-byte bool.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetOrderFunction
    {
        [MarshalAs(UnmanagedType.Bool)]
        public  bool bNetOrder;
    };
}
