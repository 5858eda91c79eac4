/*
 * Sixty-four SDK_CameraParam records marshaled inline as one fixed array.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_AllCameraParam
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public SDK_CameraParam[] vCameraParamAll;
    }
}
