/*
 * Holds a count plus eight inline SDK_NAS_INFO slots, 4 + 8 × 396 = 3172 bytes, with all eight
 * marshaled whatever count says.
 */
using System;
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NAS_LIST
    {
        public UInt32 count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8, ArraySubType = UnmanagedType.Struct)]
        public SDK_NAS_INFO[] nasInfo;
    }
}
