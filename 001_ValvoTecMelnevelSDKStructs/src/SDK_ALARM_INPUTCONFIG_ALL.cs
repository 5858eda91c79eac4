/*
 * Sixty-four SDK_ALARM_INPUTCONFIG records laid out inline, one per array slot.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_ALARM_INPUTCONFIG_ALL
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public SDK_ALARM_INPUTCONFIG[] vAlarmConfigAll;
    }
}
