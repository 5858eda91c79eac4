/*
 * A result with the common header, an index and a raw pointer to target data.
 */
using System;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_IA_FR_REC_S
    {
        public SDK_IA_COMM_RES_S comm;
        public int index;
        public IntPtr pTargetInfo;
    }
}
