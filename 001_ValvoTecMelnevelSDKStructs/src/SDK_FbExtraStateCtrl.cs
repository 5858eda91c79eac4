/*
 * Wraps a single int switch state, ison, for the fill light exchanged with native code.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 补光灯
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_FbExtraStateCtrl
    {
        public int ison;
    }
}
