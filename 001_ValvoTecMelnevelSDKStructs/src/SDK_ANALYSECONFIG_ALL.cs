/*
 * Sixty-four SDK_ANALYSECONFIG records marshaled inline as one fixed array.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_ANALYSECONFIG_ALL
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public SDK_ANALYSECONFIG[] vAnalyzeAll;
    }
}
