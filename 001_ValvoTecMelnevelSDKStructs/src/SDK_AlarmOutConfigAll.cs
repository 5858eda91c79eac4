/*
 * Sixty-four SDK_AlarmOutConfig records inline, 512 bytes at eight bytes each.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_AlarmOutConfigAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public SDK_AlarmOutConfig[] vAlarmOutConfigAll;
    }
}
