/*
 * Wraps a 64-character buffer that carries a version string from native code.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LPR_VERSION
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] pLprVersion;
    }
}
