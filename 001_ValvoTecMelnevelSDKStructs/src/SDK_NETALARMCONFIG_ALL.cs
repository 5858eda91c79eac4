/*
 * Holds 64 SDK_NETALARMCONFIG entries inline; create the array with 64 elements before marshaling.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NETALARMCONFIG_ALL
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.Struct)]
        public SDK_NETALARMCONFIG[] vNetAlarmConfig;
    }
}
