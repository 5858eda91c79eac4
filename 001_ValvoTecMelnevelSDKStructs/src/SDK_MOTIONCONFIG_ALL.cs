/*
 * Packs 64 SDK_MOTIONCONFIG entries inline, so the native block is 64 times one entry's size.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_MOTIONCONFIG_ALL
    {

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.Struct)]
        public SDK_MOTIONCONFIG[] vMotionDetectAll;

    }
}
