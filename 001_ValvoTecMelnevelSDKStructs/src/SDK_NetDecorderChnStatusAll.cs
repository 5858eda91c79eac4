/*
 * Holds 64 SDK_NetDecorderChnStatus entries inline, 64 × 214 = 13696 bytes.
 */
using System.Runtime.InteropServices;


namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDecorderChnStatusAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.Struct)]
        public  SDK_NetDecorderChnStatus[] ChnStatusAll;
    }
}
