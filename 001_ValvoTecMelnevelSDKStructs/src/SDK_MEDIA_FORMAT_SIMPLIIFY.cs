/*
 * Same as SDK_MEDIA_FORMAT without afFormat, so the flags sit right after vfFormat and the two
 * structs are not interchangeable in memory.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_MEDIA_FORMAT_SIMPLIIFY
    {
        public SDK_VIDEO_FORMAT vfFormat;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bVideoEnable;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bAudioEnable;
    }
}
