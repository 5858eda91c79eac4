/*
 * Pairs a 4-byte enable flag with the event handler struct for one network alarm.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NETALARMCONFIG
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool bEnable;
        public SDK_EventHandler hEvent;
    }
}
