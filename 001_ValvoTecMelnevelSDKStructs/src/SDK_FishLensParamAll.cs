/*
 * Holds 64 SDK_FishLensParam entries inline; the marshaler rejects an array shorter than 64.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_FishLensParamAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public SDK_FishLensParam[] vLensParamAll;
    }
}
