/*
 * Groups 64 SDK_FaceDetect entries into one fixed block that native code reads as a single struct.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_FaceDetectAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public SDK_FaceDetect[] vFaceDetect;
    }
}
