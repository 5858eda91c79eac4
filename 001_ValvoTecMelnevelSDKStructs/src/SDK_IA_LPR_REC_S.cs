/*
 * A result with the common header, a count and a native-sized pointer to targets.
 */
using System;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_IA_LPR_REC_S
    {
        public SDK_IA_COMM_RES_S comm;
        public int iCount;
        public nint pTargetInfo;
    }
}
