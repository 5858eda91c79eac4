/*
 * Holds one trigger mode character followed by three reserved characters, four characters in
 * total.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LPRRecognizeTriggerMode
    {
        public char triggerMode; //识别触发模式 DH_LPR_RECOGNIZE_TRIGGER_MODE
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public char[] resv;
    }
}
