/*
 * Pairs a video and an audio format with their enable flags; each bool marshals as a 4-byte
 * integer after the two nested formats.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_MEDIA_FORMAT
    {
        public SDK_VIDEO_FORMAT vfFormat;
        public SDK_AUDIO_FORMAT afFormat;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bVideoEnable;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bAudioEnable;
    }
}
