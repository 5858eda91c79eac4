/*
 * One disk's state: whether it is current, plus total and remaining space as unsigned 32-bit
 * values.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_HardDiskInfo
    {
        public bool bIsCurrent;
        public uint uiTotalSpace;
        public uint uiRemainSpace;
    };
}
