/*
 * Common result header: result type, picture subtype, picture format and tag count as single
 * characters, then 16 reserved characters.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_IA_COMM_RES_S
    {
        public char resultType;
        public char picSubType;
        public char picFormat;
        public char tagNum;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public char[] reserved;
    };
}
