/*
 * Holds 64 SDK_IntelEnCodeCfg entries inline so they are exchanged in one struct.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_IntelEnCodeCfgAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public SDK_IntelEnCodeCfg[] vEncodeCfg;
    }
}
