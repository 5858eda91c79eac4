/*
 * Gain settings: a manual gain value and an autoGain int, both 32-bit.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_GainCfg
    {
        public int gain;
        public int autoGain;
    }
}
